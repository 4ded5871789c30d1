using System.Globalization;

/// <summary>
/// A run's time, kept in hundredths of a second.
/// </summary>
public struct CyTimeScore
{
    private readonly int _hundredths;

    public CyTimeScore(float seconds)
    {
        // The small margin keeps a value such as 1.15 from flooring to 1.14 through float error.
        _hundredths = (int)System.Math.Floor(seconds * 100.0 + 0.0001);
    }

    private CyTimeScore(int hundredths)
    {
        _hundredths = hundredths;
    }

    public static CyTimeScore FromHundredths(int hundredths)
    {
        return new CyTimeScore(hundredths);
    }

    public float AsFloat { get { return _hundredths / 100.0f; } }
    public int AsInt { get { return _hundredths; } }

    /// <summary>
    /// Seconds with thousands commas and two decimals: 1,234.56 or 0.88.
    /// </summary>
    public string AsString
    {
        get { return (_hundredths / 100.0m).ToString("#,0.00", CultureInfo.InvariantCulture); }
    }
}
