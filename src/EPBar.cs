/*
 * Redraws the selected hero's energy every frame: the current and maximum values, a fill bar, and
 * a countdown to the next point while below capacity. It turns red with a warning icon when the
 * current stage's energy cost can't be met.
 */
using UnityEngine;


public class EPBar : MonoBehaviour {

    [SerializeField] private UILabel currentEnergy;
    [SerializeField] private UILabel maxEnergy;
	[SerializeField] private UISprite warningIcon;
	[SerializeField] private UIFilledSprite energyBar;

    [SerializeField] private UILabel nextEPTime;

    private UserProfile userProfile;
	[SerializeField] private bool enableEPCheck = true;


	public void Start () {
        // The profile is cached once for its current dungeon and stage, while the energy profile
        // is looked up again every frame.
        userProfile = Manager.UserProfileManager.GetSelectedProfile();
	}

    public void Update()
    {
		EPProfile profile = Manager.EnergyControl.GetEPProfile(Manager.UserProfileManager.GetSelectedHero());

		float curPoint = profile.Energy;
		int capX = profile.EnergyCapacity;

        currentEnergy.text = curPoint.ToString();
        maxEnergy.text = capX.ToString();

        energyBar.fillAmount = profile.Energy / profile.EnergyCapacity;

		if (curPoint < capX)
		{
            // The countdown is the quotient and remainder of NextEPPointTime by 60, with the
            // remainder padded to two digits.
            nextEPTime.text = (profile.NextEPPointTime / 60) + " : " + (profile.NextEPPointTime % 60).ToString("00");
		}
		else
		{
			nextEPTime.text = string.Empty;
		}

		// With enableEPCheck off, the normal colours stay however much energy is left.
		if (!enableEPCheck || 
            Manager.EnergyControl.IsEnoughEP(userProfile.CurrentDungeon, userProfile.CurrentStage))
		{
			currentEnergy.color = Color.white;
            energyBar.color = Color.green;

            warningIcon.enabled = false;
		}
		else
		{
			currentEnergy.color = Color.red;
            energyBar.color = Color.red;

			warningIcon.enabled = true;
		}
    }
}
