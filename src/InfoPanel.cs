using UnityEngine;

/// <summary>
/// Shows the name, icon, description and stats of the definition last picked in a selection table.
/// </summary>
public class InfoPanel : MonoBehaviour {

	[SerializeField]
	private UISprite icon;

	[SerializeField]
	private UILabel nameLabel;

	[SerializeField]
	private UILabel descLabel;

	[SerializeField]
	private UILabel attackLabel;

	[SerializeField]
	private UILabel healthLabel;

	// The first of these that the definition has is shown as its attack (also by UpgradeCreatureButton).
	internal static readonly string[] ATTACK_KEYS = { "attackDamage", "rangeAtkDamage", "rangeHeal", "damage" };

	public void setupInfo(Definition def) {
		Localization localization = Localization.instance;
		if (icon != null) icon.spriteName = def.GetAttributeValue("icon");
		if (nameLabel != null) nameLabel.text = localization.Get(def.GetAttributeValue("nameKey"));
		if (descLabel != null) descLabel.text = localization.Get(def.GetAttributeValue("descKey"));

		if (attackLabel != null) {
			attackLabel.text = " ";
			foreach (string key in ATTACK_KEYS) {
				if (def.AttributeMap[key] != null) {
					attackLabel.text = def.AttributeMap[key].ToString();
					break;
				}
			}
		}
		if (healthLabel != null) {
			healthLabel.text = def.AttributeMap["maxLife"] == null ? " " : def.AttributeMap["maxLife"].ToString();
		}
	}

	public void showInfo(bool show) {
		gameObject.SetActive(show);
	}
}
