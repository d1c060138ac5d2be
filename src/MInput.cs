using UnityEngine;

/// <summary>
/// The input of the local player: W, A, S, D move, the mouse aims, pings and shows the map, Space builds, attacks and grabs, Shift switches form.
/// </summary>
public class MInput : MonoBehaviour
{
    [HideInInspector]
    public Player player;

    bool IsLocal
    {
        get { return player != null && player.IsLocalPlayer; }
    }

    float Axis(string axis)
    {
        return IsLocal ? Input.GetAxis(axis) : 0;
    }

    bool Pressed(KeyCode key)
    {
        return IsLocal && Input.GetKeyDown(key);
    }

    public float Horizontal1 { get { return Axis("Horizontal"); } }
    public float Vertical1 { get { return Axis("Vertical"); } }
    // Gamepad right stick
    public float Horizontal2 { get { return Axis("RightStickHorizontal"); } }
    public float Vertical2 { get { return Axis("RightStickVertical"); } }

    public bool Map { get { return IsLocal && Input.GetMouseButton(1); } }
    public bool PingPressed { get { return Pressed(KeyCode.Mouse0); } }
    public bool BuildPressed { get { return Pressed(KeyCode.Space); } }
    public bool AttackPressed { get { return Pressed(KeyCode.Space); } }
    public bool GrabPressed { get { return Pressed(KeyCode.Space); } }
    public bool ShiftPressed { get { return Pressed(KeyCode.LeftShift); } }
}
