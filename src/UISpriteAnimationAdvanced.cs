using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This script makes it easy to animate sprites. All the specified sprite's animations will be batched together.
/// </summary>

[AddComponentMenu("NGUI/UI/Sprite Animation Advanced")]
[RequireComponent(typeof(UISprite))]
public class UISpriteAnimationAdvanced : MonoBehaviour
{
	/// <summary>
	/// Normal runs first to last, Reverse runs last to first, PingPong runs there and back.
	/// </summary>
	public enum AnimationMode
	{
		Normal,
		Reverse,
		PingPong
	};

	public AnimationMode mode;
	private bool reverse = false;

	/// <summary>
	/// Number of frames in the animation specified.
	/// </summary>
	public int mFPS = 30;
	
	/// <summary>
	/// Common prefix shared by all animations.
	/// </summary>
	
	public string mPrefix = string.Empty;
	
	/// <summary>
	/// Whether the animation will loop.
	/// </summary>
	
	public bool loop = true;
	
	// Cached and saved values
	UISprite mSprite;
	/// <summary>
	/// Holds the time left over after frame steps, so frame timing does not drift with uneven frame
	/// times.
	/// </summary>
	float mDelta = 0f;
	int mIndex = 0;
	
	List<string> mSpriteNames = new List<string>();

	/// <summary>
	/// Number of frames in the animation.
	/// </summary>
	
	public int framesPerSecond { get { return mFPS; } set { mFPS = value; } }

	/// <summary>
	/// Common prefix shared by all the animations within this atlas.
	/// </summary>
	
	public string namePrefix { get { return mPrefix; } set { if (mPrefix != value) { mPrefix = value; RebuildSpriteList(); } } }
	

	// Use this for initialization
	void Start () { RebuildSpriteList(); }
	
	// Update is called once per frame
	void Update ()
	{
		// A single frame needs no animation. Edit mode is skipped so the asset is not changed in
		// the editor.
		if (mSpriteNames.Count > 1 && Application.isPlaying)
		{
			mDelta += Time.deltaTime;
			// mFPS of zero or less gives rate 0, which advances one frame on every Update.
			float rate = mFPS > 0f ? 1f / mFPS : 0f;

			if (rate < mDelta)
			{
				// With mFPS 30, rate ≈ 0.0333. A delta of 0.05 advances one frame and keeps
				// 0.0167. At most one frame is stepped per Update.
				mDelta = (rate > 0f) ? mDelta - rate : 0f;
				
				switch (mode)
				{
				case AnimationMode.Normal:
					if (++mIndex >= mSpriteNames.Count)
					{
						if (!loop) {
							mIndex = mSpriteNames.Count-1;
							enabled = false;
						} else {
							mIndex = 0;
						}
					}
					break;
					
				case AnimationMode.Reverse:
					if (--mIndex < 0)
					{
						if (!loop) {
							mIndex = 0;
							enabled = false;
						} else {
							mIndex = mSpriteNames.Count-1;
						}
					}
					break;
				
				case AnimationMode.PingPong:
					if (!reverse) {
						// The last frame is shown once and then direction flips, so the end frame
						// is not repeated.
						if (++mIndex >= mSpriteNames.Count) {
							mIndex = mSpriteNames.Count-2;
							reverse = !reverse;
						}
					}
					else {
						if (--mIndex <= 0) {
							// A non-looping ping-pong stops only after coming back to frame 0.
							if (!loop) {
								reverse = false;
								mIndex = 0;
								enabled = false;
							} else {
								reverse = !reverse;
								mIndex = 0;
							}
						}	
					}
					break;
				}
				
				mSprite.spriteName = mSpriteNames[mIndex];
				mSprite.MakePixelPerfect();
			}
		}
	}
	
	/// <summary>
	/// Rebuild the sprite list first.
	/// </summary>

	void RebuildSpriteList ()
	{
		if (mSprite == null) mSprite = GetComponent<UISprite>();
		mSpriteNames.Clear();
		
		if (mSprite != null && mSprite.atlas != null)
		{
			List<UIAtlas.Sprite> sprites = mSprite.atlas.spriteList;
			
			for (int i = 0, imax = sprites.Count; i < imax; ++i)
			{
				UIAtlas.Sprite sprite = sprites[i];
				
				if (string.IsNullOrEmpty(mPrefix) || sprite.name.StartsWith(mPrefix))
				{
					mSpriteNames.Add(sprite.name);
				}
			}
			// Sorted by name, so frame order follows naming such as "run01", "run02".
			mSpriteNames.Sort();
		}

		// Reverse begins on the last frame. On an empty list this gives -1.
		if (mode == AnimationMode.Reverse)
			mIndex = mSpriteNames.Count - 1;
		else 
			mIndex = 0;
	}
	
	public void Reset () { 
		reverse = false;
		if (mode == AnimationMode.Reverse)
			mIndex = mSpriteNames.Count - 1;
		else 
			mIndex = 0;
	}
	
	/// <summary>
	/// Always returns to frame 0, whatever the mode.
	/// </summary>
	public void Stop() {
		if (mSpriteNames.Count > 1 && Application.isPlaying) {
			reverse = false;
			enabled = false;
			mIndex = 0;
			mSprite.spriteName = mSpriteNames[0];
			mSprite.MakePixelPerfect(); 
		}
	}

	/// <summary>
	/// Reset to the first frame of the animation and resume playback.
	/// </summary>

	public void Play (bool reset) {
		// Without reset, playback resumes from the current frame and direction.
		if (reset) Reset();
		enabled = true;
	}
}
