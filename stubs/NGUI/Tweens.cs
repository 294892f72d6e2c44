// Stands in for NGUI 2.x tweens: UITweener and TweenPosition, TweenScale, TweenColor, TweenAlpha, TweenRotation.
// Written from the game's callers (and the game's own subclasses TweenWithBounce, TweenScaleWithBounce,
// TweenPositionwithBounce, which override OnUpdate). A tween runs while enabled: each Update moves its factor from 0
// to 1 (or back, when played in reverse) over `duration` seconds of real time, as NGUI's tweens ignore the time scale
// (so popups still animate while the game is paused), and applies its value. A Once tween that reaches its end
// disables itself, then sends `callWhenFinished` to `eventReceiver` (SendMessage, receiver not required).
using System;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, PingPong }

	public Style style = Style.Once;
	public float duration = 1f;
	public GameObject eventReceiver;
	public string callWhenFinished;

	float mFactor = 0f;
	float mDirection = 1f;

	protected void Update()
	{
		float delta = Time.unscaledDeltaTime;
		mFactor += (duration > 0f ? delta / duration : 1f) * mDirection;
		bool finished = false;
		if (style == Style.PingPong)
		{
			if (mFactor > 1f) { mFactor = 2f - mFactor; mDirection = -mDirection; }
			else if (mFactor < 0f) { mFactor = -mFactor; mDirection = -mDirection; }
			mFactor = Math.Clamp(mFactor, 0f, 1f);
		}
		else if (mDirection > 0f ? mFactor >= 1f : mFactor <= 0f)
		{
			mFactor = Math.Clamp(mFactor, 0f, 1f);
			finished = true;
		}

		OnUpdate(mFactor, finished);

		if (finished)
		{
			// Disabled before the message, so the receiver may set the tween up again and re-enable it.
			enabled = false;
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>Applies the tween's value at factor (0 = from, 1 = to).</summary>
	protected virtual void OnUpdate(float factor, bool isFinished)
	{
	}

	/// <summary>Rewinds to the start of the current direction; the next Update runs the tween on from there.</summary>
	public void Reset()
	{
		mFactor = mDirection < 0f ? 1f : 0f;
	}

	/// <summary>Runs the tween towards `to` (forward) or back towards `from`, from where it is now.</summary>
	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}

	/// <summary>The T on go (added when missing), set to run once forward from the start over duration.</summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.duration = duration;
		comp.style = Style.Once;
		comp.eventReceiver = null;
		comp.callWhenFinished = null;
		comp.mDirection = 1f;
		comp.Reset();
		comp.enabled = true;
		return comp;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 position { get { return transform.localPosition; } set { transform.localPosition = value; } }

	protected override void OnUpdate(float factor, bool isFinished)
	{
		position = from * (1f - factor) + to * factor;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 scale { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void OnUpdate(float factor, bool isFinished)
	{
		scale = from * (1f - factor) + to * factor;
	}
}

public class TweenRotation : UITweener
{
	/// <summary>Euler angles, in degrees.</summary>
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localEulerAngles = from * (1f - factor) + to * factor;
	}
}

/// <summary>Tweens the colour of the object's widget.</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null) widget.color = Color.Lerp(from, to, factor);
	}
}

/// <summary>Tweens the alpha of the object's widget.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null)
		{
			Color c = widget.color;
			widget.color = new Color(c.r, c.g, c.b, Mathf.Lerp(from, to, factor));
		}
	}
}
