/*
 * Once SetInvisible is called, this fog tile fades its material's _Alpha from 1 to 0 over
 * FadeOutSeconds and then destroys itself.
 */
using UnityEngine;

public class FOWTile : MonoBehaviour
{
    public bool Invisible { get; private set; }
    public float FadeOutSeconds;
    private float currentAlpha;
    private float fadeTime;

    private void Start()
    {
        Invisible = false;
        currentAlpha = 1.0f;
        fadeTime = 0.0f;
    }

    public void SetInvisible()
    {
        Invisible = true;
    }

    private void Update()
    {
        if (Invisible)
        {
            fadeTime += Time.deltaTime;
            currentAlpha = Mathf.Lerp(1.0f, 0.0f, fadeTime / FadeOutSeconds);
            renderer.material.SetFloat("_Alpha", currentAlpha);

            // Mathf.Lerp clamps its fraction at 1, so alpha becomes exactly 0 on the first frame
            // after fadeTime passes FadeOutSeconds.
            if (currentAlpha == 0.0f)
            {
                Destroy(gameObject);
            }
        }
    }
}
