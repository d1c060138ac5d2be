// Stand-in for the ScreenOverlay image effect (Unity 4 Standard Assets): holds its intensity; nothing is drawn.
using System.Globalization;
using UnityEngine;

public class ScreenOverlay : MonoBehaviour
{
    public float intensity = 1.0f;

    protected override string Shows()
    {
        return enabled ? "overlay i=" + intensity.ToString("0.00", CultureInfo.InvariantCulture) : null;
    }
}
