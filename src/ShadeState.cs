/*
 * Player state for a converted shade. Enter turns the player into a shade and sets up the local
 * view, and Exit stops the timer, ambience and hurt effects. BuildMoveInfo reads input into a
 * MoveInfo, rotates the player and applies light damage or regeneration. ExecuteFixed applies a
 * MoveInfo to the character controller and drives animation, breathing sounds and attacks, while
 * Execute handles hurt particles and the environment light. The attack timer and the sound and
 * out-of-light counters live on this state instance, not on the player.
 */
using UnityEngine;
using TNet;
public class ShadeState : PlayerSMState<Player>
{
    /// <summary>
    /// Seconds since the shade last took light damage; regeneration starts once this passes
    /// CooldownBeforeRegen.
    /// </summary>
    private float timeNotInLight = 0;
    /// <summary>
    /// Countdown to the next breathing sound; because it starts at 0, the first ExecuteFixed plays
    /// one at once, then gaps of 7 to 15 s follow.
    /// </summary>
    private float randomSounds;
    private float minSoundTime = 7.0f;
    private float maxSoundTime = 15.0f;
    private Timer attackTimer = new Timer();
	public ShadeState()
	{

	}

	public override void Enter(Player player)
	{
        if(player.sfx)
            player.sfx.Play(player.sfx.transformation);            
        player.IsConverted = true;

        player.collider.enabled = true;
        player.characterController.enabled = true;
        player.GetComponent<Grabbable>().enabled = false;

        player.SwitchMesh(Player.PlayerType.SHADE);     
        // ShadeHealth is added only once; on re-entry the existing Health reference is kept.
        if(!player.gameObject.GetComponent<ShadeHealth>())
        {
            player.Health = player.gameObject.AddComponent<ShadeHealth>();
        }
        player.IsConverted = true;
		if(player.IsLocalPlayer)
		{
            PlayerTips.Tips.ShowHint(PlayerTips.Messages.ShadeStart);
            AmbiencePlayer.PlayTrack(AmbiencePlayer.Instance.Ambience4);
            AmbiencePlayer.Volume(AmbiencePlayer.Instance.Ambience4, 0.5f); 

            Camera.main.GetComponent<PlayerCam>().FocusPointDistanceToPlayer = player.Settings.Shade.FocusPointDistanceToPlayer;
            // On the shade's own client, the other players never fade out.
            foreach(Player other in player.otherPlayers)
            {
				other.objectFader.AlwaysVisible = true;
            }
		}
        
        timeNotInLight = 0;
	}

	public override MoveInfo BuildMoveInfo(Player player)
	{
        player.objectFader.AlwaysVisible = true;
        foreach (Player other in player.otherPlayers)
        {
            if (other.IsHuman)
            {
                // Human lanterns are shown to the shade except while that human is building.
                if (!other.StateHuman.IsBuilding)
                {
                    other.Lantern.SetActive(true);
                }
                else
                {
                    other.Lantern.SetActive(false);
                }
            }	
        }
        foreach(Player other in player.otherPlayers)
        {
            other.SetShadeParticles(true);
        }
        MoveInfo mInfo= new MoveInfo();
		
		Vector3 moveDirection	= new Vector3(player.MyInput.Horizontal1,0,player.MyInput.Vertical1);
		// While grabbing, the shade faces opposite to its movement direction.
		Vector3 lookingDirection= player.IsGrabbing?-moveDirection:moveDirection;

        mInfo.Rotation = player.transform.rotation;
		if(lookingDirection != Vector3.zero)
		{
			Quaternion old = player.transform.rotation;
			player.transform.LookAt(player.transform.position + lookingDirection);
			// Turns at most RotationSpeed degrees per second toward the look direction; for
			// example, 360 at a dt of 0.02 allows 7.2 degrees this frame.
			player.Rotation = Quaternion.RotateTowards(old,player.transform.rotation,player.Settings.Shade.RotationSpeed*Time.deltaTime);
			player.transform.rotation = player.Rotation;
		}
        float speed = player.IsGrabbing?player.Settings.Shade.DragSpeed:player.Settings.Shade.Speed;
        if (player.IsInLight)
        {
            speed *= player.Settings.Shade.InLightModifier;
        }
        // A per-frame displacement rather than a force: direction times speed times dt, with speed
        // reduced by InLightModifier while in light.
        mInfo.Acceleration = moveDirection * speed * Time.deltaTime;
        mInfo.IsMonster = true;
		mInfo.IsDragged = false;
		mInfo.Timestamp = Time.time;
		mInfo.Deltatime = Time.deltaTime;
		mInfo.Location = player.transform.position;
		mInfo.Rotation = player.transform.rotation;

        UpdateHealth(player);

		return mInfo;
	}

	public override void ExecuteFixed(Player player, MoveInfo moveWith)
	{
        attackTimer.Update(Time.deltaTime);
		Vector3 move = moveWith.Acceleration;
		move.y = 0;
        player.characterController.Move(move);

        // Remote copies are snapped to the owner's reported position after the local move.
        if(!player.NetworkObject.isMine)
        {
            player.transform.position = moveWith.Location;
        }
        player.transform.rotation = moveWith.Rotation;
		player.Rotation = moveWith.Rotation;

        

        randomSounds -= Time.deltaTime;
        if (randomSounds < 0)
        {
            PlayRandomSFX(player);
            randomSounds = Random.Range(minSoundTime, maxSoundTime);
        }


        if (moveWith.Acceleration.magnitude > 0)
        {
            // Run and idle never cut into an attack clip that is still playing.
            if (!player.GetComponentInChildren<Animation>().IsPlaying(GlobalNames.ANIM.ShadeAttack))
            {
                // Run clip speed scales with move speed, so a Speed of 10 plays the clip at its
                // normal rate.
                player.GetComponentInChildren<Animation>()[GlobalNames.ANIM.ShadeRun].speed = player.Settings.Shade.Speed / 10f;
                player.GetComponentInChildren<Animation>().CrossFade(GlobalNames.ANIM.ShadeRun);
            }
        }
        else
        {
            if (!player.GetComponentInChildren<Animation>().IsPlaying(GlobalNames.ANIM.ShadeAttack))
                player.GetComponentInChildren<Animation>().CrossFade(GlobalNames.ANIM.ShadeIdle);
        }

        // AttackDuration also acts as the cooldown, because a new attack needs the timer to be
        // inactive.
        if (player.MyInput.AttackPressed && !attackTimer.IsActive)
        {
            attackTimer.Start(player.Settings.Shade.AttackDuration);
            player.GetComponentInChildren<Animation>().CrossFade(GlobalNames.ANIM.ShadeAttack);
            player.sfx.Play(player.sfx.attack);
            player.Attack();
        }


	}

	public override void Execute(Player player)
	{
        // Hurt particles are shown only while the shade is lit and not on the invisible layer.
        if(player.IsInLight && player.Layer != player.InvisibleLayer)
          player.Particles_ShadeHurt.enableEmission = true;
        else
        {
			player.Particles_ShadeHurt.enableEmission = false;
        }
        if(player.IsLocalPlayer)
        {
            // Lerp with a factor of dt eases toward the shade's target intensity; at a dt of
            // 0.016, about 1.6% of the remaining gap closes each frame.
            player.city.EnvironmentLight.intensity = Mathf.Lerp(player.city.EnvironmentLight.intensity,player.Settings.Shade.EnvironmentLightIntensity,Time.deltaTime);
        }
	}

	public override void Exit(Player player)
	{
		attackTimer.Stop();
        AmbiencePlayer.TurnDownAllTracks();
        if (player.sfx)
        player.sfx.Play(player.sfx.transformation);
        player.Particles_ShadeHurt.enableEmission = false;
	}

    private void UpdateHealth(Player player)
    {
        int count = player.InLightCount;
 
        // Drain is 20% of MaxHealth per second per light; for example, MaxHealth 100 under two
        // lights loses 40 per second, going from full to empty in 2.5 s.
        if (player.IsInLight)
        {
            player.Health.CurrentHealth -= player.Settings.Shade.MaxHealth*0.2f*count*Time.deltaTime;
            timeNotInLight = 0.0f;
            player.sfx.TakingDamage();
        }
        else
        {
            player.sfx.StoppedTakingDamage();
            timeNotInLight += Time.fixedDeltaTime;
            if (timeNotInLight > player.Settings.Shade.CooldownBeforeRegen)
            {
                player.Health.CurrentHealth += player.Settings.Shade.MaxHealth * player.Settings.Shade.RegenRate * Time.deltaTime;
            }
        }
        // Health is clamped to 0..MaxHealth, and at 0 ShadeDeath runs.
        player.Health.CurrentHealth = Mathf.Clamp(player.Health.CurrentHealth, 0, player.Settings.Shade.MaxHealth);

        if (player.Health.CurrentHealth <= 0)
        {
            player.ShadeDeath();
        }
    }

    public void PlayRandomSFX(Player player)
    {
        if (!player.sfx) 
            return;

        // Random.Range with ints excludes the upper bound, so 0, 1 and 2 are equally likely, and
        // each breath clip is chosen a third of the time.
        switch (Random.Range(0, 3))
        {
            case 0:
                player.sfx.Play(player.sfx.shadeBreathe1, 0.5f);
                break;
            case 1:
                player.sfx.Play(player.sfx.shadeBreathe2, 0.5f);
                break;
            case 2:
                player.sfx.Play(player.sfx.shadeBreathe3, 0.5f);
                break;
        }        
    }
}
