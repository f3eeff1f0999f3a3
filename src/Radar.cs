/*
 * Drives a minimap radar from an orthographic camera that follows the player and turns with the
 * player's view. Update repositions and zooms the camera, swaps map textures for caves, floors and
 * daylight, and redraws a route line to the target. Find runs on a timer and stores screen
 * positions of tagged friends and enemies, which OnGUI draws as blips along with the target
 * marker. LateUpdate turns and fades an arrow toward the target. Start must run before any of
 * these, since it caches the camera, base sizes and the arrow material they all use.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.AI;

[System.Serializable]
public class Floors
{
  /// <summary>
  /// Radar shows the texture of the highest entry whose height is below the player, so entries must
  /// be sorted by ascending floorHeight.
  /// </summary>
  public float floorHeight;
  public Texture floorTexture;
}

[System.Serializable]
[AddComponentMenu("Shooter Engine/GUI/Radar")]
public class Radar : MonoBehaviour
{
  /// <summary>
  /// Only Top changes the viewport's y position in ScaleRadar; any other value leaves the bottom
  /// edge where it is.
  /// </summary>
  public RadarSnap snap = RadarSnap.Top;

  /// <summary>
  /// With None, the line renderer and origin are never fetched and no route is drawn.
  /// </summary>
  public PathType routePathfinding = PathType.None;
  public float repathInterval = 1.0f;
  public float routeWidth = 4.0f;

  public Texture2D friendsTexture;
  public Texture2D enemiesTexture;

  public Transform target;
  public Texture2D targetTexture;
  /// <summary>
  /// Fraction of the camera's orthographic size used as the detection radius for blips, the marker
  /// and the arrow fade.
  /// </summary>
  public float effectiveArea = 0.75f;
  public float updateInterval = 0.5f;

  // Camera/Scale.
  public Transform radarCamera;
  [System.NonSerialized]
  public static float radarScale = 1;
  public Transform arrow;

  // Tint color to material.
  public Material mapMaterial;
  public Color middayTint = new Color(0.5f, 0.5f, 0.5f, 1);
  public Color midnightTint = new Color(0.235f, 0.235f, 0.235f, 1);
  public Texture mapTexture;
  public Texture cavesTexture;
  private Transform t;
  private Camera radarCam;
  private LineRenderer lr;
  private Transform origin;
  private List<Vector3> friendPositions = new List<Vector3>();
  private List<Vector3> enemyPositions = new List<Vector3>();
  private bool hideRadar;
  private float cameraSize;
  /// <summary>
  /// Base local scales of the radar camera's children, multiplied by radarScale each frame so icons
  /// grow with the zoom.
  /// </summary>
  private Vector3[] objectScales;

  private Color currColor;
  private bool caves;

  public void Awake()
  {
    // Registers this radar globally in Awake so other scripts can reach it before any Start runs.
    LevelStatus.radar = this;
  }

  public void Start()
  {
    t = transform;
    radarCam = radarCamera.GetComponent<Camera>();
    if(routePathfinding != PathType.None)
    {
      lr = gameObject.GetComponentInChildren<LineRenderer>();
      // The route line's own height is used as the flat height for every path corner.
      origin = lr.transform;
    }
    ScaleRadar();

    // Base size saved before any zoom so scaling always starts from the original value rather than
    // compounding.
    cameraSize = radarCam.orthographicSize;
    objectScales = new Vector3[radarCamera.childCount];
    for(int i=0; i < objectScales.Length; i++)
      objectScales[i] = radarCamera.GetChild(i).localScale;

    // Midday tint.
    mapMaterial.SetColor("_TintColor", middayTint);
    mapMaterial.mainTexture = mapTexture;

    // Arrow target.
    if(arrow != null)
    {
      mat = arrow.GetComponent<Renderer>().material;
      color = mat.GetColor("_TintColor");
    }

    // The agent stays off until Internal routing needs it in Update.
    LevelStatus.player.agent.enabled = false;

    // Find(), every X seconds.
    InvokeRepeating("Find", 1, updateInterval);

  }

  public Floors[] floors;
  private int currFloor;

  private float repathTimer = -1;
  public void Update()
  {
    // The radar hides while the GUI is hidden, during a fade, or when the active camera is not the
    // player's camera.
    hideRadar = (LevelStatus.pauseMenu.hideGUI || LevelStatus.currCamera != LevelStatus.player.camTransform || GameStatus.fade);

    if(!GameStatus.showRadar || GameStatus.headsetMode || hideRadar)
      radarCam.enabled = false;
    else
    {
      radarCam.enabled = true;

      // User touch radar.
      for(int i = 0; i < Input.touchCount; ++i)
      {
        Touch touch = Input.GetTouch(i);
        if(touch.phase == TouchPhase.Began && radarCam.pixelRect.Contains(touch.position))
        {
          // Each tap on the radar or press of the key doubles the zoom, cycling 1, 2, 4, then 8
          // wraps to 0.5, then back to 1.
          radarScale *= 2;
          if(radarScale > 4) radarScale = 0.5f;
        }
      }
      if(Input.GetKeyDown(";"))
      {
        radarScale *= 2;
        if(radarScale > 4) radarScale = 0.5f;
      }

      // Radar scale.
      radarCam.orthographicSize = cameraSize * radarScale;
      for(int i=0; i < objectScales.Length; i++)
        radarCamera.GetChild(i).localScale = objectScales[i] * radarScale;

      if(!LevelStatus.player.isDead)
      {
        // Only x and z follow the player, so the camera keeps its own height above the map.
        float x = LevelStatus.player.playerTransform.position.x;
        var __0 = t.position;
        __0.x = x;
        t.position = __0;
        float z = LevelStatus.player.playerTransform.position.z;
        var __1 = t.position;
        __1.z = z;
        t.position = __1;
      }
      // Looks straight down and turns with the player's view yaw, so the map rotates and forward
      // always points up.
      radarCamera.rotation = Quaternion.Euler(90, LevelStatus.player.camTransform.eulerAngles.y, 0);

      if(cavesTexture != null)
      {
        // Caves (interiors).
        if(!caves && LevelStatus.skySystem.caves)
        {
          // Cave maps always use the midday tint, since the day/night tint below runs only outside
          // caves.
          mapMaterial.SetColor("_TintColor", middayTint);
          mapMaterial.mainTexture = cavesTexture;
          caves = true;
        }
        else
        if(caves && !LevelStatus.skySystem.caves)
        {
          mapMaterial.mainTexture = mapTexture;
          caves = false;
        }
      }

      if(!caves)
      {
        // Floors (skyscrapers).
        if(floors.Length > 1)
        {
          for(int i=0; i < floors.Length; ++i)
          {
            // Without a break the last matching index wins; if the player is below every height,
            // the previous floor is kept, starting at 0.
            if(LevelStatus.player.playerTransform.position.y > floors[i].floorHeight)
              currFloor = i;
          }
          mapMaterial.mainTexture = floors[currFloor].floorTexture;
        }

        // Day/Night change.
        currColor = Color.Lerp(midnightTint, middayTint, LevelStatus.skySystem.currentAmbientLight.grayscale);
        mapMaterial.SetColor("_TintColor", currColor);
      }

      // Route pathfinding.
      if(routePathfinding != PathType.None)
        if(target != null && Time.time > repathTimer)
        {
          if(routePathfinding == PathType.Internal)
          {
            if(!LevelStatus.player.agent.enabled)
              LevelStatus.player.agent.enabled = true;
            // The line is drawn only once a path with at least two corners has finished computing.
            if(LevelStatus.player.agent.hasPath && !LevelStatus.player.agent.pathPending && LevelStatus.player.agent.path.corners.Length > 1)
            {
              lr.enabled = true;
              lr.SetWidth(routeWidth * radarScale, routeWidth * radarScale);
              lr.SetVertexCount(LevelStatus.player.agent.path.corners.Length);
              for(int i=0; i < LevelStatus.player.agent.path.corners.Length; i++)
              {
                Vector3 v = LevelStatus.player.agent.path.corners[i];
                v.y = origin.position.y;
                lr.SetPosition(i, v);
              }

              // If the next corner points more than 45 degrees away from the direction to the
              // target, the path is dropped so a new one is asked for below.
              if(Vector3.Angle(LevelStatus.player.agent.steeringTarget - LevelStatus.player.playerTransform.root.position, target.position - LevelStatus.player.agent.steeringTarget) > 45)
                LevelStatus.player.agent.ResetPath();
            }
            else
              lr.enabled = false;

            if(LevelStatus.player.agent.enabled)
              LevelStatus.player.agent.SetDestination(target.position);
          }
          else
          if(routePathfinding == PathType.AStar)
          {
            // The path array is read from the player; here the radar only sends the target
            // position and draws whatever path is already stored.
            if(LevelStatus.player.path != null && LevelStatus.player.path.Length > 1)
            {
              lr.enabled = true;
              lr.SetWidth(routeWidth * radarScale, routeWidth * radarScale);
              lr.SetVertexCount(LevelStatus.player.path.Length);
              for(int i=0; i < LevelStatus.player.path.Length; i++)
              {
                Vector3 v = LevelStatus.player.path[i];
                v.y = origin.position.y;
                lr.SetPosition(i, v);
              }
            }
            else
              lr.enabled = false;

            if(!LevelStatus.player.hidePlayer)
              LevelStatus.player.SendMessage("TargetPosition", target.position, SendMessageOptions.DontRequireReceiver);
          }

          // Routes refresh at most once per repathInterval seconds, not every frame.
          repathTimer = Time.time + repathInterval;
        }
        else
        if(target == null)
        {
          // With no target, the line is hidden and any agent path is cleared and the agent turned
          // off.
          lr.enabled = false;
          if(LevelStatus.player.agent.hasPath)
          {
            LevelStatus.player.agent.ResetPath();
            LevelStatus.player.agent.enabled = false;
          }
        }
    }
  }

  public void LateUpdate()
  {
    // The arrow is shown or hidden only while the radar is visible; when the radar is hidden it
    // keeps its last active state.
    if(radarCam.enabled && arrow != null)
      arrow.gameObject.SetActive(target != null);

    // Arrow.
    if(!radarCam.enabled || arrow == null || target == null) return;

    // Point to target position.
    arrow.rotation = Quaternion.FromToRotation(-Vector3.forward, (new Vector3(target.position.x, arrow.position.y, target.position.z) - arrow.position).normalized);

    // Fade arrow in/out.
    Vector3 targetPos = target.position;
    targetPos.y = LevelStatus.player.playerTransform.position.y;
    // Inside the detection radius the marker itself is drawn, so the arrow fades toward 0; outside
    // it fades toward 1 at a rate of 2 per second.
    if(Vector3.Distance(targetPos, LevelStatus.player.playerTransform.position) < radarCam.orthographicSize * effectiveArea)
      alpha = Mathf.Lerp(alpha, 0, Time.deltaTime * 2);
    else
      alpha = Mathf.Lerp(alpha, 1, Time.deltaTime * 2);
    color.a = Mathf.Clamp(alpha, 0, 1);
    mat.SetColor("_TintColor", color);
  }
  
  private float alpha = 1;

  private Material mat;
  private Color color;

  public void OnGUI()
  {
    // Player detection blip.
    int i = 0;
    // Blip positions come from the last Find call, so they can lag up to updateInterval behind the
    // real positions.
    if(radarCam.enabled)
    {
      for(i=0; i < friendPositions.Count; ++i)
        GUI.DrawTexture(new Rect(friendPositions[i].x - friendsTexture.width * 0.5f, Screen.height - friendPositions[i].y - friendsTexture.height * 0.5f, friendsTexture.width, friendsTexture.height), friendsTexture);
      for(i=0; i < enemyPositions.Count; ++i)
        GUI.DrawTexture(new Rect(enemyPositions[i].x - enemiesTexture.width * 0.5f, Screen.height - enemyPositions[i].y - enemiesTexture.height * 0.5f, enemiesTexture.width, enemiesTexture.height), enemiesTexture);
    }

    // Map target marker (user defined).
    if(targetTexture != null && target != null)
      if(radarCam.enabled ?
        Vector3.Distance(target.position, LevelStatus.player.playerTransform.position) < radarCam.orthographicSize * effectiveArea :
        target.position.y > radarCamera.position.y
      )
      {
        // GUI y runs downward, so y is flipped with Screen.height, and the marker is drawn with
        // its bottom edge at the target point.
        var pos = !radarCam.enabled ? Camera.main.WorldToScreenPoint(target.position) : radarCam.WorldToScreenPoint(target.position);
        Vector3 Relative = !(radarCam.enabled || hideRadar) ? Camera.main.transform.InverseTransformPoint(target.position) : Vector3.zero;
        // With the radar off, the marker shows only when the target is in front of the main
        // camera; if the GUI is also hidden, Relative is zero and nothing is drawn.
        if(radarCam.enabled || Relative.z > 0f)
          GUI.DrawTexture(new Rect(pos.x - targetTexture.width * 0.5f, Screen.height - pos.y - targetTexture.height, targetTexture.width, targetTexture.height), targetTexture);
      }
  }

  public void Find()
  {
    // Lists keep their previous contents while the radar is off.
    if(!radarCam.enabled) return;

    friendPositions = new List<Vector3>();
    GameObject[] objs = GameObject.FindGameObjectsWithTag("Friend");
    foreach(GameObject go in objs)
    {
      Transform t = go.transform;
      // Real mode needs line of sight through CanSeeTarget; otherwise any tagged object inside the
      // radius shows up.
      if(GameStatus.realMode ?
        LevelStatus.player.playerSpeech.CanSeeTarget(t, radarCam.orthographicSize * effectiveArea) :
        Vector3.Distance(t.position, LevelStatus.player.playerTransform.position) < radarCam.orthographicSize * effectiveArea
      )
      {
        var pos = radarCam.WorldToScreenPoint(t.position);
        friendPositions.Add(pos);
      }
    }

    enemyPositions = new List<Vector3>();
    GameObject[] objs2 = GameObject.FindGameObjectsWithTag("Enemy");
    foreach(GameObject go in objs2)
    {
      Transform t = go.transform;
      if(GameStatus.realMode ?
        LevelStatus.player.playerSpeech.CanSeeTarget(t, radarCam.orthographicSize * effectiveArea) :
        Vector3.Distance(t.position, LevelStatus.player.playerTransform.position) < radarCam.orthographicSize * effectiveArea
      )
      {
        var pos = radarCam.WorldToScreenPoint(t.position);
        enemyPositions.Add(pos);
      }
    }
  }

  // Force height to match width.
  public void ScaleRadar()
  {
    // The width in pixels divided by the screen height gives a viewport height with the same pixel
    // size; for example 0.25 of 1920 is 480, and 480 / 1080 gives a height of about 0.444.
    float ratio = radarCam.rect.width * Screen.width;
    ratio /= Screen.height;

    // yMax is read before the height changes, so the top edge stays fixed and the viewport grows
    // downward.
    if(snap == RadarSnap.Top) { var _ = radarCam.rect; _.y = radarCam.rect.yMax - ratio; radarCam.rect = _; }

    var __ = radarCam.rect; __.height = ratio; radarCam.rect = __;
  }

}
