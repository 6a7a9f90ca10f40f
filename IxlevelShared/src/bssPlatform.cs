namespace IxlevelShared
{
    /// <summary>
    /// Push type a device registers with (bssRegisterDevice.PushType).
    /// </summary>
    public enum bssPlatform
    {
        AndroidApp = 5
    }
}
