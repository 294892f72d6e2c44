/*
 * Sets up the stage for the current game mode: it picks the level, background parent and music,
 * instantiates the background prefab under that parent and starts the music. It then derives
 * horizontal map bounds from the parent's BoxCollider. The bounds are kept both per instance and
 * in static fields, so the static BoundVectorInMap works only after Start has run once; before
 * that its right edge is zero. The other helpers clamp or mirror x positions within those bounds.
 */
using System;
using UnityEngine;

//EnvManager used for managing entire level-based environment. E.g. Stage-Hazard, stage BG prefab.
public class EnvManager : MonoBehaviour {
    public const int STAGE_BOUNDARY_OFFSET = -1; // For avoiding animation out of stage when stage end
    public const float STAGE_BOUNDARY_RIGHT_OFFSET = 26.625f; // For avoiding animation out of stage when stage end    
    public const float FLOOR_HEIGHT = 0.11f;    
    
    private const string KEY_STAGE_BG = "stageBackground";
    private const string RESOURCE_STAGE_BG_DIR = "Prefabs/BG/";
    private const string KEY_STAGE_BGM = "stageBGM";
    private const string RESOURCE_STAGE_BGM_DIR = "Sound/BGM/battle/";
    private const string RESOURCE_PVP_STAGE_BGM = "GarfieldDefense2_gameplayPVP_v1";
    
    private GameObject bgParent;
    /// <summary>
    /// Suffixes appended to the background name; with one empty suffix, exactly one prefab is
    /// loaded.
    /// </summary>
    private string[] bgComponent = new string[] {string.Empty};
    private LevelConfiguration levelConfig;
    private int currentLevel;
    private string stageBGM;
    private bool isFinishLoad;
    private Rect bgBound;
    /// <summary>
    /// Static copies of the bound edges, written in Start for the static BoundVectorInMap.
    /// </summary>
    private static float bgBoundMin = 0;
    private static float bgBoundMax;
    
    public bool IsFinishLoad {
        get {
            return isFinishLoad;
        }
        set {
            isFinishLoad = value;
        }
    }
    
    public Rect BgBound {
        get {
            return bgBound;
        }
        set {
            bgBound = value;
        }
    }

    // Use this for initialization
    public void Start () {
        levelConfig = Manager.LevelConfig;
        switch (Manager.UserProfileManager.GetSelectedProfile().GameMode)
        {
        case GamePlayMode.PVE:
            currentLevel = LevelManager.CurrentLevel;
            Definition currentLevelSetting = levelConfig.GetLevelSetting(currentLevel);
            stageBGM = currentLevelSetting.GetAttributeValue(KEY_STAGE_BGM);
            bgParent = GameObject.Find("StageBG");
            break;
        case GamePlayMode.PVP:
        case GamePlayMode.FakePVP:
            // Both PVP modes use level 1's background setting and the fixed PVP track.
            currentLevel = 1;
            stageBGM = RESOURCE_PVP_STAGE_BGM;
            bgParent = GameObject.Find("StageBGPVP");
            break;    
        }
        LoadStageBG();
        LoadStageBGM();
        IsFinishLoad = true;
        // Width and height are set before center because the Rect center setter places x and y
        // from the current size, e.g. a collider 30 wide centred at x 14 gives x -1 and xMax 29.
        BoxCollider boxCollider = bgParent.GetComponent<BoxCollider>();
        bgBound.width = boxCollider.size.x;
        bgBound.height = boxCollider.size.y;
        bgBound.center = boxCollider.center;
        bgBoundMin = bgBound.x;
        bgBoundMax = bgBound.xMax;
        Debug.Log(bgBound.xMin + ":" + bgBound.xMax);
    }
    
    private void LoadStageBG()
    {
        Definition currentLevelSetting = levelConfig.GetLevelSetting(currentLevel);
        String filePath = null;
        string bgFile = currentLevelSetting.GetAttributeValue(KEY_STAGE_BG);
        // A failed load makes Instantiate throw ArgumentException, which is caught and logged with
        // the path, and the rest of the background setup is skipped.
        try {
            for (int i = 0; i < bgComponent.Length; i++) 
            {
                filePath = RESOURCE_STAGE_BG_DIR;
                filePath += (bgFile + bgComponent[i]);
                // Load BG prefab
                GameObject bg = (GameObject)Instantiate(Resources.Load(filePath, typeof(GameObject)));
                // Set prefab to specific parent and absolute position
                bg.transform.parent = bgParent.transform;
                Vector3 pos = bg.transform.localPosition;
                pos.z = 0;
                bg.transform.localPosition = pos;
            }

            // A PVP guest sees the stage mirrored: the background parent moves to a fixed x and
            // its x scale becomes -1.
            if (Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP && !Manager.PhotonNetworkManager.IsHost())
            {
                Vector3 pos = bgParent.transform.position;
                pos.x = 28.7f;
                bgParent.transform.position = pos;
                pos = bgParent.transform.localScale;
                pos.x = -1f;
                bgParent.transform.localScale = pos;
            }
        } catch (ArgumentException e) {
           Debug.LogWarning("** EXCEPTION " + e.Message + " " + filePath);
        }
    }

    public void BoundInMap(GameObject gameObject)
    {
        BoundInMap(gameObject, 0);
    }
    
    public void BoundInMap(GameObject gameObject, float xOffset)
    {
        BoundInMap(gameObject, xOffset, xOffset);                
    }
    
    /// <summary>
    /// Clamps only the x coordinate, e.g. bounds -1 to 29 with offsets 2 and 3 keep x between 1 and
    /// 26.
    /// </summary>
    public void BoundInMap(GameObject gameObject, float xLeftOffset, float xRightOffset)
    {
        Vector3 position = gameObject.transform.position;
        position.x = Mathf.Clamp(position.x, bgBound.x + xLeftOffset, bgBound.xMax - xRightOffset);
        gameObject.transform.position = position;        
    }
    
    public Vector3 BoundVectorInMap(Vector3 position, float xOffset)
    {
        Vector3 reValue = position;
        reValue.x = Mathf.Clamp(position.x, bgBound.x + xOffset, bgBound.xMax - xOffset);        
        return reValue;
    }
    
    /// <summary>
    /// Reads the edges saved in Start rather than the instance's bgBound, so later changes through
    /// BgBound do not reach it.
    /// </summary>
    public static Vector3 BoundVectorInMap(Vector3 position, float xLeftOffset, float xRightOffset)
    {
        Vector3 reValue = position;
        reValue.x = Mathf.Clamp(position.x, bgBoundMin + xLeftOffset, bgBoundMax - xRightOffset);        
        return reValue;
    }        
    
    /// <summary>
    /// Mirrors x between the two portals, e.g. a player unit 3 past HOME_PORTAL_X maps to 3 short
    /// of ENEMY_PORTAL_X, and the other branch maps it back.
    /// </summary>
    public Vector3 ConvertPositionToOtherSide(UnitOwner owner, Vector3 position)
    {
        Vector3 p = position;
        if (owner == UnitOwner.Player)
            p.x = UnitManager.ENEMY_PORTAL_X - (position.x - UnitManager.HOME_PORTAL_X);
        else
            p.x = UnitManager.HOME_PORTAL_X + (UnitManager.ENEMY_PORTAL_X - position.x);
        return p;
    }
    
    private void LoadStageBGM()
    {
        String filePath = null;
        try {
            // The path is the battle BGM folder plus the level's stageBGM name, or the fixed PVP
            // track.
            filePath = RESOURCE_STAGE_BGM_DIR + stageBGM;
            // Load BGM clip
            AudioClip background = (AudioClip)Resources.Load(filePath);
            Manager.Audio.PlayBackgroundMusic(background);
        } catch (Exception e) {
           Debug.LogError("** EXCEPTION " + e.Message);
           Debug.Log("Fail to play BGM, current level : " + currentLevel);
        }
    }

    /// <summary>
    /// Recomputes the instance bounds from the collider without updating the static edges; Unity
    /// does not call it under this name.
    /// </summary>
    public void OnGUI2()
    {
        BoxCollider boxCollider = bgParent.GetComponent<BoxCollider>();
        bgBound.width = boxCollider.size.x;
        bgBound.height = boxCollider.size.y;
        bgBound.center = boxCollider.center;
    }
}
