/*
 * Turns a sign-in callback URL into an account. FromUrl splits everything after the first '?' or
 * '#' into key/value pairs, unescapes the values, and fills each property, leaving missing ones as
 * empty strings. When an id_token is present, JwtToken.Parse base64url-decodes the JWT's middle
 * segment and reads its nonce claim.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Ixlevel.Forms.SocialLogins
{
    /// <summary>
    /// The account a sign-in service hands back: read from the callback URL's parameters
    /// (query or fragment) with FromUrl.
    /// </summary>
    public class SocialAccount
    {
        public string UserId { get; set; } = "";
        public string Name { get; set; } = "";
        public string Email { get; set; } = "";
        public string AccessToken { get; set; } = "";
        public string RefreshToken { get; set; } = "";
        public string Verified { get; set; } = "";
        public JwtToken IdToken { get; set; } = new JwtToken();

        /// <summary>
        /// The claims of the id_token the callback carries; only the nonce is read.
        /// </summary>
        public class JwtToken
        {
            public string Nonce { get; set; } = "";

            public static JwtToken Parse(string token)
            {
                var parts = token.Split('.');
                // Base64url uses '-' and '_', so they are mapped back to the standard '+' and '/'
                // before decoding.
                var payload = parts.Length > 1 ? parts[1].Replace('-', '+').Replace('_', '/') : "";
                // Pads to a multiple of four: a length of 22 gets 22 + (4 - 2) % 4 = 24, so two
                // '=' are added, while a length of 24 gets none.
                payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
                var claims = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)));
                // A missing nonce claim becomes "".
                return new JwtToken() { Nonce = (string)claims["nonce"] ?? "" };
            }
        }

        /// <summary>
        /// Reads user_id, name, email, access_token, refresh_token, verified and id_token from
        /// e.g. "quizmoapp://#user_id=1&amp;name=Ann&amp;id_token=...".
        /// </summary>
        public static SocialAccount FromUrl(string url)
        {
            var values = new Dictionary<string, string>();
            var start = url.IndexOfAny(new char[] { '?', '#' });
            foreach (var pair in (start < 0 ? "" : url.Substring(start + 1)).Split('&', '?', '#'))
            {
                var eq = pair.IndexOf('=');
                // Pairs without '=' or with an empty key are skipped, and a repeated key keeps its
                // last value.
                if (eq > 0)
                {
                    // '+' becomes a space before unescaping, as in form encoding, so an encoded
                    // "%2B" still comes out as a plus.
                    values[pair.Substring(0, eq)] = Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
                }
            }
            Func<string, string> get = key => values.ContainsKey(key) ? values[key] : "";
            return new SocialAccount()
            {
                UserId = get("user_id"),
                Name = get("name"),
                Email = get("email"),
                AccessToken = get("access_token"),
                RefreshToken = get("refresh_token"),
                Verified = get("verified"),
                IdToken = get("id_token").Equals("") ? new JwtToken() : JwtToken.Parse(get("id_token"))
            };
        }
    }
}
