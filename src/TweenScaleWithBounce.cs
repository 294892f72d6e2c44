using UnityEngine;

/// <summary>
/// Tween the object's scale.
/// </summary>

[AddComponentMenu("NGUI/Tween/Scale With Bounce")]
public class TweenScaleWithBounce : UITweener
{
	/// <summary>
	/// Tween's starting value.
	/// </summary>
	
	public Vector3 from = Vector3.one;
	
	/// <summary>
	/// Tween's target value.
	/// </summary>
	
	public Vector3 to = Vector3.one;
	
	/// <summary>
	/// If 'true', the table will be updated after the tween completes.
	/// </summary>
	
	public bool updateTable = false;
	
	Transform mTrans;
	UITable mTable;

	/// <summary>
	/// Same as in TweenWithBounce. This class derives from UITweener directly, so it declares them
	/// itself.
	/// </summary>
	public float bounceVolume;
	public bool reverseTween = false;

	/// <summary>
	/// Cache the transform.
	/// </summary>
	
	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }
	
	/// <summary>
	/// Tween's current value.
	/// </summary>
	
	public Vector3 scale { get { return cachedTransform.localScale; } set { cachedTransform.localScale = value; } }
	

	protected override void OnUpdate (float factor, bool isFinished)
	{
		float bounceFactor = factor;
		
		if (reverseTween) {
			bounceFactor = 1f-factor;
		}
		
		float f = 0f;
		if (bounceFactor < 1f - bounceVolume)
		{
			// Same curve as the position tween. With bounceVolume 0.2, the scale reaches from +
			// 1.2(to−from) at t = 0.8 and settles at 'to' at t = 1.
			f = bounceFactor / ((1f-bounceVolume)/(1f+bounceVolume));
		}
		else
		{
			f = bounceFactor + 2f*(1f-bounceFactor);
		}
		
		cachedTransform.localScale= from * (1f - f) + to * f;

		if (updateTable)
		{
			if (mTable == null)
			{
				mTable = NGUITools.FindInParents<UITable>(gameObject);
				// With no parent table the flag is cleared, so the lookup is not repeated every
				// frame.
				if (mTable == null) { updateTable = false; return; }
			}
			// Requested on every update, not only at the end, so the table layout follows the
			// scale as it grows.
			mTable.repositionNow = true;
		}
	}
	
	/// <summary>
	/// Adds a plain TweenScale, not the bouncing type.
	/// </summary>
	static public TweenScale Begin (GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = UITweener.Begin<TweenScale>(go, duration);
		comp.from = comp.scale;
		comp.to = scale;
		return comp;
	}
}
