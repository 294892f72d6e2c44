/*
 * Turns a press on a left or right on-screen button into a movement direction for the assigned
 * hero controller, and stops the hero on release.
 */
using UnityEngine;
using HutongGames.PlayMaker.Actions;

public class HeroControlButton : MonoBehaviour {
	private HeroControl heroControl = null;
	
	// Use this for initialization
	void Start () {
		
	}
	
    public HeroControl HeroController {
        get{ return heroControl; }
		set {
			heroControl = value; 
			if(heroControl != null) {
				isReady = true;
			}
		}
    }
	private bool isReady = false;
    
	/// <summary>
	/// Ignored until a non-null controller has been assigned or while disableControl is set; Move
	/// runs on both press and release.
	/// </summary>
	private void OnPress(bool isPressed) {
		if(!isReady || disableControl) return;
		if(isPressed) {
			if(isLeftButton) {
				heroControl.HeroMoveDirection = Character.Direction.Left;
			} else {
				heroControl.HeroMoveDirection = Character.Direction.Right;
			}
		} else {
			heroControl.HeroMoveDirection = Character.Direction.None;
		}
		
		heroControl.Move();
	}
	
    public bool disableControl = false;

    public bool isLeftButton = true;
}
