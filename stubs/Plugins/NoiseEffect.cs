// Stand-in for the NoiseEffect image effect (Unity 4 Standard Assets): holds its grain settings; nothing is drawn.
using System.Globalization;
using UnityEngine;

public class NoiseEffect : MonoBehaviour
{
    public float grainIntensityMin = 0.1f;
    public float grainIntensityMax = 0.2f;

    protected override string Shows()
    {
        return enabled ? "noise " + grainIntensityMin.ToString("0.00", CultureInfo.InvariantCulture) + "-" + grainIntensityMax.ToString("0.00", CultureInfo.InvariantCulture) : null;
    }
}
