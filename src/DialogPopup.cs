using UnityEngine;

/// <summary>
/// Tutorial dialog: shows the pages of one tutorial section (attribute "Section") one after the
/// other. The pages are the level rows of the TutorialConfiguration definition "Section&lt;n&gt;": the
/// row's num is the page's tutorialID, its Title and Message attributes are localisation keys.
/// The next button answers Confirm and turns to the next page; on the last page it answers Close
/// and the popup hides.
/// </summary>
public class DialogPopup : PopupController {
	public const string KEY_SECTION = "Section";

	[SerializeField]
	UILabel title;
	[SerializeField]
	UILabel message;
	[SerializeField]
	ButtonTransponder nextButton;
	[SerializeField]
	ButtonTransponder closeButton;

	public TutorialManager manager;
	public int tutorialID;

	private System.Collections.ArrayList pages = new System.Collections.ArrayList();
	private int page;

	void Awake() {
		if (nextButton != null) nextButton.onClickButton = ConfirmPressed;
		if (closeButton != null) closeButton.onClickButton = ClosePressed;
	}

	public override void SetupPopUp(PopupHandler pHandler, Definition pDef) {
		responseHandler = pHandler;

		string section = pDef.GetAttributeValue(KEY_SECTION);
		Definition sectionDef = Manager.TutorialConfig.GetDefinitionByInternalKey(KEY_SECTION + section);
		if (sectionDef != null) {
			pages = sectionDef.LevelArray;
		} else {
			Debug.Log("DialogPopup: no tutorial pages for section " + section);
		}
		page = 0;
		ShowPage();

		isReady = true;
	}

	public override void ConfirmPressed() {
		if (page + 1 >= pages.Count) {
			Respond(PopupResponse.Close);
			return;
		}
		if (!isShowing || !isReady) return;
		if (responseHandler != null) {
			responseHandler(PopupResponse.Confirm);
		}
		page++;
		ShowPage();
	}

	public override void FinishHide() {
		base.FinishHide();
		Destroy(gameObject);
	}

	private void ShowPage() {
		if (page >= pages.Count) return;
		ObjectLevelDefinition row = (ObjectLevelDefinition)pages[page];
		tutorialID = int.Parse(row.LevelNum);
		Localization localization = Localization.instance;
		title.text = row.HasAttribute("Title") ? localization.Get(row.GetAttributeValue("Title")) : " ";
		message.text = row.HasAttribute("Message") ? localization.Get(row.GetAttributeValue("Message")) : " ";
	}
}
