/*
 * Queues one-time hints and shows them one after another at the top centre of the screen. ShowHint
 * appends a text with a countdown of messageTime unless that text was queued before. Update waits
 * out firstMessageDelay, then plays the hint sound on the first frame of the head message and
 * counts it down. OnGUI slides that message in and removes it once its time runs out, and Tips
 * exposes the instance so other code can call ShowHint.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerTips : MonoBehaviour {
	public static PlayerTips Tips;

	public Font font;

	public float messageTime = 5.0f;
	public float firstMessageDelay = 8.0f;

	public int hintWidth = 250;
	public int hintHeight = 80;

	public Texture2D hintTexture;

	public AudioClip hintSound;

	AudioSource source;

	GUIStyle style;

    /// <summary>
    /// Every text ever queued; the list is never cleared, so each hint appears at most once in this
    /// component's lifetime.
    /// </summary>
    List<string> displayedMessages;
	/// <summary>
	/// First-in, first-out queue of text and remaining seconds; only index 0 counts down or is
	/// drawn.
	/// </summary>
	List<KeyValuePair<string,float>> messages;
	void Awake () 
    {
        if (!GetComponent<AudioSource>())
        {
            gameObject.AddComponent(typeof(AudioSource));
        }
		style = new GUIStyle();
		style.font = font;
		style.wordWrap = true;
		style.alignment = TextAnchor.MiddleLeft;
		style.active.background = hintTexture;
		style.hover.background = hintTexture;
		style.normal.background = hintTexture;
		style.padding.left = 8;
		style.padding.right = 3;

		source = GetComponent<AudioSource>();

		// Whichever PlayerTips wakes last becomes Tips.
		Tips = this;

		messages = new List<KeyValuePair<string, float>>();
        displayedMessages = new List<string>();
	}
	
	// Update is called once per frame
	void Update () 
    {
		if(firstMessageDelay <= 0)
		{
			if(messages.Count > 0)
			{
				// Value equals messageTime only before the first decrement, so the sound plays
				// once per message.
				if(messages[0].Value == messageTime)
				{
					source.PlayOneShot(hintSound);
				}
				messages[0] = new KeyValuePair<string, float>(messages[0].Key,messages[0].Value-Time.deltaTime);
			}
		}
		else
		{
			firstMessageDelay -= Time.deltaTime;
		}
	}

	void OnGUI()
	{
		if(messages.Count > 0)
		{
			// Mathf.Lerp clamps its factor to 0..1, so the hint slides from -hintHeight to 10 px
			// over its first second, then stays there; for example, after 0.5 s with height 80 it
			// sits at -35. Before firstMessageDelay ends, it is drawn at -hintHeight, just above
			// the screen.
			float t = Mathf.Lerp(-hintHeight,10,(messageTime-messages[0].Value));


			// Integer division centres the hint horizontally: a screen width of 1920 with
			// hintWidth 250 gives x = 835.
			Rect position = new Rect(Screen.width/2-hintWidth/2,t,hintWidth,hintHeight);

			// The button only draws the styled box; its click result is ignored.
			GUI.Button(position,new GUIContent(messages[0].Key),style);
			if(messages[0].Value <= 0)
			{
				messages.RemoveAt(0);

			}
		}
	}

	public void ShowHint(string s)
	{
		if(!displayedMessages.Contains(s))
        {
            messages.Add(new KeyValuePair<string, float>(s, messageTime));
            displayedMessages.Add(s);
        }
	}

	/// <summary>
	/// Hint texts for ShowHint; repeats are matched by string value, so each text shows once.
	/// </summary>
	public class Messages
	{
		public static string StartGame = "A heinous shade has come to London seeking to infest the city with its vile shadows until it has converted all the inhabitants into shades. You and your fellow citizens of London most find all shade's nests and destroy them all to banish it and save yourselves.";
		public static string ShadeStart = "You are a Shade who have come to the city of London to spread your darkness by converting the citizens into your kind. Sneak up behind and grab them in order to convert them: [Space]";
		public static string ShadeGrab = "YOU GOT HIM! Now hold on until he transforms!";
		public static string VillagerGrabbed = "The shade caught you! Call to the other Citizens for help! [Left Mouse Button]";
		public static string PingMessage = "Call to the other Citizen to let them know where you are [Left Mouse Button]";
		public static string Materials = "Marvelous! If you find two more you can build a lamp to make the city safer";
		public static string Map = "You can see if you have enough materials to build a lamp by looking at your map [Right Mouse Button]";
		public static string LampArea = "This is a lamp post if you have enough materials you can build a lamp [Space]";
		public static string Lamps = "Fantastic! This lamp will hurt the shades and prevent them from nesting if they come too near.";
		public static string Damage =  "That damned light, It burns!";
		public static string Movement = "Quickly start moving! [W, A, S, D,]";
		public static string Look = "Move your Lantern to see the shade! [Mouse]";
		public static string AttackLamps = "Attack the lamp to destroy it! [SPACE]";
		public static string Dead = "The light has surpressed you, however soon your shadows will grow long again... ";
		public static string HumanVictory = "You have destroyed all the nests and thus banished the shade from the city of London!";
		public static string ShadeVictory = "All the Citizens have been converted into shades and the shadows reign the city of London!";
		
	}
}
