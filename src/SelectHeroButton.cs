/*
 * Shows the hero at summonIndex on the linked profile panel when clicked; GlowImage exposes a
 * serialized highlight sprite.
 */
using UnityEngine;

/// <summary>
/// Attached in CookieHouse3.
/// </summary>
public class SelectHeroButton : MonoBehaviour {
	public int summonIndex;
	public UserProfilePanel userProfilePanel;
    [SerializeField]
    private UISprite glow;
    
    public UISprite GlowImage {
        get {
            return glow;
        }
        set {
            glow = value;   
        }
    }
	
	// Use this for initialization
	public void Start () {
		
	}
	
	public void OnClick(){
		// summonIndex is zero-based, so 0 selects Hero1.
		userProfilePanel.SetupUserProfile(summonIndex);
	}
}
