/*
 * Runs the title screen. It wires click handlers on its buttons, pulses the friends button, loads
 * the next scene on start, and asks for confirmation before quitting on Escape. The start, option
 * and friends buttons load scenes through the loading screen, while the other buttons open
 * external pages or more apps. The quit flow spans Update and PressExitPopup through
 * exitPopupShowed, exitPopup and pendingQuit.
 */
using UnityEngine;
using System.Collections;

using System;
using System.Collections.Generic;

public class TitleEventListener : MonoBehaviour {
	
	[SerializeField]
	private SoundControl soundControl;
	
	[SerializeField]
	private AudioClip introSFX;
	
	[SerializeField]
	private GameObject startBt;
	[SerializeField]
	private GameObject optionBt;
	[SerializeField]
	private GameObject moregameBt;
	[SerializeField]
	private GameObject likeBt;
	[SerializeField]
	private GameObject privacyBt;
	[SerializeField]
	private GameObject advBt;
	[SerializeField]
	private GameObject frdBookBt;
	[SerializeField]
	private TweenScale frdBookBtTween;
	
	/// <summary>
	/// Set on the first start click, so later clicks cannot queue a second delayed scene load.
	/// </summary>
	private bool passStartGame = false;
	
	
	/// <summary>
	/// True from the moment the quit popup is shown until it is cancelled, closed or finishes
	/// hiding; it blocks a second popup.
	/// </summary>
	private bool exitPopupShowed = false;
	private PopupController exitPopup = null;
	/// <summary>
	/// Set when quit is confirmed; the app quits only after the popup reports FinishHide.
	/// </summary>
	private bool pendingQuit = false;
	
	private System.Collections.IDictionary advBanner;
	
	
	// Use this for initialization
	void Start () {
	}
	
	/// <summary>
	/// Handlers are removed before they are added and the pulse is cancelled before it is started, so
	/// a re-enable does not add a second copy of either.
	/// </summary>
	private void OnEnable() {
		UIButtonEventDispatcher startBtn = startBt.GetComponent<UIButtonEventDispatcher>();
		if (startBtn != null) {
			startBtn.ClickHandler -= OnClickStartGame;
			startBtn.ClickHandler += OnClickStartGame;
		}
		UIButtonEventDispatcher optBtn = optionBt.GetComponent<UIButtonEventDispatcher>();
		if (optBtn != null) {
			optBtn.ClickHandler -= OnClickOption;
			optBtn.ClickHandler += OnClickOption;
		}
		UIButtonEventDispatcher moreBtn = moregameBt.GetComponent<UIButtonEventDispatcher>();
		if (moreBtn != null) {
			moreBtn.ClickHandler -= OnClickMoreGame;
			moreBtn.ClickHandler += OnClickMoreGame;
		}
		UIButtonEventDispatcher likeBtn = likeBt.GetComponent<UIButtonEventDispatcher>();
		if (likeBtn != null) {
			likeBtn.ClickHandler -= OnClickLike;
			likeBtn.ClickHandler += OnClickLike;
		}
		UIButtonEventDispatcher privacyBtn = privacyBt.GetComponent<UIButtonEventDispatcher>();
		if (privacyBtn != null) {
			privacyBtn.ClickHandler -= OnClickPrivacy;
			privacyBtn.ClickHandler += OnClickPrivacy;
		}
		UIButtonEventDispatcher frdBookBtn = frdBookBt.GetComponent<UIButtonEventDispatcher>();
		if (frdBookBtn != null) {
			frdBookBtn.ClickHandler -= OnClickFriendBook;
			frdBookBtn.ClickHandler += OnClickFriendBook;
		}
		CancelInvoke("PlayFriendBookAnim");
		// Pulses the friends button every 3 seconds, starting 3 seconds after enabling.
		InvokeRepeating("PlayFriendBookAnim", 3,3);
		
		Debug.Log("--->>> sFinish Assign Button");
	}
	
	private void OnClickStartGame(GameObject sender) {
		Debug.Log ("OnClickStartGame");
		if (!passStartGame) {
			StartCoroutine(WaitAndPlay(0.5f));
			passStartGame = true;
		}
	}
	
	private void OnClickOption(GameObject sender) {
		Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.Option);
	}
	
	private void OnClickMoreGame(GameObject sender) {
		Manager.M3Wrapper.ShowMoreApps();
	}
	
	private void OnClickLike(GameObject sender) {
		Application.OpenURL("https://www.facebook.com/ExampleGamePage");
	}
	
	private void OnClickPrivacy(GameObject sender) {
		Application.OpenURL("http://studio.example/privacy-policy-android/");
	}
	
	private void OnClickFriendBook(GameObject sender) {
		Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.FriendsPage);
	}
	
	private void OnClickAdv(GameObject sender) {
		// Online, shows a banner popup with the image URL from advBanner and opens its url on
		// confirm. Offline, shows a localized connection error dialog.
		if (Manager.NetworkEventManager.IsConnectedToInternet()) {
			
			System.Collections.Hashtable alertAtt = new System.Collections.Hashtable();
					
			
			alertAtt.Add("imgUrl", advBanner["imgUrl"]);
			alertAtt.Add("OKButtonVisible", true);
			
			
			// The popup definition key is the PopupType value as text, and the popup's settings
			// travel in its attribute map.
			string alertKey = ((int)PopupType.Banner).ToString();
			Definition alert = new Definition(alertKey);
			alert.AttributeMap = alertAtt;
			
			Manager.PopupManager.ShowPopup(OnClickBannerPopup, alert);
			
		} else {
			Localization localizer = Localization.instance;
			System.Collections.Hashtable alertAtt = new System.Collections.Hashtable();
					
			alertAtt.Add("PopupIcon", "caution_title");
			alertAtt.Add("Title", localizer.Get("txt_ConnectionError"));
			alertAtt.Add("Message", localizer.Get("txt_NetworkErrorMsg"));
			alertAtt.Add("OKButtonLabel", localizer.Get("txt_OK"));
			string alertKey = ((int)PopupType.Dialog).ToString();
			Definition alert = new Definition(alertKey);
			alert.AttributeMap = alertAtt;
			
			Manager.PopupManager.ShowPopup(null, alert);
		}
	}
	
	private void OnClickBannerPopup(PopupResponse response) {
		switch (response) {
		case PopupResponse.Confirm:
			Application.OpenURL((string)advBanner["url"]);
			break;
		case PopupResponse.Cancel:
			break;
		case PopupResponse.Close:
			break;
		}
	}
	
	private void PlayFriendBookAnim() {
		// Play(true) runs the scale tween forward, and FinishFriendBookAnim plays it in reverse.
		frdBookBtTween.Play(true);
	}
	
	private void FinishFriendBookAnim() {
		frdBookBtTween.Play(false);
	}
	
	private IEnumerator WaitAndPlay(float num) {
       yield return new WaitForSeconds(num);
	   Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.UserProfile);
	}
	
	private IEnumerator WaitAndQuit(float num) {
       yield return new WaitForSeconds(num);
	   Application.Quit();
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(KeyCode.Escape))
        {
			// Escape hides the quit popup once it is ready, and exitPopup is cleared so the next
			// press does not hide it again. While it hides, exitPopupShowed stays true until
			// FinishHide, so Escape presses in between do nothing.
			if (Manager.PopupManager.IsShowing && exitPopup != null && exitPopup.IsReady) {
				Manager.PopupManager.HideLastPopup();
				exitPopup = null;
			} else if (!exitPopupShowed) {
				exitPopupShowed = true;
				
				Localization localizer = Localization.instance;
				System.Collections.Hashtable alertAtt = new System.Collections.Hashtable();
				
				alertAtt.Add("Title", " ");
				alertAtt.Add("Message", localizer.Get("txt_QuitMessage"));
				alertAtt.Add("OKButtonLabel", localizer.Get("txt_OK"));
				
				alertAtt.Add("CancelButtonLabel", localizer.Get("txt_Cancel"));
				alertAtt.Add("CloseButtonVisible", "false");
				
				string alertKey = ((int)PopupType.Dialog).ToString();
				Definition alert = new Definition(alertKey);
				alert.AttributeMap = alertAtt;
				
				exitPopup = Manager.PopupManager.ShowPopup(PressExitPopup, alert);
			} else {
				exitPopupShowed = true;
			}
        }
	}
	
	private void PressExitPopup(PopupResponse response) {
		switch (response) {
			case PopupResponse.Confirm:
				exitPopupShowed = true;
				pendingQuit = true;
				break;
			case PopupResponse.Cancel:
				exitPopupShowed = false;
				break;
			case PopupResponse.Close:
				exitPopupShowed = false;
				break;
			// Quitting waits for FinishHide and then another 0.5 seconds, so Application.Quit runs
			// only after the popup has hidden. Resetting the flag lets a later Escape open the
			// popup again.
			case PopupResponse.FinishHide:
				exitPopupShowed = false;
				if (pendingQuit) {
					StartCoroutine(WaitAndQuit(0.5f));
				}
				break;
		}
	}
	
	public void OnAlertClosed(string option) {
		Localization localizer = Localization.instance;
		// Quits only when the option's text equals the localized OK label, so this compares labels
		// rather than ids.
		if (option.Equals(localizer.Get("txt_OK"))) {
			Application.Quit();
		}
	}
}
