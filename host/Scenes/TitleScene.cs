using UnityEngine;
using static SceneKit;

namespace Host.Scenes
{
	/// <summary>
	/// Title: what src/TitleEventListener.cs binds (the scene's SoundControl, the intro clip, the
	/// menu buttons with their UIButtonEventDispatcher, the friend-book button's TweenScale, which
	/// hands back to FinishFriendBookAnim when it has grown), the buttons' UIEnhancedImageButton
	/// states, the logo popping in with TweenScaleWithBounce, the menu sliding in with
	/// TweenPositionwithBounce, the mascot's UISpriteAnimationAdvanced, and the start button's label
	/// localised through UIEnhancedLocalize. The advert button stays hidden: no script fills the
	/// banner it would show. The quit prompt is the message popup (InitScene), answered through
	/// ButtonTransponder.
	/// </summary>
	public static class TitleScene
	{
		/// <summary>Resources path of the labels' font; English.txt maps the font's name "font_main" to it.</summary>
		public const string FontPath = "Fonts/Main";
		public const string FontName = "font_main";

		public static void Register()
		{
			Runtime.RegisterScene(Scene.Title.ToString(), Build);
			Runtime.RegisterPrefab(FontPath, () => new GameObject(FontName, typeof(UIFont)));
		}

		static void Build()
		{
			GameObject root = new GameObject("Title");
			TitleEventListener listener = Child(root, "TitleEventListener").AddComponent<TitleEventListener>();
			HostApp.Set(listener, "soundControl", BuildSoundControl(root, "bgm_title", "sfx_title_start", "sfx_title_logo"));
			HostApp.Set(listener, "introSFX", new AudioClip("sfx_intro"));

			TweenScaleWithBounce logo = Child(root, "Logo").AddComponent<TweenScaleWithBounce>();
			logo.gameObject.AddComponent<UISprite>().spriteName = "title_logo";
			logo.from = Vector3.zero;
			logo.to = Vector3.one;
			logo.duration = 1f;
			logo.bounceVolume = 0.2f;
			logo.transform.localScale = Vector3.zero;

			GameObject mascot = Child(root, "Mascot");
			UIAtlas atlas = Child(root, "TitleAtlas").AddComponent<UIAtlas>();
			foreach (string frame in new[] { "mascot_03", "mascot_01", "mascot_02", "logo_bg" })
				atlas.spriteList.Add(new UIAtlas.Sprite { name = frame });
			UISprite mascotSprite = mascot.AddComponent<UISprite>();
			mascotSprite.atlas = atlas;
			mascotSprite.spriteName = "mascot_01";
			UISpriteAnimationAdvanced animation = mascot.AddComponent<UISpriteAnimationAdvanced>();
			animation.mode = UISpriteAnimationAdvanced.AnimationMode.PingPong;
			animation.mFPS = 10;
			animation.mPrefix = "mascot_";

			GameObject menu = Child(root, "Menu");
			TweenPositionwithBounce slide = menu.AddComponent<TweenPositionwithBounce>();
			slide.from = new Vector3(0f, -400f, 0f);
			slide.to = Vector3.zero;
			slide.duration = 0.6f;
			slide.bounceVolume = 0.1f;
			menu.transform.localPosition = slide.from;

			GameObject start = Button(menu, "StartButton", "btn_start");
			UILabel startLabel = Child(start, "Label").AddComponent<UILabel>();
			startLabel.font = Child(root, FontName).AddComponent<UIFont>();
			UIEnhancedLocalize localize = startLabel.gameObject.AddComponent<UIEnhancedLocalize>();
			localize.textKey = "txt_Start";
			localize.lblSize = new[] { 1 };
			HostApp.Set(listener, "startBt", start);
			HostApp.Set(listener, "optionBt", Button(menu, "OptionButton", "btn_option"));
			HostApp.Set(listener, "moregameBt", Button(menu, "MoreGameButton", "btn_moregame"));
			HostApp.Set(listener, "likeBt", Button(menu, "LikeButton", "btn_like"));
			HostApp.Set(listener, "privacyBt", Button(menu, "PrivacyButton", "btn_privacy"));
			GameObject adv = Child(menu, "AdvButton");
			adv.SetActive(false);
			HostApp.Set(listener, "advBt", adv);

			GameObject friendBook = Button(menu, "FriendBookButton", "btn_friendbook");
			TweenScale pulse = friendBook.AddComponent<TweenScale>();
			pulse.from = Vector3.one;
			pulse.to = new Vector3(1.2f, 1.2f, 1f);
			pulse.duration = 0.25f;
			pulse.eventReceiver = listener.gameObject;
			pulse.callWhenFinished = "FinishFriendBookAnim";
			pulse.enabled = false;
			HostApp.Set(listener, "frdBookBt", friendBook);
			HostApp.Set(listener, "frdBookBtTween", pulse);
		}

		/// <summary>
		/// A menu button: collider, UIButtonEventDispatcher, and UIEnhancedImageButton swapping the
		/// sprite of its child "Background" (&lt;sprite&gt;, &lt;sprite&gt;_hover, _pressed, _disabled).
		/// </summary>
		static GameObject Button(GameObject parent, string name, string sprite)
		{
			GameObject button = SceneKit.Button(parent, name);
			button.AddComponent<UIButtonEventDispatcher>();
			UIEnhancedImageButton image = button.AddComponent<UIEnhancedImageButton>();
			image.target = Child(button, "Background").AddComponent<UISprite>();
			image.normalSprite = sprite;
			image.hoverSprite = sprite + "_hover";
			image.pressedSprite = sprite + "_pressed";
			image.disabledSprite = sprite + "_disabled";
			return button;
		}
	}
}
