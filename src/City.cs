/*
 * Runs a networked round: it gathers lamp points and players, lets the host start the game, spawns
 * one player per connection, picks one player to become a shade, lights a share of the lamps and
 * checks both victory conditions each frame. The host decides the spawns and the shade and lights
 * the lamps, then sends network commands that every peer acts on in its RFC handlers. The player
 * list is rebuilt from tagged objects whenever a "Player created" message arrives, which also
 * keeps LocalPlayer current.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Object = UnityEngine.Object;

public class City : MonoBehaviour
{
    [HideInInspector]
    public List<Player> Players;
    public Player LocalPlayer { get; private set; }

    public GameObject PlayerPrefab;
    public Light EnvironmentLight;
    
    [HideInInspector]
    public List<LampPoint> LampPoints;
    
    private bool isLondonLoaded;
    
    [Range(0f, 1f)]
    public float PercentageOfStreetLamps = 0.33f;

    /// <summary>
    /// Set as soon as the coroutine starts, not when it finishes, so Update does not start a second
    /// shade choice during the delay.
    /// </summary>
    private bool OnePlayerHasBeenChanged = false;

    private bool hasStartedGame = false;
    private GUIStyle startGameStyle;
    private float Alignment = 48f;
    public Texture2D StartGameButton;
    public Font StartGameFont;

    private bool HumanVictory = false;
    private bool ShadeVictory = false;

    /// <summary>
    /// When the script loads...
    /// </summary>
    private void Awake()
    {
        // Prepare the player list
        Players = new List<Player>();
        
        // Set up every event we'll need to listen to
        Messenger<Transform>.AddListener("Player created", UpdatePlayerList);

        startGameStyle = new GUIStyle();
        startGameStyle.font = StartGameFont;
        startGameStyle.wordWrap = false;
        startGameStyle.fontSize = 30;
        startGameStyle.alignment = TextAnchor.MiddleCenter;
        // The same texture is used for all three button states, so the buttons look the same on
        // hover and press.
        startGameStyle.active.background = StartGameButton;
        startGameStyle.hover.background = StartGameButton;
        startGameStyle.normal.background = StartGameButton;
        startGameStyle.padding.left = 8;
        startGameStyle.padding.right = 3;
    }

    void Start()
    {
        // Initalize the lamps
        Object[] objs = FindObjectsOfType(typeof(LampPoint));
        foreach (Object o in objs)
        {
            LampPoints.Add((LampPoint)o);
        }

        EnvironmentLight = GameObject.FindGameObjectWithTag("EnvironmentLight").light;

        // Only the host picks the lamp layout; UpdatePlayerList later broadcasts the lamp states
        // to everyone.
        if (TNManager.isHosting)
        {
            BuildLamps();
        }
    }

    private IEnumerator ChangePlayerToShade(float seconds)
    {
        OnePlayerHasBeenChanged = true;
        yield return new WaitForSeconds(seconds);

        // Random.Range with int arguments excludes the upper bound, so the index runs from 0 to
        // Count - 1.
        Player chosenPlayer = Players[UnityEngine.Random.Range(0, Players.Count)];

        foreach (Player p in Players)
        {
            // The command goes out through the chosen player's own network object to all peers.
            if (p.NetworkID.id == chosenPlayer.NetworkID.id)
            {
                p.NetworkObject.Send((byte)GameCommand.GameSwitchPlayerToShade, TNet.Target.All);
            }
        }
    }

    [TNet.RFC((byte)GameCommand.GamePickPlayerForShade)]
    private void PickPlayerForShade(object[] objs)
    {
        // The first argument is the player's network id, and the player with that id switches to
        // its shade state.
        int playerID = (int)objs[0];
        Player p = Players.Find(player => player.NetworkID.id == playerID);
        p.SwitchToShadeState();
    }

    private void Update()
    {
        if (TNManager.isHosting)
        {
            // On the host, waits until at least one player exists and then chooses the shade only
            // once.
            if (Players.Count > 0 && !OnePlayerHasBeenChanged)
            {
                StartCoroutine(ChangePlayerToShade(1f));
            }
        }

        // Check for the victory condition
        if (!HumanVictory)
        {
            // List.TrueForAll is true for an empty list, so with no spawn areas this fires at
            // once; with three areas, the hint shows on the first frame when none of them reports
            // RespawnIn.
            if (ShadeSpawnArea.SpawnPositions.TrueForAll(s => !s.RespawnIn))
            {
                HumanVictory = true;
                PlayerTips.Tips.ShowHint(PlayerTips.Messages.HumanVictory);
            }
        }
        // The Count check keeps an empty player list from counting as a shade victory.
        if (!ShadeVictory && Players.Count > 0)
        {
            if (Players.TrueForAll(p => p.IsConverted))
            {
                ShadeVictory = true;
                PlayerTips.Tips.ShowHint(PlayerTips.Messages.ShadeVictory);
            }
        }
    }

    private void OnGUI()
    {
        if (TNManager.isHosting)
        {
            if (!hasStartedGame)
            {
                if (isLondonLoaded)
                {
                    // Its click result is ignored, so it only shows the count; the +1 matches
                    // SpawnPlayers adding the host's own player to TNManager.players.
                    GUI.Button(new Rect((Screen.width / 2) - 150 + Alignment, (Screen.height / 2) - 50 + 100, 200, 70),
                    "Players: " + (TNManager.players.size + 1), startGameStyle);

                    // Only the host sees this button; pressing it spawns everyone and hides both
                    // buttons for good.
                    if (GUI.Button(new Rect(Screen.width / 2 - 150, Screen.height / 2 - 50, 300, 100), "Start game", startGameStyle))
                    {
                        hasStartedGame = true;
                        SpawnPlayers();
                    }
                }
            }
        }
    }

    private void OnLevelWasLoaded(int level)
    {
        // Any level load enables the start button; the level index is not checked.
        isLondonLoaded = true;
    }

    private void SpawnPlayers()
    {
        List<GameObject> availableSpawnPoints = SpawnPoint.AssignSpawnPoints();

        TNet.List<TNet.TNPlayer> playerlist = TNManager.players;
        // The host's own player is added so it is spawned along with the others.
        playerlist.Add(TNManager.player);

        if (availableSpawnPoints.Count == 0)
        {
            Debug.LogError("No spawn points in map");
            return;
        }

        for (int i = 0; i < playerlist.size; i++)
        {
            // Spawn points are reused in turn: with 3 points and 5 players, the players get points
            // 0, 1, 2, 0, 1.
            GetComponent<TNObject>().Send((byte)GameCommand.GameCreatePlayer, playerlist[i], availableSpawnPoints[i % availableSpawnPoints.Count].transform.localPosition);
        }
    }

    [TNet.RFC((byte)GameCommand.GameCreatePlayer)]
    private void CreatePlayer(object[] objs)
    {
        // Every audio listener found in the scene is disabled before this peer creates its player
        // prefab.
        Object[] listeners = FindObjectsOfType(typeof(AudioListener));

        foreach (Object e in listeners)
        {
            AudioListener listener = e as AudioListener;
            listener.enabled = false;
        }

        // The player is created two units above the received spawn position.
        TNManager.Create(PlayerPrefab, (Vector3)objs[0] + Vector3.up * 2f, Quaternion.identity);        
    }

    private void BuildLamps()
    {
        // Shuffle the list of lamp points
        
        for (int i = 0; i < LampPoints.Count; i++)
        {
            LampPoint t = LampPoints[i];
            // Swaps each slot with a random index over the whole list, so the order in which
            // GetNextLampPoint meets the lamp points changes each game.
            int index = UnityEngine.Random.Range(0, LampPoints.Count);
            LampPoints[i] = LampPoints[index];
            LampPoints[index] = t;
        }

        int amountLamps = 0;
        if (LampPoints.Count >= 3)
        {
            // Example: 10 points at 0.33 give ceil(3.3) = 4 lamps, and a list of one or two points
            // always gets one lamp.
            amountLamps = Mathf.CeilToInt(LampPoints.Count * PercentageOfStreetLamps);
        }
        else if (LampPoints.Count == 2 || LampPoints.Count == 1)
        {
            amountLamps = 1;
        }
        else
        {
            amountLamps = 0;
        }

        for (int i = 0; i < amountLamps; i++)
        {			
			// Each pick depends on the lamps lit so far, so the lamps spread out one at a time.
			LampPoint lp = GetNextLampPoint();
            lp.SwitchToState(LampState.Small);
        }
    }

    public ShadeSpawnArea FindShadeSpawnByNetworkID(uint id)
    {      
        // Matches on each spawn area's TNObject uid and returns null when none matches.
        return ShadeSpawnArea.SpawnPositions.Find(p => p.GetComponent<TNObject>().uid == id);
    }

    public ShadeSpawnArea FindShadeSpawnPoint(Player player)
    {
        // Picks the spawnable area farthest from the player; if no area can spawn, the first area
        // is returned, because ssa starts there and distance starts at zero.
        float distance = 0f;
        ShadeSpawnArea ssa = ShadeSpawnArea.SpawnPositions[0];

        Vector3 playerPosition = player.transform.position;

        foreach (ShadeSpawnArea p in ShadeSpawnArea.SpawnPositions)
        {
            float f = Vector3.Distance(p.transform.position, playerPosition);

            if (p.CanSpawnIn && f > distance)
            {
                distance = f;
                ssa = p;
            }
        }

        return ssa;
    }

    public Player FindPlayerByTNPlayerID(int id)
    {
        return Players.Find(p => p.NetworkID.id == id);
    }

    public Player FindPlayerByTNPlayer(TNet.TNPlayer player)
    {
        return Players.Find(p => p.NetworkID == player);
    }

    public void UpdatePlayerList(Transform transform)
    {
        // Rebuilt from scratch on each message; the Transform argument is not used.
        Players.Clear();
        GameObject[] PlayerGameObject = GameObject.FindGameObjectsWithTag("Player");
        foreach (GameObject player in PlayerGameObject)
        {
            Player p = player.GetComponent<Player>();
            Players.Add(p);
            p.city = this;
            // The player whose network object belongs to this peer becomes LocalPlayer.
            if (p.NetworkObject.isMine)
            {
                LocalPlayer = p;
            }
        }

        if (TNManager.isHosting)
        {
            // The host sends every lamp's state and id again each time the list is rebuilt, so
            // peers whose players were just created get the current lamp layout.
            foreach (LampPoint point in LampPoints)
            {
                point.GetComponent<TNObject>().Send((byte)GameCommand.GameSendLampPointStateToClients, TNet.Target.All, point.state);
                point.GetComponent<TNObject>().Send((byte)GameCommand.GameSendLampPointLampIDToClients, TNet.Target.All, point.LampID);
            }
        }
    }

    /// <summary>
    /// For each empty lamp point, finds the distance to the nearest lit point, then returns the
    /// empty point whose nearest distance is largest.
    /// </summary>
    public LampPoint GetNextLampPoint()
    {
        // The pair represents a distance and a reference to a lamp
        Tuple<LampPoint, float> CurrentMax = new Tuple<LampPoint, float>(null, 0.0f);

        List<LampPoint> SmallLampPoints = new List<LampPoint>();

        // Make a list of all available lamp points (state = 0)
        foreach (LampPoint point in LampPoints)
        {
            if (point.state == LampState.Empty)
            {
                SmallLampPoints.Add(point);
            }
        }

        // Compare the shortest distance towards each other node and choose the one with the furthest distance from any lamps
        foreach (LampPoint point in SmallLampPoints)
        {
            Tuple<LampPoint, float> pointTuple = new Tuple<LampPoint,float>(point, float.MaxValue);

            foreach (LampPoint otherPoint in LampPoints)
			{
				// Only lit points count as neighbours; example: with lamps lit at x=0 and x=10, an
				// empty point at x=4 scores 4 and one at x=7 scores 3, so x=4 wins.
				if (otherPoint.state == LampState.Empty)
					continue;

                float distance = Vector3.Distance(otherPoint.transform.position, point.transform.position);
                if (distance < pointTuple.Item2)
                {
                    pointTuple = new Tuple<LampPoint, float>(point, distance);
                }
            }

            // The strict comparison keeps the earlier point on ties; with no lamp lit every score
            // stays float.MaxValue, so the first empty point in the shuffled list wins.
            if (pointTuple.Item2 > CurrentMax.Item2)
            {
                CurrentMax = pointTuple;
            }
        }
        
        // Null when there is no empty point, since CurrentMax starts with no point.
        return CurrentMax.Item1;
    }
}
