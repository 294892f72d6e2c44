using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Loads the game's scenes by their Scene name, directly or through the "Loading" scene (which
/// calls LoadNextScene to load the remembered target asynchronously), keeps the scenes visited
/// before for OnClickBack, decides where OnClickContinue leads from each scene, and hands every
/// scene that has loaded to M3Wrapper.LoadAdsWithScene.
/// </summary>
public class SceneManager : MonoBehaviour {
	public const string LOADING_SCENE = "Loading";

	private Scene currentScene = Scene.Title;
	private Scene targetScene;
	private AsyncOperation asyncLoad;
	private string loadedLevel;
	private List<Scene> history = new List<Scene>();

	/// <summary>
	/// The Scene loaded now; while a non-Scene level (InitScene, Loading) is up, the one before.
	/// </summary>
	public Scene CurrentScene {
		get {
			Scene scene;
			if (IsScene(Application.loadedLevelName, out scene)) {
				currentScene = scene;
			}
			return currentScene;
		}
	}

	public bool IsAsync {
		get { return asyncLoad != null && !asyncLoad.isDone; }
	}

	public float LoadProgress {
		get { return asyncLoad == null ? 0f : asyncLoad.progress; }
	}

	/// <summary>
	/// Once a new level is in (or, first, the one this manager started in), a Scene level becomes
	/// the current scene and goes to M3Wrapper for its ads and messages.
	/// </summary>
	void Update() {
		if (loadedLevel == Application.loadedLevelName) return;
		loadedLevel = Application.loadedLevelName;
		if (asyncLoad != null && asyncLoad.isDone) asyncLoad = null;

		Scene scene;
		if (IsScene(loadedLevel, out scene)) {
			currentScene = scene;
			Manager.M3Wrapper.LoadAdsWithScene(scene);
		}
	}

	public void LoadScene(Scene scene) {
		Remember(scene);
		Application.LoadLevel(scene.ToString());
	}

	public void LoadSceneWithLoadingScreen(Scene scene) {
		Remember(scene);
		targetScene = scene;
		Application.LoadLevel(LOADING_SCENE);
	}

	/// <summary>
	/// Called by the loading screen: loads the remembered target in the background.
	/// </summary>
	public void LoadNextScene() {
		asyncLoad = Application.LoadLevelAsync(targetScene.ToString());
	}

	/// <summary>
	/// Goes back to the scene visited before this one (none before the first one).
	/// </summary>
	public void OnClickBack() {
		if (history.Count == 0) return;
		targetScene = history[history.Count - 1];
		history.RemoveAt(history.Count - 1);
		Application.LoadLevel(LOADING_SCENE);
	}

	/// <summary>
	/// Title, the hero profile, the hero's opening battle until its tutorial is passed (else the
	/// world map), the upgrade menu, the selection menu, then the battle; the lobby leads to the
	/// selection menu, the opening battle and the ending back to the map.
	/// </summary>
	public void OnClickContinue() {
		switch (CurrentScene) {
		case Scene.Title:
			LoadSceneWithLoadingScreen(Scene.UserProfile);
			break;
		case Scene.UserProfile:
			LoadSceneWithLoadingScreen(OpeningOrMap());
			break;
		case Scene.MapSelection:
			LoadSceneWithLoadingScreen(Scene.UpgradeMenu);
			break;
		case Scene.UpgradeMenu:
		case Scene.Lobby:
			LoadSceneWithLoadingScreen(Scene.SelectionMenu);
			break;
		case Scene.SelectionMenu:
			LoadSceneWithLoadingScreen(Scene.GamePlay);
			break;
		case Scene.OP_Hero1:
		case Scene.OP_Hero2:
		case Scene.OP_Hero3:
		case Scene.Ending:
			LoadSceneWithLoadingScreen(Scene.MapSelection);
			break;
		}
	}

	private Scene OpeningOrMap() {
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		if (!profile.isPassedTutorial) {
			switch (Manager.UserProfileManager.GetSelectedHero()) {
			case "Hero1": return Scene.OP_Hero1;
			case "Hero2": return Scene.OP_Hero2;
			case "Hero3": return Scene.OP_Hero3;
			}
		}
		return Scene.MapSelection;
	}

	/// <summary>
	/// The scene left is kept for OnClickBack (a battle or the ending is never gone back to, so the
	/// map after the opening battle goes back to the hero profile); going to a scene visited before
	/// drops what came after it, so back never leads forward again.
	/// </summary>
	private void Remember(Scene next) {
		int index = history.IndexOf(next);
		if (index >= 0) {
			history.RemoveRange(index, history.Count - index);
			return;
		}
		Scene scene;
		if (IsScene(Application.loadedLevelName, out scene) && scene != next && (scene < Scene.GamePlay || scene > Scene.OP_Hero3)) {
			history.Add(scene);
		}
	}

	private static bool IsScene(string level, out Scene scene) {
		return Enum.TryParse(level, out scene) && Enum.IsDefined(typeof(Scene), scene);
	}
}
