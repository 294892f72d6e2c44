using UnityEngine;

/// <summary>
/// The battle's clock on the "Timer" object: counts scaled seconds while running, up to the stage's
/// time limit when it has one (0 = none).
/// </summary>
public class GameTimer : MonoBehaviour
{
	private float timeLimit;
	private float ellapsedTime;
	private bool running;

	public float TimeLimit
	{
		get { return timeLimit; }
		set { timeLimit = value; }
	}

	public float EllapsedTime
	{
		get { return ellapsedTime; }
		set { ellapsedTime = value; }
	}

	/// <summary>Time left (with a limit) or time passed (without), as m:ss.</summary>
	public string FormatTime
	{
		get
		{
			float t = timeLimit > 0 ? Mathf.Max(0f, timeLimit - ellapsedTime) : ellapsedTime;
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
		return timeLimit > 0 && ellapsedTime >= timeLimit;
	}

	public float GetTimeBaseOnSecond()
	{
		return ellapsedTime;
	}

	public void Update()
	{
		if (running)
			ellapsedTime += Time.deltaTime;
	}
}
