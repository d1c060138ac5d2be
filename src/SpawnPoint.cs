/*
 * Keeps a static registry of spawn point objects, added in Awake and removed in OnDestroy, and
 * hands out a shuffled copy of it.
 */
using System.Collections.Generic;

using UnityEngine;

using Random = UnityEngine.Random;


public class SpawnPoint : MonoBehaviour
{
	[HideInInspector]
    public static List<GameObject> SpawnPoints = new List<GameObject>();

    void Awake()
    {
        SpawnPoints.Add(gameObject);
    }

    void OnDestroy()
    {
        SpawnPoints.Remove(gameObject);
    }

	// Use this for initialization
	void Start ()
	{
	
	}

	/// <summary>
	/// Rejection sampling over unused indices: the result holds every registered point once, in
	/// random order, and is empty when none are registered.
	/// </summary>
	public static List<GameObject> AssignSpawnPoints()
	{
		int spawnCount = SpawnPoints.Count;
		bool[] hasBeenUsed = new bool[spawnCount];
		List<GameObject> result = new List<GameObject>();
		
		foreach (GameObject go in SpawnPoints)
		{
			bool done = false;
			
			while (!done)
			{
				int i = Random.Range(0, spawnCount);
				
				if (!hasBeenUsed [i] || IsAllFalse (hasBeenUsed))
				{
					done = true;
					result.Add(SpawnPoints[i]);
					hasBeenUsed[i] = true;
				}
			}
		}
		
		return result;
	}

	/// <summary>
	/// True only when every entry is true, including for an empty array.
	/// </summary>
	static bool IsAllFalse(bool[] array)
	{
		foreach (bool b in array)
			if (!b) return false;
		
		return true;
	}
}
