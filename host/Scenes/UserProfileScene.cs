using UnityEngine;
using static SceneKit;

namespace Host.Scenes
{
	/// <summary>
	/// UserProfile, the hero profile screen: what src/UserProfilePanel.cs binds (the three hero
	/// images with their TweenPosition, the arrows with UIButtonEventDispatcher, description, level
	/// and name, the rows of three status icons for hp, attack and range), a SelectHeroButton per
	/// hero, the coin and gem counters (CoinInfo), and the back, continue and reset buttons, which do
	/// their work through BackButton, ContinueButton and ResetButton (the panel holds them too, but
	/// finds no UIButtonEventDispatcher on them, so a tap acts once).
	/// </summary>
	public static class UserProfileScene
	{
		static readonly string[] StatusRows = { "HpStatus", "AttackStatus", "RangeStatus" };

		public static void Register()
		{
			Runtime.RegisterScene(Scene.UserProfile.ToString(), Build);
		}

		/// <summary>
		/// A tappable child with its "Background" sprite.
		/// </summary>
		static GameObject BackedButton(GameObject parent, string name)
		{
			GameObject button = Button(parent, name);
			Child(button, "Background").AddComponent<UISprite>();
			return button;
		}

		static void Build()
		{
			GameObject root = new GameObject("UserProfile");
			GameObject panelObject = Child(root, "UserProfilePanel");
			UserProfilePanel panel = panelObject.AddComponent<UserProfilePanel>();

			tk2dSprite[] heroes = new tk2dSprite[3];
			for (int i = 0; i < heroes.Length; i++)
			{
				heroes[i] = Child(panelObject, "HeroImage" + (i + 1)).AddComponent<tk2dSprite>();
				heroes[i].transform.localPosition = new Vector3(i == 0 ? 0f : (i == 1 ? 250f : -250f), 0f, 0f);
				heroes[i].gameObject.AddComponent<TweenPosition>().duration = 0.3f;

				GameObject select = BackedButton(panelObject, "Hero" + (i + 1) + "Button");
				SelectHeroButton selectButton = select.AddComponent<SelectHeroButton>();
				selectButton.summonIndex = i;
				selectButton.userProfilePanel = panel;
				selectButton.GlowImage = Child(select, "Glow").AddComponent<UISprite>();
			}
			HostApp.Set(panel, "heroImages", heroes);

			GameObject back = BackedButton(panelObject, "BackButton");
			back.AddComponent<BackButton>();
			GameObject next = BackedButton(panelObject, "ContinueButton");
			next.AddComponent<ContinueButton>();
			GameObject reset = BackedButton(panelObject, "ResetButton");
			HostApp.Set(reset.AddComponent<ResetButton>(), "userProfielPanel", panel);
			GameObject left = BackedButton(panelObject, "LeftArrow");
			left.AddComponent<UIButtonEventDispatcher>();
			GameObject right = BackedButton(panelObject, "RightArrow");
			right.AddComponent<UIButtonEventDispatcher>();
			HostApp.Set(panel, "backButton", back);
			HostApp.Set(panel, "continueButton", next);
			HostApp.Set(panel, "resetButton", reset);
			HostApp.Set(panel, "leftButton", left);
			HostApp.Set(panel, "rightButton", right);

			HostApp.Set(panel, "heroDesc", Child(panelObject, "HeroDesc").AddComponent<UILabel>());
			HostApp.Set(panel, "heroInfo", Child(panelObject, "HeroInfo").AddComponent<UILabel>());
			HostApp.Set(panel, "heroNameSp", Child(panelObject, "HeroName").AddComponent<UISprite>());
			GameObject[] rows = new GameObject[StatusRows.Length];
			for (int i = 0; i < rows.Length; i++)
			{
				rows[i] = Child(panelObject, StatusRows[i]);
				for (int j = 0; j < 3; j++)
					Child(rows[i], "Icon" + (j + 1)).AddComponent<UISprite>().spriteName = "cookie_small";
			}
			HostApp.Set(panel, "statusSpriteObject", rows);

			Counters(root);
		}
	}
}
