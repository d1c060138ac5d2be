using UnityEngine;

/// <summary>
/// Holds the City found on the same GameObject.
/// </summary>
public class Game : MonoBehaviour
{
    public City city { get; private set; }
    
    /// <summary>
    /// city is assigned only here, so it stays null until Start has run.
    /// </summary>
    void Start()
    {
        city = GetComponent<City>();
    }

	// Update is called once per frame
   void Update()
   {  
	  
   }
}
