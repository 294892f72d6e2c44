using UnityEngine;
using static SceneKit;

namespace Host.Scenes
{
	/// <summary>
	/// Option: all that src/ gives this scene, a back button (BackButton, its background sprite).
	/// </summary>
	public static class OptionScene
	{
		public static void Register()
		{
			Runtime.RegisterScene(Scene.Option.ToString(), Build);
		}

		static void Build()
		{
			GameObject root = new GameObject("Option");
			GameObject back = Button(root, "BackButton");
			back.AddComponent<BackButton>();
			Child(back, "Background").AddComponent<UISprite>().spriteName = "btn_back";
		}
	}
}
