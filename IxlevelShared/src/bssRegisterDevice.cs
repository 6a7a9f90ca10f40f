/*
 * Carries a device id, token, alias and numeric push type. The only constructor requires all four
 * and stores them unchanged.
 */
namespace IxlevelShared
{
    public class bssRegisterDevice
    {
        public string DeviceId;
        public string DeviceToken;
        public string Alias;
        public int PushType;

        public bssRegisterDevice(string DeviceId, string DeviceToken, string Alias, int PushType)
        {
            this.DeviceId = DeviceId;
            this.DeviceToken = DeviceToken;
            this.Alias = Alias;
            this.PushType = PushType;
        }
    }
}
