namespace JalbeZo.Converters
{
    /// <summary>
    /// Same as InverseBoolConverter, under the name some pages use.
    /// </summary>
    public class BoolToOppositeBoolConverter : InverseBoolConverter
    {
    }
}
