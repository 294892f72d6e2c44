using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays the background music and the effects on AudioSources of the Manager object, at the
/// volumes saved in PlayerPrefs ("MusicVolume" and "SFXVolume", 0 to 1, 1 when not saved). The scene's SoundControl registers itself here.
/// </summary>
public class AudioManager : MonoBehaviour {
	public const string KEY_MUSIC_VOLUME = "MusicVolume";
	public const string KEY_SFX_VOLUME = "SFXVolume";

	private SoundControl soundControl;
	private AudioSource music;
	private AudioSource effects;
	private List<AudioSource> loops = new List<AudioSource>();
	private float musicVolume = 1f;
	private float sfxVolume = 1f;
	private float musicLevel = 1f;

	public SoundControl SoundControl {
		get { return soundControl; }
		set { soundControl = value; }
	}

	void Awake() {
		music = gameObject.AddComponent<AudioSource>();
		music.loop = true;
		effects = gameObject.AddComponent<AudioSource>();
		ReloadSoundVolume();
	}

	public void ReloadSoundVolume() {
		musicVolume = PlayerPrefs.HasKey(KEY_MUSIC_VOLUME) ? PlayerPrefs.GetFloat(KEY_MUSIC_VOLUME) : 1f;
		sfxVolume = PlayerPrefs.HasKey(KEY_SFX_VOLUME) ? PlayerPrefs.GetFloat(KEY_SFX_VOLUME) : 1f;
		if (music != null) {
			music.volume = musicVolume * musicLevel;
			effects.volume = sfxVolume;
		}
	}

	public void PlayBackgroundMusic(AudioClip clip) {
		PlayBackgroundMusic(clip, 1f);
	}

	/// <summary>
	/// The clip already playing goes on (only its volume changes); another clip replaces it.
	/// </summary>
	public void PlayBackgroundMusic(AudioClip clip, float volume) {
		musicLevel = volume;
		music.volume = musicVolume * musicLevel;
		if (music.clip == clip && music.isPlaying) return;
		music.Stop();
		music.clip = clip;
		music.Play();
	}

	public void StopBackgroundMusic() {
		music.Stop();
	}

	public void Play(AudioClip clip, bool loop) {
		Play(clip, loop, Vector3.zero, 1f);
	}

	/// <summary>
	/// A single effect plays as a one-shot on the effects source, over what plays there; a looped
	/// effect takes a free looping source (one stopped), or a new one.
	/// </summary>
	public void Play(AudioClip clip, bool loop, Vector3 position, float volume) {
		if (!loop) {
			effects.PlayOneShot(clip, volume);
			return;
		}
		AudioSource source = loops.Find(s => !s.isPlaying);
		if (source == null) {
			source = gameObject.AddComponent<AudioSource>();
			loops.Add(source);
		}
		source.clip = clip;
		source.loop = true;
		source.volume = sfxVolume * volume;
		source.Play();
	}
}
