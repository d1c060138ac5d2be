/*
 * Footprint marker that grows in x and z by growAmount per second while its alpha falls in a
 * straight line from 1 to 0 over lifetime seconds, then destroys itself; with both values at 1 it
 * is half transparent at 0.5 seconds.
 */
using UnityEngine;

public class Footstep : MonoBehaviour 
{
    public float growAmount = 1.0f;
    public float lifetime = 1.0f;
    private float counter = 0.0f;

    void Update()
    {
        transform.localScale += new Vector3(Time.deltaTime * growAmount, 0, Time.deltaTime * growAmount);
        counter += Time.deltaTime;

        renderer.material.color = new Color(renderer.material.color.r, renderer.material.color.g, renderer.material.color.b, 1.0f - (counter / lifetime));
        if (counter >= lifetime)
        {
            Destroy(gameObject);
        }
    }

}
