using UnityEngine;

/// <summary>
/// Row of the base and of the army units: the shared upgrade button plus the health and attack of
/// the owned level (of the definition while not owned).
/// </summary>
public class UpgradeCreatureButton : UpgradeButton {

	private static readonly string[] ATTACK_KEYS = { "attackDamage", "rangeAtkDamage", "rangeHeal", "damage" };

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

		string health;
		string attack = null;
		if (currentLevel != -1) {
			ObjectLevelDefinition level = config.GetSpecificLevel(def.Key, currentLevel);
			health = level.GetAttributeValue("maxLife");
			foreach (string key in ATTACK_KEYS) {
				if (level.HasAttribute(key)) { attack = level.GetAttributeValue(key); break; }
			}
		} else {
			health = def.GetAttributeValue("maxLife");
			foreach (string key in ATTACK_KEYS) {
				if (def.AttributeMap[key] != null) { attack = def.GetAttributeValue(key); break; }
			}
		}
		if (health != null) healthText.text = health;
		if (attack != null) atkText.text = attack;
	}
}
