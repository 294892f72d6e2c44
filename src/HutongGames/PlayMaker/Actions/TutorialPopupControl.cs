/*
 * A PlayMaker action that, on entering its state, finds the TutorialObjectCollector on the owner
 * object and shows a story-type tutorial popup for the configured section. The popup's answer
 * comes back through PressNextPopup. Confirm and Close both set tutorialManager.tutorialID to one
 * past the popup's ID. Confirm then runs setup work keyed by that new ID. Close runs pointer work
 * keyed by the section and then fires sendEvent so the FSM can leave this state. Cancel changes
 * nothing. The collector is cached in OnEnter, and every later step reads through it.
 */
using System.Collections;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions {
	[ActionCategory("Game Logic - Tutorial")]
	public class TutorialPopupControl : FsmStateAction {
		public FsmOwnerDefault ownerDefault;
		
		[Tooltip("Event to send.")]
		public FsmEvent sendEvent;
		
		public int tutorialSection;
		
		/// <summary>
		/// Set in OnEnter from the owner object; ShowDialog and both handlers reach the tutorial
		/// manager, camera and units through it.
		/// </summary>
		private TutorialObjectCollector collector;
		/// <summary>
		/// The popup last shown; its tutorialID is read when the response arrives to work out the
		/// next ID.
		/// </summary>
		private DialogPopup tutorialPopup;
		
		public override void Reset() {
		}

		public override void OnEnter() {
			GameObject go = Fsm.GetOwnerDefaultTarget(ownerDefault);
			collector = go.GetComponent<TutorialObjectCollector>();
			ShowDialog(tutorialSection);
		}

		public override void OnExit() {
		}

		public override void OnFixedUpdate() {
		}
		
		public void ShowDialog(int section) {
			collector.tutorialManager.setArrowPoint(true);
			// The section goes on the manager rather than staying in this action, because
			// HandlePopupClosed switches on the manager's copy.
			collector.tutorialManager.tutorialSection = section;
			
			Hashtable attribute = new Hashtable();
			// Attribute values are strings: enum members are cast to int and then formatted, and
			// section 3 becomes "3".
			attribute.Add("tutorialType", ((int)TutorialPopup.TutorialType.Story).ToString());
			attribute.Add("Section", section.ToString());
			
			string type = ((int)PopupType.TutorialPopup).ToString();
			Definition def = new Definition(type);
			def.AttributeMap = attribute;
			// PressNextPopup is handed over as the callback, so the rest of this action runs
			// later, when the player answers the popup.
			tutorialPopup = (DialogPopup)Manager.PopupManager.ShowPopup(PressNextPopup, def);	
			
			if (tutorialPopup != null) {
				// Gives the popup the same tutorial manager this action drives.
				tutorialPopup.manager = collector.tutorialManager;
			}
		}
		
		void PressNextPopup(PopupResponse response) {
			switch(response) {
			case PopupResponse.Confirm:
				// popup confirmed, change it for next popup, and then it'll be sent after popup closed
				collector.tutorialManager.tutorialID = tutorialPopup.tutorialID + 1;
				HandlePopupConfirmed();
				break;
			case PopupResponse.Cancel:
				break;
			case PopupResponse.Close:
				// popup closed, and then bypass this action
				collector.tutorialManager.tutorialID = tutorialPopup.tutorialID + 1;
				HandlePopupClosed();
				break;
			}
		}
		
		void HandlePopupClosed() {
			Debug.Log("HandlePopupClosed - " + collector.tutorialManager.tutorialSection);
			
			// jobs to do after popup closed
			switch (collector.tutorialManager.tutorialSection) {
			case 0:
				collector.tutorialManager.showPointer("UI:RightPoint");
				break;
			case 2:
				collector.tutorialManager.setArrowPoint(false);
				collector.tutorialManager.showPointer("UI:Skill1");
				break;
			case 3:
				collector.tutorialManager.setArrowPoint(false);
				collector.tutorialManager.showPointer("UI:Summon1");
				break;
			case 6:
				collector.tutorialManager.showPointer("UI:Item7");
				break;
			case 7:
				collector.tutorialManager.setArrowPoint(false);
				collector.tutorialManager.showPointer("UI:MPButton");
				break;
			}
			// Fired after the section's pointer work, and only from the Close path. Sections
			// without a case, such as 1 or 4, just send the event.
			Fsm.Event(sendEvent);
		}
		
		void HandlePopupConfirmed() {
			Debug.Log("HandlePopupConfirmed - " + collector.tutorialManager.tutorialID);
			// jobs to do after popup confirmed
			collector.tutorialManager.setArrowPoint(true);
			// The ID was set to the popup's ID plus one just before this call. For example,
			// confirming popup 3 gives 4, which turns the camera to the home portal's parent
			// object.
			switch(collector.tutorialManager.tutorialID) {
			case 4:
				collector.cameraMove.ChangeTarget(collector.unitManager.HomePortal.transform.parent.gameObject);
				break;
			
			case 5:
				collector.cameraMove.ChangeTarget(collector.unitManager.EnemyPortal.transform.parent.gameObject);
				break;
			
			case 6:
				collector.cameraMove.ChangeTarget(collector.unitManager.SummonedHero.transform.parent.gameObject);
				break;
			
			case 9:
				collector.tutorialManager.setupSkill();
				break;
			
			case 11:
				collector.cameraMove.ChangeTarget(collector.tutorialManager.enemy.transform.parent.gameObject);
				break;
			
			case 12:
				collector.tutorialManager.setupSummon();
				collector.cameraMove.ChangeTarget(collector.unitManager.SummonedHero.transform.parent.gameObject);
				break;
			
			case 14:
				collector.cameraMove.ChangeTarget(collector.unitManager.SummonedHero.transform.parent.gameObject);
				break;
			
			case 19:
				// The release call is skipped while the item panel is already showing.
				if (!collector.itemPanel.isShowing) {
					collector.itemPanel.OnReleaseItemButton();
				}
				break;
			}
		}
	}
}
