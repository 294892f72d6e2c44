// Stands in for NGUI 2.x ActiveAnimation (plays a legacy Animation in a direction) and AnimationOrTween.Direction.
// Written from the game's callers.
using UnityEngine;

namespace AnimationOrTween
{
	public enum Direction { Forward }
}

public class ActiveAnimation : MonoBehaviour
{
	/// <summary>Plays anim (the stand-in's Animation has no clips, so the direction changes nothing); returns the
	/// ActiveAnimation that drives it (null without anim).</summary>
	public static ActiveAnimation Play(Animation anim, AnimationOrTween.Direction playDirection)
	{
		if (anim == null) return null;
		ActiveAnimation aa = anim.GetComponent<ActiveAnimation>();
		if (aa == null) aa = anim.gameObject.AddComponent<ActiveAnimation>();
		aa.enabled = true;
		anim.enabled = true;
		anim.Play();
		return aa;
	}
}
