/*
 * Drives a human player each frame. BuildMoveInfo runs on the local machine and turns input into a
 * MoveInfo holding a per-frame displacement, a rotation and the position. ExecuteFixed then
 * applies that MoveInfo on every copy of the player, moving it, picking animations and playing
 * sounds. A lamp point drives lamp building. BuildingAllowed and FinishedBuilding only set flags,
 * and ExecuteFixed acts on those flags in its next step. Exit interrupts a build that is still
 * running.
 */
using UnityEngine;

public class HumanState : PlayerSMState<Player>
{
    #region Private Fields
    /// <summary>
    /// Set by BuildingAllowed and used once in ExecuteFixed, which calls point.StartBuild and then
    /// clears it.
    /// </summary>
    private bool buildingAllowed = false;
    /// <summary>
    /// One-shot flag from FinishedBuilding; ExecuteFixed clears it after playing the completion
    /// sound.
    /// </summary>
    private bool finishedLamp = false;
    private LampPoint point;
    /// <summary>
    /// Seconds the local player has spent in ExecuteFixed since the theme last played.
    /// </summary>
    private float counter = 0;
    #endregion

    #region Private variables for global functions
    private float timeBetweenThemePlaying = 60;   
    #endregion

    #region Setters/Getters
    /// <summary>
    /// True from BuildingAllowed until FinishedBuilding or Exit. While it is true, rotation and
    /// movement input are ignored and the lantern stays off.
    /// </summary>
    public bool IsBuilding
    {
        get;
        private set;
    }
    #endregion

    #region Public methods

    /// <summary>
    /// Lights had said that it is now allowed to build on them
    /// </summary>
    public void BuildingAllowed(Player player, LampPoint point)
    {
        player.sfx.Play(player.sfx.building);
        this.buildingAllowed = true;
        IsBuilding = true;
        finishedLamp = false;
        this.point = point;
        // The lantern stays hidden because BuildMoveInfo only turns it back on while not building.
        player.Lantern.SetActive(false);
    }

    /// <summary>
    /// A lamp can say that it has finished building, mainly here to start particles stuff
    /// </summary>
    public void FinishedBuilding()
    {
        buildingAllowed = false;
        IsBuilding = false;
        finishedLamp = true;
    }
    #endregion

	/// <summary>
	/// Human needs to start his life.
	/// </summary>
	/// <param name="player">Target player that needs to go into this state</param>
	public override void Enter(Player player)
	{
        buildingAllowed = false;
        IsBuilding = false;

        player.GetComponent<Grabbable>().enabled = true;
        // The light is set to zero at once here, and Execute keeps easing it toward zero
        // afterwards.
        player.city.EnvironmentLight.intensity = 0;
        if (player.IsLocalPlayer)
        {
            Camera.main.GetComponent<PlayerCam>().FocusPointDistanceToPlayer = player.Settings.Human.FocusPointDistanceToPlayer;
            // Clears AlwaysVisible on the other players' faders, which GrabbedState turns on for a
            // grabber.
            foreach (Player p in player.otherPlayers)
            {
                p.objectFader.AlwaysVisible = false;
            }
        }
    }

	/// <summary>
	/// Set the building information that needs to be sent with this state
	/// </summary>
	/// <param name="player">A reference to the player</param>
	/// <returns>The acceleration of the player for the animation. "It needs it because reasons"</returns>
    public override MoveInfo BuildMoveInfo(Player player)
    {
        if (!IsBuilding)
            player.Lantern.SetActive(true);
        // Other players' lanterns are always hidden; their shade particles show only while they
        // are inside this player's field of view.
        foreach (Player p in player.otherPlayers)
        {
            p.Lantern.SetActive(false);
            if (player.IsObjectInFoV(p.collider))
                p.SetShadeParticles(true);
            else
                p.SetShadeParticles(false);
        }
		MoveInfo info = new MoveInfo ();

		Vector3 inputVector = new Vector3();
		var input = player.MyInput;

		if(!IsBuilding)
		{
			if(player.IsLocalPlayer && PlayerTips.Tips.firstMessageDelay <= 0)
			{
				PlayerTips.Tips.ShowHint(PlayerTips.Messages.StartGame);
				PlayerTips.Tips.ShowHint(PlayerTips.Messages.PingMessage);
			}

			if(Player.Controls == Player.ControlScheme.Mouse)
			{
                //Mouse clicking and target selection
                RaycastHit hitInfo;
                // The player first faces the hit point at its own height. The sent rotation then
                // turns at most RotationSpeed times deltaTime degrees from the old one, e.g. 100
                // times 0.02 gives 2 degrees per frame.
                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hitInfo, Mathf.Infinity, player.MouseCollision))
                {
                    Debug.DrawLine(hitInfo.point, hitInfo.point + new Vector3(0, 1, 0));
                    Quaternion oldRotation = player.transform.rotation;
                    player.transform.LookAt(new Vector3(hitInfo.point.x, player.transform.position.y, hitInfo.point.z));
                    info.Rotation = Quaternion.RotateTowards(oldRotation, player.transform.rotation, player.Settings.Human.RotationSpeed * Time.deltaTime);
                }

                inputVector = new Vector3(input.Horizontal1, 0, input.Vertical1);

			}else if(Player.Controls == Player.ControlScheme.Gamepad)
			{

				// The second stick aims the player. With that stick at rest, the current rotation
				// is sent unchanged.
				var rotationVector = new Vector3(input.Horizontal2, 0, input.Vertical2);
				inputVector = new Vector3(input.Horizontal1, 0, input.Vertical1);
				info.Rotation = player.transform.rotation;
				if(rotationVector != Vector3.zero)
				{
					var old = player.transform.rotation;
					player.transform.LookAt(player.transform.position + rotationVector);
					info.Rotation = Quaternion.RotateTowards(old, player.transform.rotation, player.Settings.Human.RotationSpeed * Time.deltaTime);
				}
			}// Keyboard doesn't rotate player.
		}
		else
		{
			player.anim.CrossFade("Villager_Building");
		}

		// A grabbing player moves at DragSpeed, 3 by default, instead of Speed, 5 by default.
		var currentWalkSpeed = player.IsGrabbing ? player.Settings.Human.DragSpeed : player.Settings.Human.Speed;

		// A per-frame displacement, not a force. For example, full input times 5 times 0.02 gives
		// a move of 0.1 units.
		info.Acceleration = inputVector * currentWalkSpeed * Time.deltaTime;

		if(player.lampDetector.InSideLampArea)
		{
			if (player.MyInput.BuildPressed)
			{
				// Pressing build inside a lamp area cancels movement for that frame.
				info.Acceleration = new Vector3();
				AskForLampBuilding(player);
			}
		}

		info.IsMonster = false;
		info.IsDragged = player.IsGrabbing;
		info.Timestamp = Time.time;
		info.Deltatime = Time.deltaTime;
		info.Location = player.transform.position;

        return info;
    }

    /// <summary>
    /// Needs a detected lamp that is not Large and enough materials. The cost is taken from the
    /// local inventory before the host is asked, e.g. 5 items minus 3 leaves 2.
    /// </summary>
    private void AskForLampBuilding(Player player)
    {
        if (player.lampDetector.Lamp != null && player.inventory.ItemCount >= player.Settings.Human.MaterialsForBuilding && player.lampDetector.Lamp.state != LampState.Large)
        {
            player.inventory.ItemCount -= player.Settings.Human.MaterialsForBuilding;
            player.NetworkObject.Send((byte)Events.SendStartLamp, TNet.Target.Host, player.lampDetector.Lamp.LampID);
        }
    }

    /// <summary>
    /// Execute the state logic synced for all players
    /// </summary>
    /// <param name="player">The player that needs to receive this logic execution</param>
    /// <param name="moveWith">The information that accompanies this</param>
    public override void ExecuteFixed (Player player, MoveInfo moveWith)
	{
        if (player.IsLocalPlayer)
        {
            // The theme replays each time 60 seconds have built up; the counter then restarts from
            // zero.
            counter += Time.deltaTime;

            if (counter >= timeBetweenThemePlaying)
            {
                Debug.Log("Playing Theme!");
                player.sfx.Play(AmbiencePlayer.Instance.Theme, .25f);
                counter = 0;
            }
        }

        if (finishedLamp)
        {
            finishedLamp = false;
            player.sfx.Play(player.sfx.buildingComplete);
            if (player.IsLocalPlayer)
                PlayerTips.Tips.ShowHint(PlayerTips.Messages.Lamps);
        }

        // The build start waits for the fixed step, so StartBuild runs inside the synced update.
        if (buildingAllowed)
        {
            point.StartBuild(player);
            buildingAllowed = false;
            IsBuilding = true;
        }

        Vector3 inputVector = moveWith.Acceleration;
        // Vertical input is dropped, and Move gets no gravity added.
        inputVector.y = 0;

        // Override gravity, because it's more ok if the player does wrongly.
        player.characterController.Move(inputVector);

        if (!player.NetworkObject.isMine)
        {
            // Remote copies close a part of the gap to the reported position each step, e.g. 0.02
            // times 5 closes 10 percent.
            player.transform.position = Vector3.Lerp(player.transform.position,moveWith.Location, Time.deltaTime * 5);
        }

        if (moveWith.Acceleration.magnitude > 0)
        {
            // The angle runs from 0 to 180 degrees between facing and movement. Under 90 degrees
            // the side clip weighs angle/90, so 45 gives 0.5. Above 90 the forward clip runs
            // backwards with weight 1 - (angle - 90)/90, so 135 gives 0.5.
            float angle = Vector3.Angle(player.transform.forward, inputVector);
            bool left = GoingLeft(player, inputVector);

            // FOOT STEP EMIT
            if(player.sfx.PlayFootsteps() && player.sfx)
            {
                player.ShowFootstep();
            }

            float speedMultiplier = 1.8f;
            player.anim["Villager_Run_Forward"].speed = speedMultiplier;
            player.anim["Villager_Run_Left"].speed = speedMultiplier;
			player.anim["Villager_Run_Left"].AddMixingTransform(player.HumanHip);
            if (angle < 90.0f)
            {
                if (!left)
                {
                    // The side clip runs backwards for the other side. Its time is set to its
                    // length so that reverse playback starts at the end.
                    player.anim["Villager_Run_Left"].speed = -speedMultiplier;
                    if (player.anim["Villager_Run_Left"].time == 0.0f)
                    {
                        player.anim["Villager_Run_Left"].time = player.anim["Villager_Run_Left"].length;
                    }
                }
                player.anim.CrossFade("Villager_Run_Forward");
                player.anim.Blend("Villager_Run_Left", angle / 90.0f, Time.deltaTime);
            }
            else
            {
                if (!left)
                {
                    player.anim["Villager_Run_Left"].speed = -speedMultiplier;
                    if (player.anim["Villager_Run_Left"].time == 0.0f)
                    {
                        player.anim["Villager_Run_Left"].time = player.anim["Villager_Run_Left"].length;
                    }
                }
                player.anim["Villager_Run_Forward"].speed = -speedMultiplier;
                if (player.anim["Villager_Run_Forward"].time == 0.0f)
                {
                    player.anim["Villager_Run_Forward"].time = player.anim["Villager_Run_Forward"].length;
                }
                player.anim.CrossFade("Villager_Run_Forward");
                player.anim.Blend("Villager_Run_Left", 1 - (angle - 90.0f) / 90.0f, Time.deltaTime);
            }
        }
        else if(!IsBuilding)
        {
            player.anim.CrossFade("Villager_Idle");
        }
        else{
         player.anim.CrossFade("Villager_Building");
        }

        // The player takes the rotation worked out in BuildMoveInfo, so all copies face the same
        // way.
        player.transform.rotation = moveWith.Rotation;
        player.Rotation = moveWith.Rotation;
    }

	public override void Execute(Player player)
	{
        if (player.IsLocalPlayer)
        {
            // Only the local player's scene light is dimmed, and it drops a part of its remaining
            // intensity each frame.
            player.city.EnvironmentLight.intensity = Mathf.Lerp(player.city.EnvironmentLight.intensity, 0, Time.deltaTime);
        }
	}

	/// <summary>
	/// I'll be back!
	/// </summary>
	/// <param name="player">The target player that needs to have the logic of this state executed</param>
	public override void Exit(Player player)
	{
        player.Lantern.SetActive(false);

        // A build still in progress is interrupted at the point so it does not go on after the
        // player leaves the state.
        if (IsBuilding)
        {
            point.Interrupt();
        }
        IsBuilding = false;
        
        AmbiencePlayer.TurnDownAllTracks();
	}


    private bool GoingLeft(Player player, Vector3 v)
    {
        // Returns true when the up part of forward × v is positive. For example, forward (0,0,1)
        // and v (1,0,0) give 1.
        Vector3 cross = Vector3.Cross(player.transform.forward, v);
        if (Vector3.Dot(cross, Vector3.up) > 0)
        {
            return true;
        }
        return false;
    }


}
