/*
 * Measures frame rate over intervals of about one second of real time and writes the frame time,
 * the current FPS and a running average of every interval into a GUIText.
 */
using System;

using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class ShowFps : MonoBehaviour
{

  float updateInterval = 1f;

  GUIText gui;

  double lastInterval;
  int frames = 0;
  int framesavtick = 0;
  float framesav = 0;
  
  public void Start()
  {
    gui = GetComponent<GUIText>();
    lastInterval = Time.realtimeSinceStartup;
    frames = 0;
    framesav = 0;
  }

  public void Update()
  {
    ++frames;

    float timeNow = Time.realtimeSinceStartup;
    if(timeNow > lastInterval + updateInterval)
    {
      // For example, 90 frames in 1.5 seconds gives 60 FPS and about 16.7 ms; the max guard keeps
      // the division finite.
      float fps = (float)(frames / (timeNow - lastInterval));
      float ms = 1000.0f / Mathf.Max(fps, 0.00001f);
      framesavtick += 1;
      framesav += fps;
      float framesavg = framesav / framesavtick;

      gui.text = ms.ToString("f1") + "ms " + fps.ToString("f2") + "FPS     AvgFPS : " + framesavg.ToString("f2");

      frames = 0;
      lastInterval = timeNow;
    }
  }
}
