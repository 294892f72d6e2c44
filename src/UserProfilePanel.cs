/*
 * Drives the hero selection screen: it shows one of three heroes, steps between them with the
 * arrow buttons, fills the stat pips and localized texts from the hero's definition, and offers
 * back, continue and reset. Start reads the selected hero, places the pictures and builds the stat
 * caches, then draws the profile. SetupUserProfile is the redraw path used by the arrows, the
 * reset dialog and other scripts. Button handlers are hooked through UIButtonEventDispatcher in
 * OnEnable and unhooked in OnDisable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Attached in CookieHouse3.
/// </summary>
public class UserProfilePanel : MonoBehaviour {
    [SerializeField]
    private GameObject backButton, continueButton;
    [SerializeField]
    private GameObject leftButton, rightButton;
    [SerializeField]
    private GameObject resetButton;
	[SerializeField]
	private tk2dSprite[] heroImages;
    [SerializeField]
    private UILabel heroDesc;
    [SerializeField]
    private UILabel heroInfo;
    [SerializeField]
    private UISprite heroNameSp;
    [SerializeField]
    private GameObject[] statusSpriteObject;
	/// <summary>
	/// Tweens and starting positions of the hero pictures, index-aligned with heroImages; the
	/// starting positions serve as the carousel slots.
	/// </summary>
	private List<TweenPosition> heroTweenPosition;
	private List<Vector3> heroPosition;
    private const string IMAGE_STATUS_ON = "cookie_small";
	private const string KEY_STATUS_HP = "hpStatus";
    private const string KEY_STATUS_ATTACK = "attackStatus";
    private const string KEY_STATUS_RANGE = "rangeStatus";
	private UserProfileManager userProfileMgr;
    /// <summary>
    /// For each hero key, the three stat values in the order HP, attack, range; each hero is added
    /// the first time it is shown.
    /// </summary>
    private Dictionary<string, List<int>> statusValue;
    /// <summary>
    /// For each stat row index, the child sprites used as pips.
    /// </summary>
    private Dictionary<int, List<UISprite>> statusSprites;
	/// <summary>
	/// Zero-based hero index, so 0 is Hero1.
	/// </summary>
	private int selectHeroIndex;
	
	// Use this for initialization
	public void Start () {
		this.userProfileMgr = Manager.UserProfileManager;
		// Removing the "Hero" prefix and subtracting 1 turns Hero3 into 2.
		this.selectHeroIndex = 
            int.Parse(userProfileMgr.GetSelectedHero().Substring(4)) - 1;
		
		if(heroImages != null){
			heroTweenPosition = new List<TweenPosition>();
			heroPosition = new List<Vector3>();
			for(int i = 0; i < heroImages.Length; i++){
				heroTweenPosition.Add(heroImages[i].GetComponent<TweenPosition>());
				heroTweenPosition[i].enabled = false;
				heroPosition.Add(heroImages[i].transform.localPosition);
			}
		}
		
		for(int i = 0; i < heroImages.Length; i++){
			// Rotates the slots so the selected hero lands in slot 0: with index 1 selected, image
			// 0 takes slot 2, image 1 takes slot 0 and image 2 takes slot 1. The modulo assumes
			// three heroes.
			int index = (i + 3 - selectHeroIndex) % 3;
			heroImages[i].transform.localPosition = heroPosition[index];
			
			// Only the selected hero is shown, at full size; the others are hidden at 0.8 scale.
			if(i == selectHeroIndex){
				heroImages[i].gameObject.SetActive(true);
				heroImages[i].transform.localScale = new Vector3(1f, 1f, 1f);
			}else{
				heroImages[i].gameObject.SetActive(false);
				heroImages[i].transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
			}
		}
		
        statusValue = new Dictionary<string, List<int>>();
        statusSprites = new Dictionary<int, List<UISprite>>();
        
        for(int i = 0; i < statusSpriteObject.Length; i++) {
            UISprite[] sprs = 
                statusSpriteObject[i].GetComponentsInChildren<UISprite>();
            // Rows are keyed by their position in statusSpriteObject, which matches the order of
            // the values in statusValue.
            statusSprites.Add(i, new List<UISprite>(sprs));
        }
        AddStatusValue(userProfileMgr.GetSelectedHero());
		SetupUserProfile(selectHeroIndex);       
        
	}
    
    private void Update() {
        // While no popup is showing, GetCookies is called on every frame in which GetCredits
        // returns false.
        if(!Manager.PopupManager.IsShowing) {
            if(Manager.M3Wrapper.GetCredits()==false){
                Manager.M3Wrapper.GetCookies();
            }
        }
        // Escape closes the top popup first and leaves the scene only when no popup is showing.
        if(Input.GetKeyDown(KeyCode.Escape)){
			PopupManager popupManager= Manager.PopupManager;
			if (popupManager.IsShowing){
				popupManager.HideLastPopup();
			} else {
            	Manager.SceneManager.OnClickBack();
			}
        }
    }
    
	/// <summary>
	/// Handlers are added every time the panel is enabled and removed again in OnDisable.
	/// </summary>
	public void OnEnable(){
		// Each subscription here has a matching removal in OnDisable, so re-enabling the panel
		// does not stack handlers.
		UIButtonEventDispatcher backButton = 
			this.backButton.GetComponent<UIButtonEventDispatcher>();
		if (backButton != null) {
			backButton.ClickHandler +=
                new UIButtonEventDispatcher.EventHandler(HandleBackButtonClick);
		}
		
		UIButtonEventDispatcher continueButton = 
			this.continueButton.GetComponent<UIButtonEventDispatcher>();
		if (continueButton != null) {
			continueButton.ClickHandler +=
				new UIButtonEventDispatcher.EventHandler(HandleContinueButtonClick);
		}
		
		UIButtonEventDispatcher leftButton = 
			this.leftButton.GetComponent<UIButtonEventDispatcher>();
		if (leftButton != null) {
			leftButton.ClickHandler +=
                new UIButtonEventDispatcher.EventHandler(OnClickArrowLeft);
		}
		
		UIButtonEventDispatcher rightButton = 
			this.rightButton.GetComponent<UIButtonEventDispatcher>();
		if (rightButton != null) {
			rightButton.ClickHandler +=
                new UIButtonEventDispatcher.EventHandler(OnClickArrowRight);
		}
		
		UIButtonEventDispatcher resetButton = 
			this.resetButton.GetComponent<UIButtonEventDispatcher>();
		if (resetButton != null) {
			resetButton.ClickHandler +=
                new UIButtonEventDispatcher.EventHandler(HandleResetButtonClick);
		}
	}

	public void OnDisable(){
		UIButtonEventDispatcher backButton = 
			this.backButton.GetComponent<UIButtonEventDispatcher>();
		if (backButton != null) {
			backButton.ClickHandler -= HandleBackButtonClick;
		}
		
		UIButtonEventDispatcher continueButton = 
			this.continueButton.GetComponent<UIButtonEventDispatcher>();
		if (continueButton != null) {
			continueButton.ClickHandler -= HandleContinueButtonClick;
		}
		
		UIButtonEventDispatcher leftButton = 
			this.leftButton.GetComponent<UIButtonEventDispatcher>();
		if (leftButton != null) {
			leftButton.ClickHandler -= OnClickArrowLeft;
		}
		
		UIButtonEventDispatcher rightButton = 
			this.rightButton.GetComponent<UIButtonEventDispatcher>();
		if (rightButton != null) {
			rightButton.ClickHandler -= OnClickArrowRight;
		}
		
		UIButtonEventDispatcher resetButton = 
			this.resetButton.GetComponent<UIButtonEventDispatcher>();
		if (resetButton != null) {
			resetButton.ClickHandler -= HandleResetButtonClick;
		}
	}
	
	public bool SetupUserProfile(int summonIndex){
        string key = ConvertIndexToHeroName(summonIndex);
        // The selection is stored first, and the profile below is read after it.
        userProfileMgr.SetSelectedHero(key);
        // A hero's own button selects it directly: its picture is shown and the arrows go on
        // from it.
        if(summonIndex != selectHeroIndex) {
            // The arrow handlers change selectHeroIndex before calling here, so this branch is
            // skipped for them and they animate on their own.
            selectHeroIndex = summonIndex;
            AnimateHeroSprite();
        }
        UserProfile profile = userProfileMgr.GetSelectedProfile();
        
        // Stat values are parsed from the definition once per hero and reused after that.
        if(!statusValue.ContainsKey(key)) {
            this.AddStatusValue(key);
        }

        List<int> values = this.statusValue[key];
        
        for (int i = 0; i < values.Count; i++)
        {
            for(int j = 0; j < 3; j++) {
                // Each stat has three pips, and the first values[i] of them are lit: a value of 2
                // lights pips 0 and 1.
                statusSprites[i][j].enabled = j < values[i] ? true : false;
            }
        }
		
		Definition heroDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(key);
        // The description key is the definition's Description attribute plus "_long"; the name
        // sprite's name itself comes from localization, and the sprite is then resized to its
        // pixel size.
        heroDesc.text = Localization.instance.Get(heroDef.GetAttributeValue("Description") + "_long");
        Debug.Log("Hero Name:" + "img_charName_" + key);
        heroNameSp.spriteName = Localization.instance.Get("img_charName_" + key);
        heroNameSp.MakePixelPerfect();
        heroInfo.text = Localization.instance.Get("txt_Level") + " " + profile.HeroLevel;
        
        return true;
	}
    
	public void OnLocalize(Localization loc) {
        Debug.Log("OnLocalize called");
    }
    
    private void AddStatusValue(string heroKey) {
        ArmyUnitConfiguration config = Manager.ArmyUnitConfig;
        Definition heroDef = config.GetDefinitionByInternalKey(heroKey);
        List<int> newList = new List<int>();
        // Each stat attribute must be a string holding an integer, or the cast and int.Parse
        // throw; adding the same hero twice also throws, which the ContainsKey check in
        // SetupUserProfile avoids.
        newList.Add(int.Parse((string)heroDef.AttributeMap[UserProfilePanel.KEY_STATUS_HP]));
        newList.Add(int.Parse((string)heroDef.AttributeMap[UserProfilePanel.KEY_STATUS_ATTACK]));
        newList.Add(int.Parse((string)heroDef.AttributeMap[UserProfilePanel.KEY_STATUS_RANGE]));
        
        this.statusValue.Add(heroKey, newList);
    }
    
	private string ConvertIndexToHeroName(int index){
		// Reverses the HeroN parsing, so index 0 gives Hero1.
		return "Hero" + (index + 1);
	}
	
	//---------------------------------------------
	private void AnimateHeroSprite(){
		for(int i = 0; i < heroImages.Length; i++){
			int index = (i + 3 - selectHeroIndex) % 3;
			// From and to are both the target slot, so each restarted tween places its picture in
			// the new slot; visibility and scale follow the same rule as in Start.
			heroTweenPosition[i].from = heroPosition[index];
			heroTweenPosition[i].to = heroPosition[index];
			heroTweenPosition[i].Reset();
			heroTweenPosition[i].enabled = true;
			if(i == selectHeroIndex){
				heroImages[i].gameObject.SetActive(true);
				heroImages[i].transform.localScale = new Vector3(1f, 1f, 1f);
			}else{
				heroImages[i].gameObject.SetActive(false);
				heroImages[i].transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
			}
		}
    }

	public void HandleContinueButtonClick(object sender) {
		// The hero is stored again before the scene manager moves on.
		Manager.UserProfileManager.SetSelectedHero(
			this.ConvertIndexToHeroName(selectHeroIndex));
		Manager.SceneManager.OnClickContinue();
	}
	
	public void HandleBackButtonClick(object sender) {
		Manager.SceneManager.OnClickBack();
	}
	
	public void HandleResetButtonClick(object sender) {
		Hashtable map = new Hashtable();
		// [FF0000] is an NGUI colour tag that makes the title red; unlike ResetButton's dialog,
		// this one hides the close button.
		map.Add("Title", "[FF0000]" + Localization.instance.Get("txt_Reset"));
        map.Add("Message", Localization.instance.Get("txt_RestoreProfileMsg"));
		map.Add("OKButtonLabel", Localization.instance.Get("txt_Reset"));
		map.Add("CancelButtonLabel", Localization.instance.Get("txt_Cancel"));
		map.Add("CloseButtonVisible", "False");
        map.Add("PopupIcon", "caution_title");
        Definition def = new Definition(((int)PopupType.Dialog).ToString());
        def.AttributeMap = map;
        Manager.PopupManager.ShowPopup(new PopupController.PopupHandler(PressResetMessage), def);   
	}
	
	public void PressResetMessage(PopupResponse response) {
        switch (response)
        {
            case PopupResponse.Confirm:
				// Resets the hero currently shown, reloads the profile and redraws the panel with
				// the default values.
				string heroKey = ConvertIndexToHeroName(selectHeroIndex);
				userProfileMgr.RestoreDefaultProfile(heroKey);
                userProfileMgr.GetSelectedProfile().ReloadUserProfile();
				this.SetupUserProfile(selectHeroIndex);
                break;
            case PopupResponse.Cancel:
                break;
            case PopupResponse.Close:
                break;
        }
    }
	
	public void OnClickArrowLeft(GameObject sender){
		selectHeroIndex--;
		// Wraps from 0 to 2.
		selectHeroIndex = selectHeroIndex < 0 ? 2 : selectHeroIndex;
		SetupUserProfile(selectHeroIndex);
		AnimateHeroSprite();
	}
	
	public void OnClickArrowRight(GameObject sender){
		selectHeroIndex++;
		// Wraps from 2 to 0; AnimateHeroSprite is called here because SetupUserProfile sees no
		// change of index.
		selectHeroIndex = selectHeroIndex > 2 ? 0 : selectHeroIndex;
		SetupUserProfile(selectHeroIndex);
		AnimateHeroSprite();
	}
}
