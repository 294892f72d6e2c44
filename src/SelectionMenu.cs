/*
 * Prepares a stage intro screen. On the bonus map it fills the description, the coin and gem
 * rewards, and the hero's health and attack. It then shows a hero model according to the stage's
 * hero preset. RandomSelect flashes random models during a 3-second tween until it completes or
 * next is pressed, then shows the profile's hero.
 */
using UnityEngine;

public class SelectionMenu : MonoBehaviour {

    [SerializeField]
    private UILabel stageIntro;

    [SerializeField]
    private UISprite gemsIcon;

    [SerializeField]
    private UISprite coinsIcon;

    [SerializeField]
    private UILabel gemsLabel;

    [SerializeField]
    private UILabel coinsLabel;

    [SerializeField]
    private Transform[] heroModel;

    [SerializeField]
    private UIButtonEventDispatcher nextButtonDispatcher;

    [SerializeField]
    private Transform heroInfo;

    [SerializeField]
    private UILabel attackLabel;

    [SerializeField]
    private UILabel healthLabel;

    private UserProfile currentProfile;
    private AudioSource playingVO = null;
    /// <summary>
    /// Length in seconds of the random-hero tween.
    /// </summary>
    private const float COUNT_DOWN_LIMIT = 3f;

    private float timeCounter;

    void Start() {
		currentProfile = Manager.UserProfileManager.GetSelectedProfile();
		LevelDefinition currentStageDef = Manager.LevelConfig.GetLevel(currentProfile.CurrentDungeon, currentProfile.CurrentStage);

		if (currentProfile.CurrentDungeon == DungeonConfiguration.BONUS_MAP) {
			if(stageIntro)
			stageIntro.text = Localization.instance.Get(currentStageDef.LevelSetting["desc"]);

			string coinsValue = null;
			if (currentStageDef.LevelSetting.TryGetValue("award", out coinsValue)) {
				// A nonzero coin reward is shown and the gem group moves to x 200 so both fit. A
				// zero or missing reward hides the coin icon and label.
				if (int.Parse(coinsValue) != 0) {
					coinsLabel.text = coinsValue;
					gemsIcon.transform.parent.localPosition = new Vector3(200f, 0, 0);
				} else {
					coinsIcon.enabled = false;
					coinsLabel.enabled = false;
				}
			} else {
				coinsIcon.enabled = false;
				coinsLabel.enabled = false;
			}

			string gemsValue = null;
			if (currentStageDef.LevelSetting.TryGetValue("awardGems", out gemsValue)) {
				if (int.Parse(gemsValue) != 0) {
					gemsLabel.text = gemsValue;
				} else {
					gemsIcon.enabled = false;
					gemsLabel.enabled = false;
				}
			} else {
				gemsIcon.enabled = false;
				gemsLabel.enabled = false;
			}

			// hero info
			heroInfo.gameObject.SetActive(false);
			int level = currentProfile.HeroLevel;
			Definition heroDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(currentProfile.IngameHeroKey);
			// A level of -1 takes stats from the base definition; any other level reads them from
			// that level's entry.
			if ( level != -1) {
                ObjectLevelDefinition specificLevelDef =  Manager.ArmyUnitConfig.GetSpecificLevel(currentProfile.IngameHeroKey, level);
				healthLabel.text = specificLevelDef.GetAttributeValue("maxLife");
				// "Hero2" and "B02" show melee attackDamage; every other hero shows
				// rangeAtkDamage.
				if (heroDef.Key == "Hero2" || heroDef.Key == "B02") {
					attackLabel.text = specificLevelDef.GetAttributeValue("attackDamage");
				} else {
					attackLabel.text = specificLevelDef.GetAttributeValue("rangeAtkDamage");
				}

			} else {
				healthLabel.text = heroDef.GetAttributeValue("maxLife");
				if (heroDef.Key == "Hero2" || heroDef.Key == "B02") {
					attackLabel.text = heroDef.GetAttributeValue("attackDamage");
				} else {
					attackLabel.text = heroDef.GetAttributeValue("rangeAtkDamage");
				}
			}
		}

		// handle hero preset
        Preset heroPreset;
        if (currentStageDef.PresetType.TryGetValue("hero", out heroPreset)) {
    		// None or Config show the profile's hero at once. If the stage has no hero preset, the
    		// models are left as they are.
    		if (heroPreset == Preset.None || heroPreset == Preset.Config) {
    			ShowHeroModel(currentProfile.IngameHeroKey);
    		} else if (heroPreset == Preset.RandomSelect) {
    			iTween.ValueTo(this.gameObject, iTween.Hash("from", COUNT_DOWN_LIMIT, "to", 0, "speed", 1, "time", COUNT_DOWN_LIMIT, "easetype"
    				, iTween.EaseType.linear, "onupdate", "UpdateCountDown", "oncomplete", "CompleteRandomCountDown"));
    			foreach (Transform hero in heroModel) {
    				hero.gameObject.SetActive(false);
    			}
    		}
    	}

		if (nextButtonDispatcher != null) {
    	    nextButtonDispatcher.ClickHandler += HandleNextButtonClick;
    	}
    }

    private void UpdateCountDown(float value) {
        timeCounter++;
        // Each tween update shows one random model; Random.Range with ints excludes the upper
        // bound.
        ShowHero(Random.Range(0, heroModel.Length));
        if (timeCounter % 3 == 0)
            timeCounter = 0;
    }

    private void CompleteRandomCountDown() {
        // Stops every iTween on this object, so pressing next also ends the countdown early.
        iTween.Stop(this.gameObject);
        heroInfo.gameObject.SetActive(true);
        ShowHeroModel(currentProfile.IngameHeroKey);
        if (playingVO != null) {
            Destroy(playingVO.gameObject);
        }
    }

    private void HandleNextButtonClick(GameObject sender) {
        CompleteRandomCountDown();
    }

    private void ShowHeroModel(string key) {

        // Uses the digits after the fourth character, minus one, as the model index; e.g. "Hero2"
        // gives "2" and index 1.
        int index = int.Parse(key.Substring(4)) - 1;
        ShowHero(index);
    }

    /// <summary>
    /// Activates only the model at index. An out-of-range index hides all of them.
    /// </summary>
    private void ShowHero(int index) {
        for (int i = 0; i < heroModel.Length; i++) {
            heroModel[i].gameObject.SetActive(i == index);
        }
    }
}
