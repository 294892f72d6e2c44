/*
 * A PlayMaker action that prepares the tutorial when its state is entered. It locks every item,
 * skill and summon button it finds under the scene objects ItemControl, SkillControl,
 * AutoHeroControl and SummonControl, and each of those must exist. It then resets the owner's MP
 * generator to level 0 with a requirement of 30 and sets the MP button to the level 0 color.
 */
using System.Collections.Generic;
using static Manager;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Game Logic - Tutorial")]
    [Tooltip("Setup Tutorial")]
    public class TutorialSetup : FsmStateAction
    {
        public const string TUTORIAL_ALLY_KEY = "G01";
        public const string TUTORIAL_HERO01_SKILL_KEY = "HEROSP01";
        public const string TUTORIAL_HERO02_SKILL_KEY = "HEROSP05";
        public const string TUTORIAL_HERO03_SKILL_KEY = "HEROSP09";

        public FsmOwnerDefault ownerDefault;
        public bool lockAll = false;
        private UserProfile userProfile;

        public TutorialSetup()
        {
        }

        public override void OnEnter()
        {
            // The selected profile is stored in the field.
            userProfile = Manager.UserProfileManager.GetSelectedProfile();

            // Setup Item
            setupItem();

            // Setup Skill
            setupSkill();

            // Setup Summon
            setupSummon();

            // Setup MP
			var go = Fsm.GetOwnerDefaultTarget(ownerDefault);
			// The state's owner must carry a TutorialObjectCollector with its MP generator and MP
			// button set.
			var obj = go.GetComponent<TutorialObjectCollector>();
            obj.mpGenerator.CurrentMPLevel = 0;
            obj.mpGenerator.RequireMP = 30d;
            // Level 0 gives the first popcorn color and a level label of 1.
            obj.mpButton.UpdateMPColor(0);
            
        }

        private void setupItem()
        {
            SlotItemButton[] slotButtons = GameObject.Find("ItemControl").GetComponentsInChildren<SlotItemButton>();
            for (int i = 0; i < slotButtons.Length; i++)
            {
                slotButtons[i].LockButton();
            }
        }

        private void setupSkill()
        {
            SkillButton[] skillButtons = GameObject.Find("SkillControl").GetComponentsInChildren<SkillButton>();
            for (int i = 0; i < skillButtons.Length; i++)
            {
                skillButtons[i].LockButton();
            }
        }

        private void setupSummon()
        {
            AutoHeroSummonButton[] autoHeroButtons = GameObject.Find("AutoHeroControl").GetComponentsInChildren<AutoHeroSummonButton>();
            SummonButton[] heroButtons = GameObject.Find("SummonControl").GetComponentsInChildren<SummonButton>();
            // AutoHeroSummonButton derives from SummonButton, so both kinds of button fit in one
            // list.
            List<SummonButton> heroListBtn = new List<SummonButton>(autoHeroButtons);

            heroListBtn.AddRange(heroButtons);

            for (int i = 0; i < heroListBtn.Count; i++)
            {
                // Besides locking, each button gets summonIndex -1, and its component and collider
                // are turned off so it takes no clicks.
                heroListBtn[i].summonIndex = -1;
                heroListBtn[i].LockButton();
                heroListBtn[i].enabled = false;
                heroListBtn[i].collider.enabled = false;
            }
        }


    }
}
