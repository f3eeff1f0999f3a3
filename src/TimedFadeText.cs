/*
 * Fade shows a message; after liveTime seconds the GUIText material's alpha eases from its
 * starting value to zero over fadeTime, and then the text is cleared and the alpha restored.
 */
using UnityEngine;

/**
 * Displays text and fades it away after liveTime seconds
 */

[System.Serializable]
[AddComponentMenu("Shooter Engine/GUI/Timed Fade Text")]
[RequireComponent(typeof(GUIText))]
public class TimedFadeText : MonoBehaviour
{
  // Start fade after this kind of time
  public float liveTime = 5.0f;
  // Time taken for fade
  public float fadeTime = 2.0f;

  private GUIText gui = null;
  private float time = 0;
  private float startAlpha = 1.0f;
  private bool isFading = false;
  private bool fade = false;

  public void Awake()
  {
    gui = GetComponent<GUIText>();
    // Alpha lives on the material, so without one the component turns itself off.
    if(!gui.material)
    {
      Debug.Log("TimedFadeText script requires a material assigned to GUIText component!");
      enabled = false;
      return;
    }
    startAlpha = gui.material.color.a;
  }

  public void Update()
  {
    // Time advances only after Fade has been called, and ResetText sets it back to zero.
    if(fade)
      time += Time.deltaTime;

    if(isFading)
    {
      if(time >= fadeTime)
        ResetText();

      float newAlpha = CalculateAlpha();
      var __0 = gui.material.color; __0.a = newAlpha; gui.material.color = __0;
    }
    else if(time >= liveTime)
    {
      // The timer restarts so that the same counter measures the fade phase.
      isFading = true; time = 0;
    }
  }

  public void Fade(string textToDisplay)
  {
    ResetText();
    gui.text = textToDisplay;
    fade = true;
  }

  public void ResetText()
  {
    gui.text = string.Empty;
    var __0 = gui.material.color; __0.a = startAlpha; gui.material.color = __0;
    fade = false;
    time = 0;
    isFading = false;
  }

  public float CalculateAlpha()
  {
    // With fadeTime 2 and time 0.5 the fraction is 0.75; SmoothStep then eases the alpha between 0
    // and startAlpha.
    float timeFraction = Mathf.Clamp01((fadeTime - time) / fadeTime);
    return Mathf.SmoothStep(0, startAlpha, timeFraction);
  }

}
