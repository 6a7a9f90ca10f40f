using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace IxlevelShared
{
    #region Serializer to strip ID "_id", as this cannot be set using reflection
    /// <summary>
    /// Custom Serializer to Strip ID "_id" as this can't be set using reflection
    /// </summary>
    public class DocumentIdContractResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
    {
        /// <summary>
        /// Drops any member named "Id" from serialization for every type this resolver handles.
        /// </summary>
        protected override System.Collections.Generic.List<System.Reflection.MemberInfo> GetSerializableMembers(System.Type objectType)
        {
            return base.GetSerializableMembers(objectType).Where(o => o.Name != "Id").ToList();
        }
    }
    #endregion

    #region package to send server <->client
    /// <summary>
    /// Commands exchanged between server and client.
    /// 
    /// The command name and protocol version are followed by the json of the attached object
    /// and terminated by "&lt;EOF&gt;".
    /// </summary>
    public class bssCommandPackage
    {
        /// <summary>
        /// Command name that leads the wire text, ahead of the bracketed version.
        /// </summary>
        public string Command;
        private JsonSerializerSettings jss;
        public Object Obj { get; set; }
        /// <summary>
        /// Defaults to 3 unless a constructor sets it; it is written inside the brackets of the
        /// wire header.
        /// </summary>
        public int ProtocolVersion = 3;

        /// <summary>
        /// client - serverside - set received commands
        /// </summary>
        [JsonConstructor]
        public bssCommandPackage() { }


        public bssCommandPackage(int ProtocolVersion)
        {
            this.ProtocolVersion = ProtocolVersion;
        }

        /// <summary>
        /// client - serverside - set received commands
        /// </summary>
        public bssCommandPackage(int ProtocolVersion, String Command, Object Object)
        {
            this.ProtocolVersion = ProtocolVersion;
            this.Command = Command;
            this.Obj = Object;
        }


        /// <summary>
        /// Gives "cmd[3]|{json}&lt;EOF&gt;"; for example command "X" with no object gives
        /// "X[3]|null&lt;EOF&gt;".
        /// </summary>
        public String GetString()
        {
            return Command + "[" + ProtocolVersion.ToString() + "]" + "|" + GetJson() + "<EOF>";
        }
        /// <summary>
        /// returns the compressed byte array
        /// </summary>
        /// <returns></returns>
        public byte[] GetBytesCompressed()
        {
            // Compresses only the header and JSON. The "<EOF>" marker stays uncompressed so the
            // receiver can find the end of the frame before it decompresses.
            byte[] compressed = (Command + "[" + ProtocolVersion.ToString() + "]" + "|" + GetJson()).ToCompressedByteArray();

            // Allocates the compressed length plus 5 bytes for the ASCII "<EOF>".
            byte[] bytes = new byte[compressed.Length + System.Text.Encoding.ASCII.GetBytes("<EOF>").Length];
            compressed.CopyTo(bytes, 0);
            System.Text.Encoding.ASCII.GetBytes("<EOF>").CopyTo(bytes, compressed.Length);
            return bytes;
        }

        /// <summary>
        /// Serializes Obj and leaves null members out. If serialization throws, it is tried once
        /// more with unspecified date-time handling.
        /// </summary>
        public string GetJson()
        {
            try
            {
                // Settings are created once and reused on later calls.
                if (jss == null)
                {
                    jss = new JsonSerializerSettings()
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    };
                }
                return JsonConvert.SerializeObject(this.Obj, jss);
            }
            catch (Exception ex)
            {
                JsonSerializerSettings jss = new JsonSerializerSettings()
                {
                    DateTimeZoneHandling = DateTimeZoneHandling.Unspecified,
                    NullValueHandling = NullValueHandling.Ignore
                };
                return JsonConvert.SerializeObject(this.Obj, jss);
            }
            return "";
        }

        public byte[] GetBytes()
        {
            // UTF-16 text, so every character takes two bytes, including those of the "<EOF>"
            // marker.
            return System.Text.Encoding.Unicode.GetBytes(this.GetString());
        }

    }
    #endregion

}
