/*
 * Copies the selected profile's coin and gem counts into two labels every frame. The profile is
 * fetched once in Start, so the labels keep following that profile even if another is selected
 * later.
 */
using UnityEngine;

public class CoinInfo : MonoBehaviour {
	
	public UILabel GemText;
	public UILabel CoinText;
	
	private UserProfile userProfile;
	private string tempCoins = "0";
	private string tempGems = "0";
	
	// Use this for initialization
	public void Start () {
		userProfile = Manager.UserProfileManager.GetSelectedProfile();
	}
	
	// Update is called once per frame
	public void Update () {
		if (userProfile != null) {
			tempCoins = userProfile.Coins.ToString();
			tempGems = userProfile.Gems.ToString();
			
			if (GemText != null) {
				GemText.text = tempGems;
			}
			
			if (CoinText != null) {
				CoinText.text = tempCoins;
			}
		}
	}
}
