/*
 * Device platform; Unknown is 0, the default of an unset field.
 */
namespace IxlevelShared
{
    public enum bssDevicePlatform
    {
        Unknown,
        Android,
        iOS
    }
}
