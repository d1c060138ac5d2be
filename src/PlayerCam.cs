using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class PlayerCam : MonoBehaviour
{
    #region Private fields
    /// <summary>
    /// This is set in Start. AddPing, AddFootstep and GetScreenPosition need a PlayerCam that has
    /// already started.
    /// </summary>
    private static PlayerCam cam;
    #endregion

    #region Public fields
    public static Transform LampButton;
    public static bool DisplayMap = false;
    #endregion

    #region Fields that should be explained to new people or coders
    public float FocusPointDistanceToPlayer = 5.0f;
    public float DistanceToMoveFaster = 2.0f;
    public float Speed = 3.0f;
    public float FastSpeed = 5.0f;
    public float Height = 12.0f;
    public float ZDistance = -9.0f;
    public float Rotation = 56.0f;
    public Transform Player;
    public float XDistance = 0;
    public int PingHeight = 50;
    public int PingWidth = 50;
    public LayerMask LayersDetected;
    public float FadeOutAmount = 2.0f;
    public float FadeInAmout = 4.0f;
    public float FadeOpacity = 0.2f;
    public Texture PingTexture;
    public List<KeyValuePair<GameObject, float>> Pings;
    #endregion

    #region map
    public Texture MapTexture;
    #endregion

    #region Postprocessing Effect Stuff
    public static float noiseAmount = 0.1f;
    public static bool noise = true;
    public static bool blur = true;
    public static bool bloom = false;
    public bool UsePostEffects = true;
    #endregion

    private List<GameObject> faded = new List<GameObject>();
    private List<GameObject> obstructingObjects = null;
    private GUIStyle textStyle = new GUIStyle();


    #region Unity Default Stuff
    private void Awake()
    {
        Messenger<Transform>.AddListener("Player created", PlayerCreated);

    }

    // Use this for initialization
    void Start()
    {
        if (UsePostEffects)
        {
            //Set postprocessing settings
            var depth = GetComponent<DepthOfFieldScatter>();
            if (depth != null)
                if (blur)
                    depth.enabled = true;
                else
                    depth.enabled = false;
            var noiseEffect = GetComponent<NoiseEffect>();
            if (noiseEffect != null)
                if (noise)
                {
                    noiseEffect.enabled = true;
                    noiseEffect.grainIntensityMin = noiseAmount;
                    noiseEffect.grainIntensityMax = noiseAmount + 0.01f;
                }
                else
                    noiseEffect.enabled = false;
        }
        Pings = new List<KeyValuePair<GameObject,float>>();
        cam = this;
        obstructingObjects = new List<GameObject>();

    }

    void OnGUI()
    {
        if(Player == null)
            return;
        
        // The button hint appears only for a human holding at least 3 items.
        if (LampButton && Player.GetComponent<Player>().IsHuman && Player.GetComponent<Player>().inventory.ItemCount >= 3)
        {
            Texture textureSpace = Resources.Load("ButtonKeys/Space") as Texture;

            Vector3 spos = Camera.main.WorldToScreenPoint(LampButton.position);
            GUI.DrawTexture(new Rect(spos.x + 25, Screen.height - spos.y + 25, textureSpace.width, textureSpace.height), textureSpace);
        }

        if (DisplayMap)
        {
            GUI.color = new Color(1, 1, 1, 1);
            DrawMap();
        }

        var stopping = new List<KeyValuePair<GameObject, float>>();
        var updated = new List<KeyValuePair<GameObject, float>>();
        foreach (KeyValuePair<GameObject, float> go in Pings)
        {
            GUI.color = new Color(1, 1, 1, go.Value);
            var rect = GetScreenPosition(go.Key.transform.position);
            // Value starts at 1 and is used both as alpha and to size the icon. Size scales by 1 -
            // value, so the icon grows while it fades.
            float half = 1 - go.Value;
            GUI.DrawTexture(new Rect(rect.x - ((rect.width / 2) * half), rect.y - ((rect.height / 2) * half), rect.width * half, rect.height * half), PingTexture);
            //Fading kind of broken (or too good, they expire too fast) because of multiple frames per second
            if (go.Value - Time.deltaTime > 0)
            {
                // Each ping loses deltaTime per GUI call and is dropped once it would reach 0. A
                // fresh ping at 1.0 therefore lasts about one second of OnGUI calls.
                updated.Add(new KeyValuePair<GameObject, float>(go.Key, go.Value - Time.deltaTime));
            }
            stopping.Add(go);
        }
        // Removal and re-adding happen after the loop because changing Pings inside the foreach
        // would throw.
        if (stopping.Count > 0)
        {
            foreach (KeyValuePair<GameObject, float> pair in stopping)
            {
                Pings.Remove(pair);
            }
        }
        if (stopping.Count > 0)
        {
            foreach (KeyValuePair<GameObject, float> pair in updated)
            {
                Pings.Add(pair);
            }
        }       
    }

    void DrawMap()
    {
        // The map fills the screen height and keeps its aspect ratio. For example, a
        // 1024-pixel-high map on a 768-pixel screen gives a scale of 0.75.
        float scale = (float)Screen.height/(float)MapTexture.height;
        GUI.DrawTexture(new Rect((Screen.width - MapTexture.width * scale) / 2, 0, MapTexture.width * scale, Screen.height), MapTexture);
        textStyle.fontSize = (int)(60 * scale);
        textStyle.normal.textColor = Color.black;
        GUI.TextArea(new Rect((Screen.width - (MapTexture.width * scale)) / 2 + (int)(160 * scale), (int)(30 * scale), 100, 50), ": " + Player.GetComponentInChildren<Inventory>().ItemCount, textStyle);
        textStyle.fontSize = (int)(60 * scale);
        textStyle.normal.textColor = Color.white;
        // The same text is drawn again in white, offset one pixel up and left over the black copy,
        // to outline it.
        GUI.TextArea(new Rect((Screen.width - (MapTexture.width * scale)) / 2 + (int)(160 * scale)-1, (int)(30 * scale)-1, 100, 50), ": " + Player.GetComponentInChildren<Inventory>().ItemCount, textStyle);
    }

    void FixedUpdate()
    {
        if (Player == null)
            return;

        // Set the position of the camera according to the player's position and the speed
        transform.eulerAngles = new Vector3(Rotation, 0, 0);
        // The camera aims ahead of the player along their facing, then applies the fixed offsets.
        Vector3 pointToFollow = Player.position + Player.forward * FocusPointDistanceToPlayer + new Vector3(XDistance, Height, ZDistance);
        float speed = Speed;
        if (Vector3.Distance(transform.position, pointToFollow) > DistanceToMoveFaster)
        {
            speed = FastSpeed;
        }
        // The camera closes a fraction of the gap each call. At Speed 3 and a 0.02 s step that is
        // 6%, or 10% at FastSpeed when farther than DistanceToMoveFaster.
        transform.position += (pointToFollow - transform.position) * Time.deltaTime * speed; 

    }
    #endregion

    void Update()
    {
        HideObstruction();
        DisplayHealth();
    }

    void DisplayHealth()
    {
        //Display blood indicator based on missing health
        if (Player != null && this.GetComponent<ScreenOverlay>() != null)
        {
            float health = Player.gameObject.GetComponent<Player>().Health.CurrentHealth;
            float maxhealth = Player.gameObject.GetComponent<Player>().Health.MaxHealth;
            // The overlay scales with missing health. For example, 60 of 100 gives 0.4 * 3 = 1.2.
            this.GetComponent<ScreenOverlay>().intensity = ((maxhealth - health) / maxhealth) * 3;
        }
    }

    void HideObstruction()
    {
        if (Player == null)
            return;

        // Creates a raycast between the player and the camera
        RaycastHit hit;
        Ray ray = new Ray(transform.position, Player.transform.position - transform.position);
        List<GameObject> newObstructingObjects = new List<GameObject>();
        Debug.DrawLine(transform.position, Player.transform.position);

        // Only the nearest hit counts as obstructing in any one frame.
        if (Physics.Raycast(ray, out hit, Vector3.Distance(Player.position, transform.position), LayersDetected))
        {
            // if the ray gets to an obstruction, add the detected gameobjects to a list
            newObstructingObjects.Add(hit.transform.gameObject);
            // if it was not in the list of obstructing objects before, then create a new entry in it
            if (!obstructingObjects.Contains(hit.transform.gameObject))
            {
                obstructingObjects.Add(hit.transform.gameObject);
            }
        }

        // go through the list of all the objects that have ever been obstructing the view of the player at some point
        // and fade out the ones that are still obstructing the camera-player view.
        // Also fade in the others
        foreach (GameObject go in obstructingObjects)
        {
            if (newObstructingObjects.Contains(go))
            {
                FadeOut(go);
            }
            else
            {
                FadeIn(go);
            }
        }
        // Objects are removed only after the loop, since changing obstructingObjects inside the
        // foreach would throw. An object stays tracked until it has fully faded back in.
        foreach (GameObject go in faded)
        {
            obstructingObjects.Remove(go);
        }
        faded = new List<GameObject>();
    }

    void FadeIn(GameObject go)
    {
        // fade in until the object returns to its original fading, then it doesn't require to be faded anymore
        foreach (Material material in go.renderer.materials)
        {
            Color color = material.color;
            material.color = new Color(color.r, color.g, color.b, color.a + Time.deltaTime * FadeInAmout);
        }
        // Completion is judged only by the alpha of renderer.material.
        if(go.renderer.material.color.a >= 1)
        {
            faded.Add(go);
        }
    }

    void FadeOut(GameObject go)
    {
        if (go.renderer.materials.Length > 1)
        {
            foreach (Material material in go.renderer.materials)
            {
                FadeOutMaterial(material);
            }
        }
        else
        {
            FadeOutMaterial(go.renderer.material);
        }
    }

    void FadeOutMaterial(Material mat)
    {
        Color color = mat.color;
        mat.color = new Color(color.r, color.g, color.b, color.a - Time.deltaTime * FadeOutAmount);

        if (mat.color.a < FadeOpacity)
        {
            // Alpha never drops below FadeOpacity. With the default, a blocking object stays 0.2
            // opaque.
            mat.color = new Color(color.r, color.g, color.b, FadeOpacity);
        }
    }

    void PlayerCreated(Transform newPlayer)
    {
        TNObject to = newPlayer.GetComponent<TNObject>();
        // The camera follows only the player this client owns.
        if (to != null && to.isMine)
        {
            this.Player = newPlayer;
        }
    }

    /// <summary>
    /// Aoubts to put a Gameobject on the "Ping" list which means that the GameObject will appear on the player's screen when he pings
    /// </summary>
    /// <param name="go">The Object that is being added to the list to display</param>
    public static void AddPing(GameObject go)
    {
        cam.Pings.Add(new KeyValuePair<GameObject, float>(go, 1.0f));
    }

    /// <summary>
    /// Alias for AddPing
    /// </summary>
    /// <param name="go">The Object that is being added to the list to display</param>
    public static void AddFootstep(GameObject go)
    {
        cam.Pings.Add(new KeyValuePair<GameObject, float>(go, 1.0f));
    }

    /// <summary>
    /// This function returns the rectangle displaying the object wherever it might be (outside the screen or not)
    /// </summary>
    /// <param name="worldPosition">The world position of the desired object</param>
    /// <returns>The rectangle to draw on screen representing the position`</returns>
    public static Rect GetScreenPosition(Vector3 worldPosition)
    {
        var p = Camera.main.WorldToScreenPoint(worldPosition);
        // A point behind the camera is shifted forward along the view so it projects onto the
        // screen, and then it is clamped to the screen edges.
        if (p.z < 0)
            p = Camera.main.WorldToScreenPoint(worldPosition + 5 * (cam.transform.forward * -p.z));
        if (p.y > Screen.height)
            p.y = Screen.height;
        if (p.x > Screen.width)
            p.x = Screen.width;
        if (p.y < 0)
            p.y = 0;
        if (p.x < 0)
            p.x = 0;
        // Screen y is flipped because GUI rectangles start at the top-left.
        return new Rect(p.x, Screen.height - p.y, cam.PingWidth, cam.PingHeight);
    }
}
