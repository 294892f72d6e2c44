using UnityEngine;

/// <summary>
/// The battle's clock on the "Timer" object: counts scaled seconds while running, up to the stage's
/// time limit when it has one (0 = none).
/// </summary>
public class GameTimer : MonoBehaviour
{
	private float timeLimit;
	private float elapsedTime;
	private bool running;

	public float TimeLimit
	{
		get { return timeLimit; }
		set { timeLimit = value; }
	}

	public float EllapsedTime
	{
		get { return elapsedTime; }
		set { elapsedTime = value; }
	}

	/// <summary>Time left (with a limit) or time passed (without), as m:ss.</summary>
	public string FormatTime
	{
		get
		{
			float t = timeLimit > 0 ? Mathf.Max(0f, timeLimit - elapsedTime) : elapsedTime;
			int seconds = Mathf.CeilToInt(t);
			return (seconds / 60) + ":" + (seconds % 60).ToString("00");
		}
	}

	public void StartTimer()
	{
		running = true;
	}

	public void StopTimer()
	{
		running = false;
	}

	public bool IsTimeUp()
	{
		return timeLimit > 0 && elapsedTime >= timeLimit;
	}

	public float GetTimeBaseOnSecond()
	{
		return elapsedTime;
	}

	public void Update()
	{
		if (running)
			elapsedTime += Time.deltaTime;
	}
}
