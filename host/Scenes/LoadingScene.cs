using UnityEngine;
using static SceneKit;

namespace Host.Scenes
{
	/// <summary>
	/// The loading screen that SceneManager.LoadSceneWithLoadingScreen passes through: what
	/// src/Loading.cs binds (a random icon from a sprite collection, the progress label).
	/// </summary>
	public static class LoadingScene
	{
		public static void Register()
		{
			Runtime.RegisterScene(SceneManager.LOADING_SCENE, Build);
		}

		static void Build()
		{
			GameObject root = new GameObject("Loading");
			Loading loading = root.AddComponent<Loading>();

			tk2dSpriteCollectionData icons = Child(root, "LoadingIcons").AddComponent<tk2dSpriteCollectionData>();
			icons.spriteNames.AddRange(new[] { "loading_icon_1", "loading_icon_2", "loading_icon_3" });
			tk2dSprite icon = Child(root, "RandomIcon").AddComponent<tk2dSprite>();
			icon.collection = icons;

			HostApp.Set(loading, "randomIcon", icon);
			HostApp.Set(loading, "progressText", Child(root, "ProgressText").AddComponent<UILabel>());
		}
	}
}
