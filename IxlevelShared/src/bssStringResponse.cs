/*
 * Wraps a single string Value as a response, starting as "".
 */
namespace IxlevelShared
{
    public class bssStringResponse
    {
        public string Value { get; set; } = "";

        public bssStringResponse()
        {
        }
    }
}
