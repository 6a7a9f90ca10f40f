/*
 * Device kind; Unknown is 0, the default of an unset field.
 */
namespace IxlevelShared
{
    public enum bssDeviceIdeom
    {
        Unknown,
        Phone
    }
}
