/*
 * Holds float sums, their string labels and a flag for showing an ad.
 */
namespace PrisaLor.Model;

public class FrontDashContainer
{
    public float[] SumValues;

    public string[] SumLabels;

    public bool ShowAd
    {
        get;
        set;
    }
}
