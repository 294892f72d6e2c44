/*
 * Drives the title, loading and option screens through the shared GameTest harness. Each test
 * starts the game, clicks buttons or presses keys, steps frames, and then asserts on the loaded
 * level, the popups, the log, the audio sources or the transforms. Levels is the common probe. It
 * records every level name change over a run of frames, so an expected sequence such as Loading
 * then UserProfile also proves that nothing else loaded in between. ForgetQuitRequest clears the
 * runtime's quit flag, so a later assertion on it sees only a quit caused by the test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Title, loading and option screens, sound and localisation.
/// </summary>
public class TitleTests : GameTest
{
	/// <summary>The piracy check's quit request of the start is behind us; a test watches for a new one.</summary>
	static void ForgetQuitRequest()
	{
		// The setter of QuitRequested is not public, so GetSetMethod(true) is needed to reach it,
		// and the null target means the property is static.
		typeof(Runtime).GetProperty("QuitRequested").GetSetMethod(true).Invoke(null, new object[] { false });
	}

	/// <summary>Steps frames, returning the levels loaded one after another.</summary>
	List<string> Levels(int frames)
	{
		List<string> levels = new List<string>();
		for (int i = 0; i < frames; i++)
		{
			// A change is detected by comparing the name before and after each Step, so one entry
			// is added per frame that switches level. Loading a level with the same name again
			// would go unrecorded.
			string before = Application.loadedLevelName;
			Step();
			if (Application.loadedLevelName != before) levels.Add(Application.loadedLevelName);
		}
		return levels;
	}

	[Fact]
	public void StartLeadsAfterHalfASecondThroughLoadingToProfileOnce()
	{
		StartGame();
		Assert.Equal("Title", Application.loadedLevelName);
		// The first click only changes the button's background sprite to btn_start, and the second
		// click must still be accepted. No level may load in the next 13 frames. Loading and
		// UserProfile then arrive within 30 frames, and a further 30 frames bring nothing, so the
		// double click yields a single transition.
		GameObject start = Find("StartButton");

		Assert.True(HostApp.Click(start));
		Assert.Equal("btn_start", start.transform.Find("Background").GetComponent<UISprite>().spriteName);
		Assert.True(HostApp.Click(start));
		Assert.Empty(Levels(13));
		Assert.Equal(new[] { "Loading", "UserProfile" }, Levels(30));
		Assert.Empty(Levels(30));
		AssertNoScriptErrors();
	}

	[Fact]
	public void OptionAndFriendBookLeadThroughLoadingAndBackReturnsToTitle()
	{
		// The Option screen's BackButton and the scene manager's OnClickBack both pass through
		// Loading before Title, so each return is checked as the same two-level sequence within 10
		// frames.
		StartGame();
		Assert.True(HostApp.Click("OptionButton"));
		Assert.Equal(new[] { "Loading", "Option" }, Levels(10));
		Assert.True(HostApp.Click("BackButton"));
		Assert.Equal(new[] { "Loading", "Title" }, Levels(10));

		Assert.True(HostApp.Click("FriendBookButton"));
		Assert.Equal(new[] { "Loading", "FriendsPage" }, Levels(10));
		Manager.SceneManager.OnClickBack();
		Assert.Equal(new[] { "Loading", "Title" }, Levels(10));
		AssertNoScriptErrors();
	}

	[Fact]
	public void MoreGamesLikeAndPrivacyReachTheLog()
	{
		StartGame();
		// Log captures the output written while the lambda runs. Each of the three buttons must
		// leave its own entry, and the level must still be Title afterwards.
		string log = Log(() =>
		{
			Click("MoreGameButton");
			Click("LikeButton");
			Click("PrivacyButton");
		});
		Assert.Contains("Muneris AppEvent: moreapps", log);
		Assert.Contains("OpenURL: https://www.facebook.com/ExampleGamePage", log);
		Assert.Contains("OpenURL: http://studio.example/privacy-policy-android/", log);
		Assert.Equal("Title", Application.loadedLevelName);
	}

	[Fact]
	public void FriendBookButtonPulsesEveryThreeSeconds()
	{
		StartGame(0);
		Transform button = null;
		List<float> pulses = new List<float>();
		bool grown = false;
		// The loop runs 7 * 30 = 210 frames. A pulse is counted once, at the first frame where the
		// x scale rises above 1.01. Two pulses are expected: the first between 3 and 3.2 seconds,
		// the second about 3 seconds later. The scale must be back at 1 when the loop ends.
		for (int i = 0; i < 7 * 30; i++)
		{
			Step();
			// The button may not exist in the first frames, so the lookup repeats until it is
			// found, and no pulse can be seen before that.
			if (button == null) button = Find("FriendBookButton")?.transform;
			bool now = button != null && button.localScale.x > 1.01f;
			if (now && !grown) pulses.Add(Time.time);
			grown = now;
		}
		Assert.Equal(2, pulses.Count);
		Assert.InRange(pulses[0], 3f, 3.2f);
		Assert.InRange(pulses[1] - pulses[0], 2.95f, 3.05f);
		Assert.Equal(1f, button.localScale.x, 3);
	}

	[Fact]
	public void EscapeOpensQuitPromptOnceAndOnlyConfirmQuitsAfterHiding()
	{
		StartGame();
		ForgetQuitRequest();

		// A second Escape hides the prompt it opened. Cancel hides the prompt within a second
		// without quitting. OK hides it at once, but QuitRequested turns true only after another
		// 0.6 seconds.
		Key(KeyCode.Escape);
		Assert.Equal(1, Manager.PopupManager.NumOfPopupOnTop());
		Assert.Equal("Quit the game?", Find<UILabel>("Message").text);
		Key(KeyCode.Escape);
		Assert.False(Manager.PopupManager.IsShowing);

		Key(KeyCode.Escape);
		Assert.Equal(1, Manager.PopupManager.NumOfPopupOnTop());
		Assert.True(Click("CancelButton"));
		Seconds(1f);
		Assert.False(Manager.PopupManager.IsShowing);
		Assert.False(Runtime.QuitRequested);

		Key(KeyCode.Escape);
		Assert.True(Click("OKButton"));
		Assert.False(Manager.PopupManager.IsShowing);
		Assert.False(Runtime.QuitRequested);
		Seconds(0.6f);
		Assert.True(Runtime.QuitRequested);
		AssertNoScriptErrors();
	}

	[Fact]
	public void LoadingScreenShowsProgressPercentAndHandsOver()
	{
		StartGame();
		Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.Option);
		Step();
		Assert.Equal("Loading", Application.loadedLevelName);
		UILabel progress = Find<UILabel>("ProgressText");
		List<int> shown = new List<int>();
		// While Loading is shown, each frame's label must be digits followed by a percent sign.
		// The parsed values must number at least two and never decrease: 0, 50, 100 passes, but
		// 50, 30 fails. Equal neighbours pass because OrderBy keeps them adjacent.
		for (int i = 0; i < 10 && Application.loadedLevelName == "Loading"; i++)
		{
			Assert.Matches("^\\d+%$", progress.text);
			shown.Add(int.Parse(progress.text.TrimEnd('%')));
			Step();
		}
		Assert.Equal("Option", Application.loadedLevelName);
		Assert.True(shown.Count >= 2);
		Assert.Equal(shown.OrderBy(p => p), shown);
	}

	[Fact]
	public void LocalisedLabelFollowsTheLanguage()
	{
		StartGame();
		UILabel label = Find("StartButton").transform.Find("Label").GetComponent<UILabel>();
		Assert.Equal("Start", label.text);

		Localization loc = Localization.instance;
		// A TextAsset of key = value lines is added as a second language named French. The label
		// must change its text and font as soon as currentLanguage is set, with no frame step
		// between, and switch back for English.
		TextAsset french = new TextAsset("txt_Start = Jouer\nfont_main = Fonts/Main");
		french.name = "French";
		loc.languages = new[] { loc.languages[0], french };
		loc.currentLanguage = "French";
		Assert.Equal("Jouer", label.text);
		Assert.Equal("font_main", label.font.name);

		loc.currentLanguage = "English";
		Assert.Equal("Start", label.text);
		AssertNoScriptErrors();
	}

	[Fact]
	public void MusicStartsWithSceneEffectsPlayByIndexAndSavedVolumeApplies()
	{
		StartGame();
		AudioSource[] sources = Find("Manager").GetComponents<AudioSource>();
		// The Manager object carries the two sources: index 0 is checked as music and index 1 as
		// effects.
		AudioSource music = sources[0], effects = sources[1];
		Assert.Equal("bgm_title", music.clip.name);
		Assert.True(music.isPlaying);
		Assert.Same(Find<SoundControl>("SoundControl"), Manager.Audio.SoundControl);

		Manager.Audio.SoundControl.PlaySFX(1);
		Assert.Equal("sfx_title_logo", effects.lastOneShot.name);
		Manager.Audio.SoundControl.PlayCommonSFX(SoundControl.CommonSFX.Warning);
		Assert.Equal("sfx_Warning", effects.lastOneShot.name);
		// An effect index with no clip plays nothing here, and the last one-shot stays the warning
		// clip.
		Manager.Audio.SoundControl.PlaySFX(5);
		Assert.Equal("sfx_Warning", effects.lastOneShot.name);
		Assert.Equal(1f, music.volume);

		// The saved volumes show on the sources only after Relaunch. The sources are fetched again
		// afterwards, and the music must still be playing.
		PlayerPrefs.SetFloat(AudioManager.KEY_MUSIC_VOLUME, 0.4f);
		PlayerPrefs.SetFloat(AudioManager.KEY_SFX_VOLUME, 0.5f);
		Relaunch();
		sources = Find("Manager").GetComponents<AudioSource>();
		Assert.Equal(0.4f, sources[0].volume, 3);
		Assert.Equal(0.5f, sources[1].volume, 3);
		Assert.True(sources[0].isPlaying);
	}

	[Fact]
	public void LogoBouncesPastItsSizeAndMascotPingPongsOverItsFrames()
	{
		StartGame(0);
		float largest = 0f;
		List<string> frames = new List<string>();
		// Over 60 frames the test keeps the largest logo x scale and records a mascot sprite name
		// only when it differs from the previous one. The logo must overshoot to between 1.15 and
		// 1.2, then settle at 1. The mascot must run 01, 02, 03, back down to 01, and up again.
		for (int i = 0; i < 60; i++)
		{
			Step();
			GameObject logo = Find("Logo"), mascot = Find("Mascot");
			if (logo == null) continue;
			largest = Math.Max(largest, logo.transform.localScale.x);
			string frame = mascot.GetComponent<UISprite>().spriteName;
			if (frames.Count == 0 || frames[frames.Count - 1] != frame) frames.Add(frame);
		}
		Assert.InRange(largest, 1.15f, 1.2001f);
		Assert.Equal(1f, Find("Logo").transform.localScale.x, 3);
		Assert.Equal(new[] { "mascot_01", "mascot_02", "mascot_03", "mascot_02", "mascot_01", "mascot_02" }, frames.Take(6));
	}
}
