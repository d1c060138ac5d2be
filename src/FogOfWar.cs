/*
 * Each frame casts a ray from the main camera toward a point two units in front of the local
 * player, reveals every fog tile it crosses on the FogOfWar layer, and passes any other hit's
 * texture coordinate to this object's material as the player position.
 */
using UnityEngine;

public class FogOfWar : MonoBehaviour
{
    private Player player;
    private GameObject mainCamera;

    private int size;   
    public float FadeOutSeconds = 1.0f;

    void Start()
    {        
        mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
    }
	
	// Update is called once per frame
	void Update () 
    {
        if (player == null)
        {
            // LocalPlayer is looked up on first use because City sets it only after players are
            // created.
            player = GameObject.FindGameObjectWithTag("Game").GetComponent<City>().LocalPlayer;
        }        

        // The ray is only as long as the camera-to-player distance, so tiles beyond that range are
        // not hit.
        foreach (RaycastHit hit in Physics.RaycastAll(mainCamera.transform.position, (player.transform.position + player.transform.forward * 2) - mainCamera.transform.position, 
            Vector3.Distance(mainCamera.transform.position, player.transform.position), 1 << LayerMask.NameToLayer("FogOfWar")))
        {
            FOWTile tile = hit.collider.GetComponent<FOWTile>();
            if (tile != null)
            {
                tile.SetInvisible();
                continue;
            }
            // Unity gives a meaningful RaycastHit.textureCoord only for mesh colliders.
            renderer.material.SetFloat("_XPlayer", hit.textureCoord.x);
            renderer.material.SetFloat("_YPlayer", hit.textureCoord.y);         
        }
	}
}
