/*
 * Ad kinds; Html is the only member, with value 0.
 */
namespace IxlevelShared
{
    public enum AdTypes
    {
        Html
    }
}
