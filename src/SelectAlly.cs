/*
 * Turns the selected profile's army levels into select entries, each with quantity -1 so its
 * button shows no count.
 */
using System.Collections.Generic;

/// <summary>
/// Select list of the owned summon units (level not -1, unitType SummonUnit).
/// </summary>
public class SelectAlly : SelectList {

	protected override List<KeyValuePair<Definition, int>> GetSelectableList() {
		List<KeyValuePair<Definition, int>> list = new List<KeyValuePair<Definition, int>>();
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		foreach (KeyValuePair<string, ObjectLevelDefinition> pair in profile.AllArmyLevel) {
			if (pair.Value.LevelNum == "-1") continue;
			Definition def = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(pair.Key);
			// Keys with no army definition, or whose unitType is anything but SummonUnit, are left
			// out.
			if (def == null || def.GetAttributeValue("unitType") != "SummonUnit") continue;
			list.Add(new KeyValuePair<Definition, int>(def, -1));
		}
		return list;
	}
}
