using UnityEngine;

/// <summary>
/// Base of every popup that PopupManager shows. The manager instantiates the popup's prefab, calls
/// SetupPopUp and Show; the buttons call ConfirmPressed, CancelPressed or ClosePressed, which hand
/// the response to the caller's handler and hide the popup; FinishHide reports FinishHide last.
/// Subclasses with a show/hide tween call OnShowAnimationEnd/OnHideAnimationEnd from it.
/// </summary>
public class PopupController : MonoBehaviour {
	public const string KEY_OK_BTN_LABEL = "OKButtonLabel";

	public delegate void PopupHandler(PopupResponse response);

	/// <summary>
	/// The popup classes' own kinds (GetPopupType); PopupManager.ForceHidePopup matches them by name
	/// against the top-level PopupType.
	/// </summary>
	public enum PopupType {
		Massage,
		Revive,
		Shop,
		Transfer
	}

	/// <summary>
	/// Given by PopupManager when the popup is shown; PopupManager.HidePopup(showTicket) hides it.
	/// </summary>
	public int showTicket;

	/// <summary>
	/// The PopupType name (or number) the manager showed this popup for.
	/// </summary>
	internal string shownAs;

	protected PopupHandler responseHandler;
	protected bool isReady;
	protected bool isShowing;

	public bool IsReady {
		get { return isReady; }
	}

	public virtual PopupType GetPopupType() {
		return PopupType.Massage;
	}

	public virtual void SetupPopUp(PopupHandler pHandler, Definition pDef) {
		responseHandler = pHandler;
		isReady = true;
	}

	public virtual void SetupPopUp(PopupHandler pHandler, Configuration pConfig, Definition pDef) {
		SetupPopUp(pHandler, pDef);
	}

	public virtual void Show() {
		gameObject.SetActive(true);
		isShowing = true;
		isReady = false;
		OnShowAnimationEnd();
	}

	public virtual void Hide() {
		isReady = false;
		OnHideAnimationEnd();
	}

	/// <summary>
	/// The popup takes input from here on.
	/// </summary>
	public virtual void FinishShow() {
		isReady = true;
	}

	/// <summary>
	/// The popup leaves the manager's stack (if it is still there) and the handler hears FinishHide.
	/// </summary>
	public virtual void FinishHide() {
		isShowing = false;
		isReady = false;
		Manager.PopupManager.RemovePopup(this);
		if (responseHandler != null) {
			responseHandler(PopupResponse.FinishHide);
		}
	}

	public virtual void ConfirmPressed() {
		Respond(PopupResponse.Confirm);
	}

	public virtual void CancelPressed() {
		Respond(PopupResponse.Cancel);
	}

	public virtual void ClosePressed() {
		Respond(PopupResponse.Close);
	}

	/// <summary>
	/// A press counts only while the popup is shown and ready (not while it grows in or hides).
	/// The handler hears it first, then this popup hides (by its ticket, so a popup the handler
	/// opened stays).
	/// </summary>
	protected void Respond(PopupResponse response) {
		if (!isShowing || !isReady) return;
		isReady = false;
		if (responseHandler != null) {
			responseHandler(response);
		}
		Manager.PopupManager.HidePopup(showTicket);
	}

	protected void OnShowAnimationEnd() {
		FinishShow();
	}

	protected void OnHideAnimationEnd() {
		FinishHide();
	}
}
