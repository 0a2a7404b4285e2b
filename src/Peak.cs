using System.Collections.Generic;

/// <summary>
/// A spectrum bin above threshold: its amplitude and its index.
/// </summary>
public class Peak
{
    public float amplitude;
    public int index;

    public Peak(float amplitude, int index)
    {
        this.amplitude = amplitude;
        this.index = index;
    }
}

/// <summary>
/// Sorts peaks loudest first.
/// </summary>
public class AmpComparer : IComparer<Peak>
{
    public int Compare(Peak a, Peak b)
    {
        return b.amplitude.CompareTo(a.amplitude);
    }
}
