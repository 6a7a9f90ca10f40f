/*
 * Checks the wire format of command packages, whose compressed bytes end in an ASCII marker and
 * read back as command name, bracketed version and JSON body, and checks that a friend without a
 * name shows the username.
 */
using System.Linq;
using System.Text;
using IxlevelShared;
using Newtonsoft.Json;
using Xunit;

namespace Ixlevel.Tests
{
    public class WireFormatTests
    {
        [Fact]
        public void CompressedPackageReadsBackAsCommandVersionAndJson()
        {
            var package = new bssCommandPackage(4, "Ping", new bssPing { UserId = 7, SessionId = 3, Udid = "dev-1" });

            byte[] frame = package.GetBytesCompressed();

            // The last five bytes are the plain end marker; only the bytes before it are
            // decompressed.
            Assert.Equal("<EOF>", Encoding.ASCII.GetString(frame, frame.Length - 5, 5));
            string text = frame.Take(frame.Length - 5).ToArray().ToUncompressedString();
            Assert.StartsWith("Ping[4]|", text);
            // The JSON body starts after the first '|', which follows the command and version.
            var ping = JsonConvert.DeserializeObject<bssPing>(text.Substring(text.IndexOf('|') + 1));
            Assert.Equal(7, ping.UserId);
            Assert.Equal("dev-1", ping.Udid);
        }

        [Fact]
        public void FriendWithoutANameShowsTheUsername()
        {
            var friend = JsonConvert.DeserializeObject<bssFriend>("{\"Username\":\"ann\",\"Name\":null}");

            Assert.Equal("ann", friend.Name);
        }
    }
}
