using UnityEngine;

/// <summary>
/// Tween the object's position.
/// </summary>

[AddComponentMenu("NGUI/Tween/Position With Bounce")]
public class TweenPositionwithBounce : TweenWithBounce
{
	/// <summary>
	/// Tween's starting value.
	/// </summary>
	
	public Vector3 from;
	
	/// <summary>
	/// Tween's target value.
	/// </summary>
	
	public Vector3 to;
	
	Transform mTrans;
	
	/// <summary>
	/// Cache the transform.
	/// </summary>
	
	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }
	
	/// <summary>
	/// Tween's current value.
	/// </summary>
	
	public Vector3 position { get { return cachedTransform.localPosition; } set { cachedTransform.localPosition = value; } }

	protected override void OnUpdate (float factor, bool isFinished)
	{
		float bounceFactor = factor;

		if (reverseTween) {
			// Mirrors the factor, so the overshoot happens at the start of the timeline instead.
			bounceFactor = 1f-factor;
		}

		float f = 0f;
		// Example with bounceVolume 0.1: below 0.9, f = t / (0.9/1.1), so t = 0.9 gives f = 1.1
		// (10% overshoot). After that f = t + 2(1−t), falling to 1 at t = 1.
		if (bounceFactor < 1f - bounceVolume)
		{
			f = bounceFactor / ((1f-bounceVolume)/(1f+bounceVolume));
		}
		else
		{
			f = bounceFactor + 2f*(1f-bounceFactor);
		}

		// An f above 1 extrapolates past 'to' along the from→to line.
		cachedTransform.localPosition = from * (1f - f) + to * f;
	}

	/// <summary>
	/// Returns and adds a plain TweenPosition, not this bouncing type.
	/// </summary>
	static public TweenPosition Begin (GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = UITweener.Begin<TweenPosition>(go, duration);
		comp.from = comp.position;
		comp.to = pos;
		return comp;
	}
}
