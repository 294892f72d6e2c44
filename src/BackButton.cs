/*
 * Returns to the previous scene through the scene manager when clicked, or on Android when the
 * back key is released and no popup is on top; Visible toggles this script and its child sprite
 * together.
 */
using UnityEngine;

/// <summary>
/// @brief Make user can goback to previous scene
/// </summary>
public class BackButton : MonoBehaviour {
	private UISprite backgroundImage;
	private bool isVisible;
	
	public bool Visible{
		get{
			return this.isVisible;
		}
		set{
			if(this != null) this.enabled = value;
			if(backgroundImage != null) backgroundImage.enabled = value;
			this.isVisible = value;	
		}
	}
	
	// Use this for initialization
	public void Start () {
		// Until Start has run, Visible cannot reach the sprite.
		backgroundImage = GetComponentInChildren<UISprite>();
	}
	
	void Update () {
		if(Application.platform == RuntimePlatform.Android){
			if(Input.GetKeyUp(KeyCode.Escape) && Manager.PopupManager.NumOfPopupOnTop() == 0){
				Manager.SceneManager.OnClickBack();
			}
		}
	}
	
	public virtual void OnClick() {
		Manager.SceneManager.OnClickBack();
	}
}
