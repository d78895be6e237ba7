/*
 * Formats numbers for labels with the invariant culture, so separators never follow the device
 * locale.
 */
using System.Globalization;

// Number formats of the game's labels
public static class StringFunction
{
    public static string MjCoinString(long value)
    {
        return value.ToString("N0", CultureInfo.InvariantCulture);
    }

    // Signed coin change: +1,200 / -300 / 0
    public static string MjStringChange(int value)
    {
        return (value > 0 ? "+" : string.Empty) + MjCoinString(value);
    }

    public static string ChangeString(int value)
    {
        return (value > 0 ? "+" : string.Empty) + value.ToString(CultureInfo.InvariantCulture);
    }

    // Full-width digits, as in "１６台"
    public static string toFullWidthString(int value)
    {
        char[] c = value.ToString(CultureInfo.InvariantCulture).ToCharArray();
        for (int i = 0; i < c.Length; i++)
            c[i] = c[i] == '-' ? '－' : (char)(c[i] - '0' + '０');
        return new string(c);
    }
}
