/*
 * Holds a scene's sound clips and plays them through Manager.Audio, either by enum or by index.
 * Awake reloads the volume, can log every AudioListener in the scene, and starts the background
 * music when automatic play is set. It also registers this component as
 * Manager.Audio.SoundControl. OnEnable requests the background music again each time the object is
 * enabled.
 */
using UnityEngine;

public class SoundControl : MonoBehaviour {
	[SerializeField]
	private AudioClip[] CommonSFXList;
	[SerializeField]
	private AudioClip[] SFXList;
	
	[SerializeField]
	private AudioClip bgmSound;
	public AudioClip BgmSound {
		get { return bgmSound; }
		set { bgmSound = value; }
	}
	[SerializeField]
	private bool checkAudioListener;
	[SerializeField]
	private bool automaticalPlayBGM;
	
	/// <summary>
	/// Enum values are array positions: CommonSFX values index CommonSFXList, so the inspector
	/// order must match. For example, Warning plays element 2.
	/// </summary>
	public enum CommonSFX {
		Unlock,
		Message,
		Warning,
		PopupClose,
		Button01,
		Button02
	}
	
	public enum LobbySFX {
		Ready
	}
	
	public enum InGameSFX {
		Victory,
		Fail,
		Summon,
		PickCoin,
		PickMP,
		PickGem,
		PickItem,
		Heal,
		MPLevelUp
	}
	
	public enum UpgradeSFX {
		PurchaseSuccess,
		UnlockItem
	}
	
	public void Awake() {
		Manager.Audio.ReloadSoundVolume();
		
		if (checkAudioListener) {
			Debug.Log("--- Check audio listener in " + Manager.SceneManager.CurrentScene);
			
			AudioListener[] listeners = FindObjectsOfType(typeof(AudioListener)) as AudioListener[];
			
			foreach (AudioListener listener in listeners) {
				Debug.Log(listener.name);
			}
		}
		
		if (bgmSound != null && automaticalPlayBGM) {
			Manager.Audio.PlayBackgroundMusic(bgmSound);
		}
		
		Manager.Audio.SoundControl = this;
	}
	
	public void OnEnable() {
		if (bgmSound != null && automaticalPlayBGM) {
			Manager.Audio.PlayBackgroundMusic(bgmSound);
		}
	}
	
	public void OnDisable() {
	}
	
	public void PlayBGMWithVolume(float volume) {
		Manager.Audio.PlayBackgroundMusic(bgmSound, volume);
	}
	
	public void PlayCommonSFX(CommonSFX sfx) {
		// Values past the end of the array are ignored, so a short list skips those sounds without
		// error.
		if (CommonSFXList.Length > ((int)sfx)) {
			PlaySFX(CommonSFXList[(int)sfx], false);
		}
	}
	
	public void PlayCommonSFX(CommonSFX sfx, float volume) {
		if (CommonSFXList.Length > ((int)sfx)) {
			PlaySFX(CommonSFXList[(int)sfx], false, volume);
		}
	}
	
	public void PlaySFX(int sfx) {
		PlaySFX(sfx, false);
	}
	
	/// <summary>
	/// The int overloads index SFXList directly; what each index plays depends on the inspector
	/// order.
	/// </summary>
	public void PlaySFX(int sfx, bool loop) {
		if (SFXList.Length > (sfx)) {
			PlaySFX(SFXList[sfx], loop);
		}
	}
	
	public void PlaySFX(int sfx, float volume) {
		if (SFXList.Length > (sfx)) {
			PlaySFX(SFXList[sfx], false, volume);
		}
	}
	
	
	private void PlaySFX(AudioClip clip, bool loop) {
		
		// Playback exceptions are caught and logged with the scene and clip name instead of
		// reaching the caller.
		try {
			Manager.Audio.Play(clip, loop);	
		} catch (System.Exception ex) {
			Debug.Log("** EXCEPTION " + ex.Message + "\n" + Manager.SceneManager.CurrentScene + " Fail to play SFX : " + clip.name);
		}
		
	}
	
	private void PlaySFX(AudioClip clip, bool loop, float volume) {
		
		try {
			Manager.Audio.Play(clip, loop, Vector3.zero, volume);
		} catch (System.Exception ex) {
			Debug.Log("** EXCEPTION " + ex.Message + "\n" + Manager.SceneManager.CurrentScene + " Fail to play SFX : " + clip.name);
		}
		
	}
	
}
