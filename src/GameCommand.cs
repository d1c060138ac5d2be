/// <summary>
/// The game's network commands: each value is the id of the RFC that receives it.
/// </summary>
public enum GameCommand : byte
{
    GameCreatePlayer = GlobalNames.RFCFUNCTIONS.CreatePlayer,
    GamePickPlayerForShade = GlobalNames.RFCFUNCTIONS.PickPlayerForShade,
    GameSwitchPlayerToShade = GlobalNames.RFCFUNCTIONS.SwitchToShadeState,
    GameSendLampPointStateToClients = GlobalNames.RFCFUNCTIONS.LampStateSwitch,
    GameSendLampPointLampIDToClients = GlobalNames.RFCFUNCTIONS.SetLampID,
    GrabbableAskForGrabbingPermision = GlobalNames.RFCFUNCTIONS.AskForGrabbingPermision,
    GrabbableGrabAnswer = GlobalNames.RFCFUNCTIONS.GrabAnswer
}
