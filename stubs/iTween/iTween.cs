// Stands in for iTween (ValueTo, Hash, Stop and the LoopType/EaseType names the game uses). Written from the game's
// callers. ValueTo adds an iTween component to the target, which moves a number from "from" to "to" over "time"
// seconds (scaled game time; "speed" in units per second instead of "time" when given) and each frame sends the value
// to the target's "onupdate" method; at the end (looptype none) it sends "oncomplete" and removes itself. With
// looptype pingPong it runs back and forth until stopped. Argument names are matched without regard to case.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum LoopType { none, pingPong }
	public enum EaseType { linear }

	float mFrom, mTo, mTime, mElapsed;
	LoopType mLoop;
	string mOnUpdate, mOnComplete;
	bool mStopped;

	/// <summary>Pairs of name, value into a table.</summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	/// <summary>Animates a number from args "from" to "to" (see the top of this file).</summary>
	public static void ValueTo(GameObject target, Hashtable args)
	{
		Hashtable a = new Hashtable();
		foreach (DictionaryEntry e in args) a[e.Key.ToString().ToLowerInvariant()] = e.Value;

		iTween tween = target.AddComponent<iTween>();
		tween.mFrom = Convert.ToSingle(a["from"]);
		tween.mTo = Convert.ToSingle(a["to"]);
		tween.mTime = a.Contains("time") ? Convert.ToSingle(a["time"]) : 1f;
		if (a.Contains("speed")) tween.mTime = Math.Abs(tween.mTo - tween.mFrom) / Convert.ToSingle(a["speed"]);
		tween.mLoop = a["looptype"] is LoopType ? (LoopType)a["looptype"] : LoopType.none;
		tween.mOnUpdate = a["onupdate"] as string;
		tween.mOnComplete = a["oncomplete"] as string;
	}

	/// <summary>Stops and removes every iTween on target, without further callbacks.</summary>
	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			tween.mStopped = true;
			Destroy(tween);
		}
	}

	void Update()
	{
		if (mStopped) return;
		mElapsed += Time.deltaTime;
		if (mElapsed >= mTime)
		{
			if (mLoop == LoopType.pingPong && mTime > 0f)
			{
				while (mElapsed >= mTime)
				{
					mElapsed -= mTime;
					float swap = mFrom; mFrom = mTo; mTo = swap;
				}
			}
			else
			{
				mStopped = true;
				Send(mOnUpdate, mTo);
				Send(mOnComplete, null);
				Destroy(this);
				return;
			}
		}
		Send(mOnUpdate, mFrom + (mTo - mFrom) * (mElapsed / mTime));
	}

	void Send(string method, object value)
	{
		if (!string.IsNullOrEmpty(method)) gameObject.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
	}
}
