using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the game tests: each test gets its own PlayerPrefs file and an empty engine
/// (Runtime.Reset), with host/'s scenes and prefabs registered. StartGame runs InitScene as the
/// player's start does, without stopping on the piracy check's quit request.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string PrefsFile;

	protected GameTest()
	{
		PrefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
		PlayerPrefs.FilePath = PrefsFile;
		Runtime.Reset();
		HostApp.Boot();
	}

	public virtual void Dispose()
	{
		Runtime.Reset();
		if (File.Exists(PrefsFile)) File.Delete(PrefsFile);
	}

	/// <summary>
	/// InitScene (the Manager, first-launch profiles, the title scene asked for), then a few frames.
	/// </summary>
	protected void StartGame(int frames = 3)
	{
		HostApp.Start();
		Step(frames);
	}

	/// <summary>
	/// A new launch on the same PlayerPrefs file: everything destroyed, InitScene again.
	/// </summary>
	protected void Relaunch(int frames = 3)
	{
		Runtime.Reset();
		StartGame(frames);
	}

	/// <summary>
	/// Loads a scene now (the Manager, if not there yet, comes from its prefab) and runs a frame, so
	/// the scene's Start has run.
	/// </summary>
	protected void Load(Scene scene, int frames = 1)
	{
		Load(scene.ToString(), frames);
	}

	protected void Load(string scene, int frames = 1)
	{
		Runtime.LoadScene(scene);
		Step(frames);
	}

	protected void Step(int frames = 1)
	{
		Runtime.Frames(frames);
	}

	protected void Seconds(float seconds)
	{
		Runtime.Seconds(seconds);
	}

	/// <summary>
	/// Frames until done holds, at most that many; fails if it never does.
	/// </summary>
	protected void StepUntil(Func<bool> done, int frames = 200)
	{
		for (int i = 0; i < frames && !done(); i++) Step();
		Assert.True(done());
	}

	/// <summary>
	/// Steps until the level after the hero profile screen and the loading screen is in (at most
	/// 30 frames) and returns its name.
	/// </summary>
	protected string Arrive()
	{
		for (int i = 0; i < 30 && (Application.loadedLevelName == "Loading" || Application.loadedLevelName == "UserProfile"); i++) Step();
		return Application.loadedLevelName;
	}

	protected void StepUntilScene(Scene scene, int frames = 200)
	{
		for (int i = 0; i < frames && Application.loadedLevelName != scene.ToString(); i++) Step();
		Assert.Equal(scene.ToString(), Application.loadedLevelName);
	}

	/// <summary>
	/// A tap on the active object of that name (false: none there, inactive, or collider off), then
	/// a frame.
	/// </summary>
	protected bool Click(string name)
	{
		bool done = HostApp.Click(name);
		Step();
		return done;
	}

	protected bool Click(GameObject go)
	{
		bool done = HostApp.Click(go);
		Step();
		return done;
	}

	/// <summary>
	/// Fails with the first exception a script threw during the frames so far (the engine logs and
	/// goes on, as Unity does).
	/// </summary>
	protected static void AssertNoScriptErrors()
	{
		if (Runtime.Exceptions.Count > 0) throw new Exception("A script threw", Runtime.Exceptions[0]);
	}

	/// <summary>
	/// The selected profile.
	/// </summary>
	protected static UserProfile P { get { return Manager.UserProfileManager.GetSelectedProfile(); } }

	/// <summary>
	/// The popups shown now, bottom first, by the PopupType name they were shown for.
	/// </summary>
	protected static string[] Popups()
	{
		return Manager.PopupManager.GetComponentsInChildren<PopupController>().Select(p => p.name.Replace("(Clone)", "")).ToArray();
	}

	/// <summary>
	/// The battle scene's "GameCore" and what it carries.
	/// </summary>
	protected static GameObject Core { get { return GameObject.Find("GameCore"); } }
	protected static UnitManager Units { get { return Core.GetComponent<UnitManager>(); } }
	protected static LevelManager Level { get { return Core.GetComponent<LevelManager>(); } }
	protected static MPGenerator MP { get { return Core.GetComponent<MPGenerator>(); } }

	/// <summary>
	/// What Debug.Log (and anything else on the console) writes while the action runs.
	/// </summary>
	protected static string Log(Action action)
	{
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try { action(); }
		finally { Console.SetOut(console); }
		return log.ToString();
	}

	protected GameObject Find(string name)
	{
		return HostApp.Find(name);
	}

	/// <summary>
	/// The component on the active object of that name.
	/// </summary>
	protected T Find<T>(string name) where T : Component
	{
		GameObject go = Find(name);
		return go == null ? null : go.GetComponent<T>();
	}

	/// <summary>
	/// A key press: down in the next frame, up in the frame after.
	/// </summary>
	protected void Key(KeyCode key)
	{
		Runtime.PressKey(key);
		Step(2);
	}
}
