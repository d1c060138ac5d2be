using UnityEngine;


/// <summary>
/// RequireComponent makes Unity add a MeshFilter whenever this component is added.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
public class MeshMorpher : MonoBehaviour
{
	void Awake()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{

	}
}
