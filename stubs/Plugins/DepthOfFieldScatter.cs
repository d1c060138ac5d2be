// Stand-in for the DepthOfFieldScatter image effect (Unity 4 Standard Assets): only switched on or off; nothing is drawn.
using UnityEngine;

public class DepthOfFieldScatter : MonoBehaviour
{
    protected override string Shows()
    {
        return enabled ? "depth of field" : null;
    }
}
