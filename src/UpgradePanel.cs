/*
 * Runs the screen around the upgrade tabs. Start fills the stage label and the energy cost for the
 * profile's current dungeon and stage. Update handles the Escape key, and the continue and back
 * handlers are attached only while the component is enabled. Continue moves on only when there is
 * enough energy for that stage.
 */
using UnityEngine;

public class UpgradePanel : MonoBehaviour
{
    [SerializeField] UIButtonEventDispatcher continueButton;
    [SerializeField] UIButtonEventDispatcher backButton;
    [SerializeField] UILabel stageLabel;

    void Start()
    {
        string strDungeonKey = Manager.DungeonConfig.getDungeonSetting(Manager.UserProfileManager.GetSelectedProfile().CurrentDungeon).GetAttributeValue("nameKey");
        int nDungeonNum = Manager.UserProfileManager.GetSelectedProfile().CurrentDungeon;
        int nStageCount = Manager.UserProfileManager.GetSelectedProfile().CurrentStage;
        // The shown stage number comes from the dungeon config for the dungeon and stage count,
        // not from CurrentStage directly.
        int nStageNum = Manager.DungeonConfig.GetStageLevel( nDungeonNum, nStageCount );

        if (Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVE)
        {
            stageLabel.text = Localization.instance.Get("txt_StageNum") + " " + 
                              nStageNum;
        }
        else
        {	//PVP
            // PVP has no stage number, so the label is hidden and the energy icon is not moved.
            stageLabel.enabled = false;
        }


        UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
        LevelDefinition level = Manager.LevelConfig.GetLevel(profile.CurrentDungeon, profile.CurrentStage);
        string epCostString;
        // Levels without a costEP setting hide both the energy icon and its label.
        if (level.LevelSetting.TryGetValue("costEP", out epCostString) == true)
        {
            // The energy icon and label are moved right by the printed width of the shown stage
            // text plus a 20-unit gap, so they follow the label.
            Vector3 moveAmount = !stageLabel.enabled ? Vector3.zero : new Vector3(stageLabel.font.CalculatePrintedSize(stageLabel.text, false, UIFont.SymbolStyle.None).x * stageLabel.transform.localScale.x + 20f, 0f, 0f);
            epIcon.transform.localPosition += moveAmount;
            epLabel.transform.localPosition += moveAmount;
            epIcon.enabled = true;
            epLabel.text = epCostString;
        }
        else
        {
            epIcon.enabled = false;
            epLabel.enabled = false;
        }
    }
    
    void Update()
    {
        // While no popup is showing and Manager.M3Wrapper.GetCredits() returns false, GetCookies
        // is called again on every frame.
        if(!Manager.PopupManager.IsShowing && !Manager.M3Wrapper.GetCredits())
        { 
            Manager.M3Wrapper.GetCookies();
        }
        // Escape, which Unity also reports for the Android back key, closes the top popup if one
        // is open, and only otherwise goes back a scene.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            PopupManager popupManager = Manager.PopupManager;
            if (popupManager.IsShowing)
            {
                popupManager.HideLastPopup();
            }
            else
            {
                Manager.SceneManager.OnClickBack();
            }
        }
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable stops the handlers from stacking across
    /// enable and disable cycles.
    /// </summary>
    void OnEnable()
    {
        continueButton.ReleaseHandler += this.OnClickContinue;
        backButton.ReleaseHandler += this.OnClickBack;
    }
    
    void OnDisable()
    {
        continueButton.ReleaseHandler -= this.OnClickContinue;
        backButton.ReleaseHandler -= this.OnClickBack;
    }

    public void OnClickContinue(GameObject sender)
    {
        UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
        // Without enough energy for the current stage, a warning is shown and the scene stays.
        if (Manager.EnergyControl.IsEnoughEP(profile.CurrentDungeon, profile.CurrentStage))
        {
            Manager.SceneManager.OnClickContinue();
        }
        else
        {
            Manager.EnergyControl.ShowEPWarning();
        }
    }

    public void OnClickBack(GameObject sender)
    {
        Manager.SceneManager.OnClickBack();
    }

    [SerializeField] UISprite epIcon;
    [SerializeField] UILabel epLabel;
}
