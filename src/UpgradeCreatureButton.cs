using UnityEngine;

/// <summary>
/// Row of the base and of the army units: the shared upgrade button plus the health and attack of
/// the owned level (of the definition while not owned).
/// </summary>
public class UpgradeCreatureButton : UpgradeButton {

	[SerializeField] UISprite healthIcon;
	[SerializeField] UILabel healthText;
	[SerializeField] UISprite atkIcon;
	[SerializeField] UILabel atkText;

	public override void RefreshButton() {
		base.RefreshButton();

		healthIcon.enabled = !isLocked;
		atkIcon.enabled = !isLocked;
		healthText.text = " ";
		atkText.text = " ";
		if (isLocked) return;

		// Level -1 is the row of the definition's own attributes.
		ObjectLevelDefinition level = config.GetSpecificLevel(def.Key, currentLevel);
		string health = level.GetAttributeValue("maxLife");
		string attack = null;
		foreach (string key in InfoPanel.ATTACK_KEYS) {
			if (level.HasAttribute(key)) { attack = level.GetAttributeValue(key); break; }
		}
		if (health != null) healthText.text = health;
		if (attack != null) atkText.text = attack;
	}
}
