/*
 * Writes the ending message with the selected hero's localized name, and shows the renderer of
 * only the hero sprite whose index matches the hero key.
 */
using UnityEngine;
using static Manager;

public class EndingPanel : MonoBehaviour {
	[SerializeField]
	private UILabel endingMessage;
    [SerializeField]
    private GameObject[] heroSprite;
    
	public void Start(){
		var localize = Localization.instance;
        string heroKey = Manager.UserProfileManager.GetSelectedHero();
        Definition heroDef = ArmyUnitConfig.GetDefinitionByInternalKey(heroKey);
        string heroName = heroDef.GetAttributeValue("name");

        // The hero's name attribute is itself used as a localization key, and its result fills the
        // first placeholder of txt_EndMessage.
        endingMessage.text = string.Format(localize.Get("txt_EndMessage"),localize.Get(heroName));

        // The text after the first four characters must parse as an integer, or int.Parse throws.
        // A suffix of 2 gives heroID 1, so only heroSprite[1] renders.
        int heroID = int.Parse(heroKey.Substring(4)) -1;

        for(int i = 0;i<heroSprite.Length;i++)
        {
            if (i == heroID)
            {
                Debug.Log("true" + i);
                heroSprite[heroID].gameObject.renderer.enabled = true;
            }
            else
            {
                Debug.Log("false" + i);
                heroSprite[i].gameObject.renderer.enabled = false;
            }
        }

	}
}
