/*
 * Serializable intro configuration edited in the inspector, with NonSerialized fields below
 * holding runtime objects and a GUI multiplier that are not saved with the scene.
 */
using UnityEngine;


[System.Serializable]
public class Intro
{
	public IntroType introType = IntroType.NoIntro;	
	public bool introOnLevelStart = true;
	public bool isIntroLevel = false;
	public string introNextLevel = "StartMenu";
	public GUISkin introGuiSkin;
	public Color introGuiColor = Color.white;
	public Color introFadeColor = Color.black;
	public Texture2D introFadeTexture;
	public float introFadeTime = 1f;
	public Vector2 originalRes = new Vector2(1024, 600);
	public string loadingTextGuiStyle = "loadingText";
	public GameObject introProgressBarPrefab;
	public string iPhoneMoviePath = "Intro.mp4";
	public Transform introCamera;
	public float introTime;
	public bool hidePlayer;
	public string additionalLevel = "";
	
	/// <summary>
	/// Fields from here down are NonSerialized, so Unity neither shows nor stores them, and they
	/// start from their initializers, such as guiMult of 1.
	/// </summary>
	[System.NonSerialized]
	public Texture2D backdropTexture;
	[System.NonSerialized]
	public GameObject movieAudioObj;	
	[System.NonSerialized]
	public GameObject progressBar;
	[System.NonSerialized]
	public GUITexture progressBarGUI;
	[System.NonSerialized]
	public Rect originalPixelRect;
	[System.NonSerialized]
	public float guiMult = 1f;
}
