using UnityEngine;
using static SceneKit;

namespace Host.Scenes
{
	/// <summary>
	/// Ending, after the last stage is won: EndingPanel with the "EndingMessage" label and the hero
	/// pictures "Hero1".."Hero3" (a Renderer each), and "ContinueButton", which goes on to the map.
	/// </summary>
	public static class EndingScene
	{
		public static void Register()
		{
			Runtime.RegisterScene(Scene.Ending.ToString(), Build);
		}

		static void Build()
		{
			GameObject root = new GameObject("Ending");
			EndingPanel panel = root.AddComponent<EndingPanel>();
			HostApp.Set(panel, "endingMessage", Child(root, "EndingMessage").AddComponent<UILabel>());
			GameObject[] heroes = new GameObject[3];
			for (int i = 0; i < heroes.Length; i++)
			{
				heroes[i] = Child(root, "Hero" + (i + 1));
				heroes[i].AddComponent<Renderer>();
			}
			HostApp.Set(panel, "heroSprite", heroes);
			Button(root, "ContinueButton").AddComponent<ContinueButton>();
		}
	}
}
