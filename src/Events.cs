/// <summary>
/// The player's network events: each value is the id of the RFC that receives it.
/// </summary>
public enum Events : byte
{
    /// <summary>
    /// Each RFC id must fit in a byte for this enum to compile.
    /// </summary>
    SendStartLamp = GlobalNames.RFCFUNCTIONS.AskForBuildingPermission,
    SendConvertedToShade = GlobalNames.RFCFUNCTIONS.ConvertedToShade
}
