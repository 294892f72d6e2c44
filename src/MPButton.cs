/*
 * Runs the MP (popcorn) meter and its upgrade button. Update mirrors the static PlayerMP into the
 * bar and label, and starts or stops the ready animation when MP crosses RequireMP. A release
 * upgrades the generator directly in PVE and FakePVP. In PVP the host upgrades and sends a
 * request, and a client only sends one. HandleResponseUpgradeMP, subscribed in Start, applies
 * upgrades that the host reports over the network. isEnoughToUpgrade records which animation state
 * is showing.
 */
using UnityEngine;
using System.Collections;
using ExitGames.Client.Photon.LoadBalancing;

public class MPButton : MonoBehaviour {

    [SerializeField]
    private UIFilledSprite mpBar;
    [SerializeField]
    private UISprite[] blueBar;
    [SerializeField]
    private UISprite[] popcornImage;
    [SerializeField]
    private UISprite readyImage;
    [SerializeField]
    private UISprite readyGlow;
    private TweenScale readyGlowTweenScale;
    private TweenScaleWithBounce readyTweenScale;
    private TweenRotation readyGlowTweenRotate;
    private bool isEnoughToUpgrade = false;
    [SerializeField]
    private UILabel popcornText;
    [SerializeField]
    private UILabel popcornLvText;
    private MPGenerator mpGenerator;
    private UISlicedSprite background;
    private bool allowPass;

    /// <summary>
    /// One color per MP level, indexed from 0, so UpdateMPColor accepts levels 0 to 3 only.
    /// </summary>
    public Color[] POPCORN_COLOR = { 
                                                new Color(0.9607843f,0.1254902f,0.15294118f),
                                                new Color(0.53333336f,0.21568628f,0.89411765f),
                                                new Color(0f,0.65882355f,1),
                                                new Color(209/255f,193/255f,84/255f),
                                            };

    public bool AllowPass
    {
        get { return allowPass; }
        set { this.allowPass = value; }
    }

	// Use this for initialization
	public void Start () {
        Debug.Log("Mp Button - Start");
        mpGenerator = GameObject.Find("GameCore").GetComponent<MPGenerator>();

        if (Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVE)
        {
            // The profile's MPLevel starts at 1, hence the -1. The label is then overwritten with
            // the generator's level plus 1.
            this.UpdateMPColor(Manager.UserProfileManager.GetSelectedProfile().MPLevel-1);
            this.popcornLvText.text = (mpGenerator.CurrentMPLevel + 1).ToString();
        }
        else
        {
            this.UpdateMPColor(0);
            this.popcornLvText.text = "1";
        }
        this.readyTweenScale = this.GetComponent<TweenScaleWithBounce>();
        this.readyGlowTweenScale = readyGlow.GetComponent<TweenScale>();
        this.readyGlowTweenRotate = readyGlow.GetComponent<TweenRotation>();

        this.readyGlow.enabled = false;
        this.readyImage.enabled = false;

        Manager.PhotonNetworkManager.CustomEventHandler += this.HandleResponseUpgradeMP;
	}

    public void Update()
    {
        // The bar shows PlayerMP over Capacity, so 45 of 90 fills half. The "0." format rounds to
        // a whole number with no decimal point, turning 45.6 into "46".
        this.mpBar.fillAmount = (float)(MPGenerator.PlayerMP / this.mpGenerator.Capacity);
        this.popcornText.text = MPGenerator.PlayerMP.ToString("0.");

        // isEnoughToUpgrade makes this fire once per crossing rather than every frame; nothing
        // starts once the generator reports its top level.
        if (MPGenerator.PlayerMP >= this.mpGenerator.RequireMP && !this.mpGenerator.IsMaxMPLevel() && !this.isEnoughToUpgrade)
        {
            this.StartLevelUpAnimation(true);
            iTween.ValueTo(this.gameObject, iTween.Hash
                ("from", 0.3, 
                "to", 1, 
                "time", 0.5, 
                "LoopType", iTween.LoopType.pingPong, 
                "easetype", iTween.EaseType.linear, 
                "onupdate", "UpdateSpriteAlpha"));
        }
        else if (MPGenerator.PlayerMP < this.mpGenerator.RequireMP && this.isEnoughToUpgrade)
        {
            this.StartLevelUpAnimation(false);
        }


    }

    /// <summary>
    /// With true, it shows the ready image, restarts the bounce and rotation, and grows the glow
    /// once to 120, then hands off to LoopLevelUpGlowEffect. With false, it shrinks the glow from
    /// 120 to 0 without a callback. The glow sprite stays enabled in both cases.
    /// </summary>
    private void StartLevelUpAnimation(bool trigger)
    {
        this.isEnoughToUpgrade = trigger;

        this.readyImage.enabled = trigger;
        this.readyGlow.enabled = true;
        this.readyTweenScale.Reset();
        this.readyTweenScale.enabled = trigger;

        if (trigger)
        {
            this.readyGlowTweenScale.from = this.readyGlow.transform.localScale;
            this.readyGlowTweenScale.to = new Vector3(120f, 120f, 0);
            this.readyGlowTweenScale.style = UITweener.Style.Once;
            this.readyGlowTweenScale.duration = .5f;
            this.readyGlowTweenScale.eventReceiver = this.gameObject;
            this.readyGlowTweenScale.callWhenFinished = "LoopLevelUpGlowEffect";
        }
        else
        {
            this.readyGlowTweenScale.from = new Vector3(120f, 120f, 0);
            this.readyGlowTweenScale.to = new Vector3(0f, 0f, 1);
            this.readyGlowTweenScale.style = UITweener.Style.Once;
            this.readyGlowTweenScale.duration = .5f;
            this.readyGlowTweenScale.callWhenFinished = string.Empty;

            // Puts the button back to unit scale after the bounce tween is switched off.
            this.gameObject.transform.localScale = Vector3.one;

        }

        this.readyGlowTweenRotate.Reset();
        this.readyGlowTweenRotate.enabled = trigger;

        this.readyGlowTweenScale.Reset();
        this.readyGlowTweenScale.enabled = true;
    }

    /// <summary>
    /// Called when the grow tween ends, it makes the glow ping-pong between 120 and 200 every
    /// second.
    /// </summary>
    public void LoopLevelUpGlowEffect()
    {
        this.readyGlowTweenScale.from = new Vector3(120, 120, 0);
        this.readyGlowTweenScale.to = new Vector3(200, 200, 0);
        this.readyGlowTweenScale.style = UITweener.Style.PingPong;
        this.readyGlowTweenScale.duration = 1f;
        this.readyGlowTweenScale.Reset();
        this.readyGlowTweenScale.enabled = true;
    }

    /// <summary>
    /// iTween calls this by name with values from 0.3 to 1 to pulse the ready image and glow.
    /// </summary>
    void UpdateSpriteAlpha(float value)
    {
        this.readyImage.color = new Color(1,1,1, value);
        this.readyGlow.color = new Color(1,1,1, value);
    }

    /// <summary>
    /// The label is written inside the loop, so it changes only when there are popcorn images.
    /// </summary>
    public void UpdateMPColor(int level)
    {
        for (int i = 0; i < popcornImage.Length; i++)
        {
            popcornImage[i].color = new Color(
                POPCORN_COLOR[level].r,
                POPCORN_COLOR[level].g,
                POPCORN_COLOR[level].b);
            popcornLvText.text = (level + 1).ToString();
        }

    }

    public void OnReleaseMPButton()
    {
        // Releases do nothing until AllowPass is set.
        if (!this.AllowPass) return;

        Debug.Log("OnClick mpBar");
        if (MPGenerator.PlayerMP >= this.mpGenerator.RequireMP)
        {
            switch (Manager.UserProfileManager.GetSelectedProfile().GameMode)
            {
                case GamePlayMode.PVE:
                case GamePlayMode.FakePVP:
                    // Only a successful upgrade plays the sound, clears the ready state, recolors
                    // and calls mpLevelUpHandler.
                    if (this.mpGenerator.UpgradeMPGenerator())
                    {
                        Manager.Audio.SoundControl.PlaySFX(SFXKey.LevelUp);
                        this.StartLevelUpAnimation(false);
                        this.UpdateMPColor(mpGenerator.CurrentMPLevel);
                        
                        if (mpLevelUpHandler!=null)
                        {
                            mpLevelUpHandler();
                        }
                    }
                    break;
                case GamePlayMode.PVP:

                    // The host upgrades locally and flags IsHostUpgrade true, and if its upgrade
                    // fails the table is sent without the flag. A client sends false and changes
                    // nothing locally.
                    Hashtable CustomObj = new Hashtable();
                    if (Manager.PhotonNetworkManager.IsHost())
                    {
                        if (this.mpGenerator.UpgradeMPGenerator())
                        {
                            Manager.Audio.SoundControl.PlaySFX(SFXKey.LevelUp);
                            this.StartLevelUpAnimation(false);
                            this.UpdateMPColor(mpGenerator.CurrentMPLevel); ;
                            CustomObj.Add(ParamKeyUpgradeMP.IsHostUpgrade, true);
                        }
                    }
                    else
                    {
                        CustomObj.Add(ParamKeyUpgradeMP.IsHostUpgrade, false);
                    }
                    Manager.RequestManager.SendRequestUpgradeMP(CustomObj);
                    break;
            }
        }
    }

    public void HandleResponseUpgradeMP(byte eventCode, Hashtable evData)
    {
        // The event is ignored unless it is an UpgradeMP response carrying both the flag and the
        // sync data.
        if (!Manager.ResponseManager.CheckCustomResponseCode(CustomResponse.UpgradeMP, evData)) return;

        if (!evData.Contains(ParamKeyUpgradeMP.IsHostUpgrade)
            || !evData.Contains(ParamKeyUpgradeMP.MPDataSyncData))
        {
            Debug.Log("Require ParamKeyDataSync not found");
            return;
        }

        bool isHostUpgrade = (bool)evData[ParamKeyUpgradeMP.IsHostUpgrade];

        // Only host upgrades are applied: the sent MPData is copied into the generator and the
        // level-up effect plays for UnitOwner.Player.
        if (isHostUpgrade)
        {
            MPData data = (MPData)evData[ParamKeyUpgradeMP.MPDataSyncData];
            this.mpGenerator.SyncMPInfo(data);
            this.mpGenerator.PlayUpLevelEffect(UnitOwner.Player);

            Manager.Audio.SoundControl.PlaySFX(SFXKey.LevelUp);
            this.StartLevelUpAnimation(false);
            this.UpdateMPColor(mpGenerator.CurrentMPLevel);
        }
    }

    /// <summary>
    /// Optional callback, invoked only after a successful upgrade in PVE or FakePVP.
    /// </summary>
    public MpLevelUpHandler mpLevelUpHandler;

    public delegate void MpLevelUpHandler();

}
