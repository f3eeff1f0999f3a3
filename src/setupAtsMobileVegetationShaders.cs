/*
 * Feeds global vegetation shader values: fixed translucency and wave scale once at start, and an
 * oscillating grass wind every frame.
 */
using UnityEngine;

[System.Serializable]
public class setupAtsMobileVegetationShaders : MonoBehaviour {
    public Color vertexLitTranslucencyColor = new Color(0.73f, 0.85f, 0.40f, 1.0f);
    public float vertexLitWaveScale = 2.0f;
    public Vector4 wind = new Vector4(0.85f, 0.075f, 0.40f, 0.5f);
    public float grassWindFrequency = 1.5f;
    Color grassWindRGBA;

    void Start () {
        Shader.SetGlobalColor("_VertexLitTranslucencyColor", vertexLitTranslucencyColor);
        Shader.SetGlobalFloat("_VertexLitWaveScale", vertexLitWaveScale);
    } // Start
    
    void Update () {
	    // The wind's RGB is scaled by a sine of real time, so it swings between +wind and -wind.
	    // For example, at sine -1 it is (-0.85, -0.075, -0.40). Alpha is then reset to wind.w so
	    // it never oscillates.
	    grassWindRGBA = wind * Mathf.Sin(Time.realtimeSinceStartup * grassWindFrequency);
	    grassWindRGBA.a = wind.w;
        Shader.SetGlobalColor("_GrassWind", grassWindRGBA);
    } // Update
} // setupAtsMobileVegetationShaders class
