/*
 * Turns the selected profile's special-skill levels into select entries, each with quantity -1 so
 * no count is shown.
 */
using System.Collections.Generic;

/// <summary>
/// Select list of the owned special skills (level not -1).
/// </summary>
public class SelectSkill : SelectList {

	protected override List<KeyValuePair<Definition, int>> GetSelectableList() {
		List<KeyValuePair<Definition, int>> list = new List<KeyValuePair<Definition, int>>();
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		foreach (KeyValuePair<string, ObjectLevelDefinition> pair in profile.SPLevel) {
			// A level of "-1" marks a skill not owned; other level keys are looked up as internal
			// keys of the skill data.
			if (pair.Value.LevelNum == "-1") continue;
			list.Add(new KeyValuePair<Definition, int>(Manager.SpConfig.GetDefinitionByInternalKey(pair.Key), -1));
		}
		return list;
	}
}
