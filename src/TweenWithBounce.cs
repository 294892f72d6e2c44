using UnityEngine;

/// <summary>
/// Base class for tweening operations with a bounce.
/// </summary>
public abstract class TweenWithBounce : UITweener
{
	public float bounceVolume;
	public bool reverseTween = false;
	/// <summary>
	/// Subclasses map the tween factor through a curve that overshoots by bounceVolume.
	/// </summary>
	protected abstract override void OnUpdate(float factor, bool isFinished);
}
