/*
 * Fades a full-screen black overlay in or out by tweening the alpha of its renderer's material
 * with iTween. Start stores the instance and material in static fields, so the static fade calls
 * do nothing until Start has run. The renderer is switched on before fading to black and switched
 * off by fnDoneTween once a fade ends at zero alpha.
 */
using UnityEngine;

public class GuiBlackFade : MonoBehaviour
{
    public static GuiBlackFade instance;
    private static Material mat;
    void Start()
    {
        instance = this;
        mat = renderer.material;
    }
    
    //----------------------------------
    //	Static Methods
    //----------------------------------
    public static void fade(bool toBlack)
    {
        fade(toBlack, 0.75f);
    }

    public static void fade(bool toBlack, float time)
    {
        if (instance != null)
        {
            Color c = mat.color;
            if (toBlack)
            {
                // The start alpha is set before tweening, so a fade covers the full range even if
                // the previous one was cut short.
                c.a = 0;
                mat.color = c;

                setVisible(true);
                iTween.FadeTo(instance.gameObject, iTween.Hash("alpha", 1.0f, "time", time,
                    "oncompletetarget", instance.gameObject, "oncomplete", "fnDoneTween"));
            }
            else
            {
                c.a = 1;
                mat.color = c;
                iTween.FadeTo(instance.gameObject, iTween.Hash("alpha", 0.0f, "time", time,
                    "oncompletetarget", instance.gameObject, "oncomplete", "fnDoneTween"));
            }
        }
    }

    public void fnDoneTween()
    {
        float alpha = gameObject.renderer.material.color.a;
        // Only a finished fade-out ends at 0, so the overlay stays drawn after fading to black.
        if (alpha == 0.0f)
        {
            setVisible(false);
        }
    }

    public static void setVisible(bool visible)
    {
        instance.renderer.enabled = visible;
    }
}
