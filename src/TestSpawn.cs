using UnityEngine;
using System.Collections.Generic;

public class TestSpawn : MonoBehaviour {
	public int playerSpawns = 4;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		List<GameObject> allBoxes = new List<GameObject>();
		// Test helper: P spawns playerSpawns PickUpBox copies from Resources.
		if(Input.GetKeyDown(KeyCode.P))
		{
			for (int i = 0; i < playerSpawns; i++)
			{
				GameObject go = (GameObject)Instantiate(Resources.Load("PickUpBox"));
				// Each box removes itself after 2 seconds.
				Destroy(go,2f);
				allBoxes.Add(go);
			}
		}
	}
}
