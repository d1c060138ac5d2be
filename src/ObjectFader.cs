/*
 * Fades an object out unless FadeIn runs every frame, for example on the "player is visible"
 * message. Each frame Update clears visible; if FadeIn has not set it again, the object switches
 * to the transparent shader, stops casting shadows and loses fadeOutAbount alpha per second.
 * FadeIn adds fadeInAmount alpha per second and switches back to the opaque shader once alpha
 * passes 1. Setting AlwaysVisible pins alpha at 1 with the opaque shader and stops Update from
 * fading.
 */
using UnityEngine;

public class ObjectFader : GPComponent 
{
    public float fadeInAmount = 1.0f;   
    public float fadeOutAbount = 1.0f;
    public bool visible;
    public float fadeValue;

    public bool alwaysVisible;
    public Shader Diffuse;
    public Shader TransparentDiffuse;

    public bool AlwaysVisible
    {
        get
        {
            return alwaysVisible;
        }
        set
        {
            alwaysVisible = value;
            if (alwaysVisible)
            {
                Color c = renderer.material.color;
                renderer.material.color = new Color(c.r, c.g, c.b, 1);
                renderer.material.shader = Diffuse;
            }
            else
            {
                Color c = renderer.material.color;
                renderer.material.color = new Color(c.r, c.g, c.b, fadeValue);
                renderer.material.shader = TransparentDiffuse;
            }
        }
    }
	
    void Awake()
    {
        Diffuse = Shader.Find("Diffuse");
        TransparentDiffuse = Shader.Find("Transparent/Diffuse");
    }

	void Start () 
    {
        Messenger.AddListener("player is visible", FadeIn);
	}

	void Update () 
    {
        if (AlwaysVisible)
        {
            return;
        }

        // visible lasts one frame, so FadeIn must run again before the next Update or the fade-out
        // resumes.
        if (visible)
        {            
            visible = false;
        }
        else // It is not visible
        {
            renderer.material.shader = TransparentDiffuse;
            renderer.castShadows = false;

            if (fadeValue < 0)
            {
                fadeValue = 0;
            }
            else
            {
                fadeValue -= fadeOutAbount * Time.deltaTime;
            } 
        }

        Color c = renderer.material.color;
        renderer.material.color = new Color(c.r, c.g, c.b, fadeValue);
	}

    public void FadeIn()
    {
        visible = true;
        renderer.castShadows = true;

        fadeValue += fadeInAmount * Time.deltaTime;

        if (fadeValue > 1.0f)
        {
            renderer.material.shader = Diffuse;
            fadeValue = 1;
        }
    }
}
