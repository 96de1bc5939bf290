/// <summary>
/// Rounding helpers for prices.
/// </summary>
public static class IntExtension
{
    /// <summary>
    /// Rounds to the nearest multiple of 10, halves to the even ten: 51 gives 50 and 56 gives 60.
    /// </summary>
    public static int RoundOff(this int i)
    {
        return ((int)System.Math.Round(i / 10.0)) * 10;
    }
}
