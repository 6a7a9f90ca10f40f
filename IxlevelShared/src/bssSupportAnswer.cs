/*
 * Holds one reply on a support ticket, including the attachment file names it renders as HTML
 * links.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace IxlevelShared
{
    public class bssSupportAnswer
    {
        public DateTime Created { get; set; }
        public string Message { get; set; }
        public string Name { get; set; }
        public bool IsRead { get; set; }
        public bool IsClient { get; set; } = true;
        public bool HasAttachments => this.Attachments.Count > 0;
        public List<string> Attachments { get; set; } = new List<string>();
        public string AttachmentsUI {
            get {
                string s = "";
                foreach (string f in this.Attachments) {
                    string encoded = WebUtility.HtmlEncode(f);
                    // Each name is HTML-encoded once and used both as the link path and as the
                    // link text.
                    s += "<a href='/upload/tickets/" + encoded + "'><font color=darkblue><b>" + encoded + "</b></font></a><br>";
                }
                // Drops the last four characters, which are the trailing <br>; a.png and b.txt
                // give two links with a single <br> between them.
                if (s.Length > 0) s = s.Remove(s.Length - 4);
                return s;
            }
        }
    }
}
