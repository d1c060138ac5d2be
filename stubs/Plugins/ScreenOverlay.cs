// Stand-in for the ScreenOverlay image effect (Unity 4 Standard Assets): holds its intensity; nothing is drawn.
using UnityEngine;

public class ScreenOverlay : MonoBehaviour
{
    public float intensity = 1.0f;
}
