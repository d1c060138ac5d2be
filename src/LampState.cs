/// <summary>
/// The stages of a street lamp, from an empty lamp point to a large lamp.
/// </summary>
public enum LampState
{
    Empty = 0,
    Small = 1,
    Medium = 2,
    Large = 3
}
