using System;
using UnityEngine;

/// <summary>
/// Named timers kept across runs: each key holds a time stamp on the wall clock, in PlayerPrefs. The clock is the wall
/// time at start plus Time.realtimeSinceStartup, which goes on while the app is paused. Every second of game time
/// OnTimeManagerUpdated is raised, so on-screen timers can refresh.
/// </summary>
public class TimeManager : HMSingleton<TimeManager>
{
	const string kTimeStampPrefsPrefix = "TimeStamp_";

	public static event Action<MonoBehaviour> OnTimeManagerUpdated;

	static long _startTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

	float _secondPassed;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		_startTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - (long)Time.realtimeSinceStartup;
	}

	void Update()
	{
		_secondPassed += Time.deltaTime;
		if (_secondPassed >= 1f)
		{
			_secondPassed %= 1f;
			if (OnTimeManagerUpdated != null)
			{
				OnTimeManagerUpdated(this);
			}
		}
	}

	/// <summary>
	/// Seconds left until interval seconds have passed since the key's time stamp; 0 once they have, or when the
	/// key has no time stamp yet.
	/// </summary>
	public int FireTimeWithTimeInterval(int interval, string key)
	{
		return Math.Max(0, interval - ElapsedTimeForKey(key));
	}

	/// <summary>
	/// Seconds since the key's time stamp; int.MaxValue when it has none, as if it were set long ago.
	/// </summary>
	public int ElapsedTimeForKey(string key)
	{
		string stamp = PlayerPrefs.GetString(kTimeStampPrefsPrefix + key, "");
		if (stamp == "")
		{
			return int.MaxValue;
		}
		return (int)Math.Min(Now() - long.Parse(stamp), int.MaxValue);
	}

	/// <summary>
	/// Sets the key's time stamp to now plus offset seconds: a negative offset counts as time already passed.
	/// </summary>
	public void ResetTimeStampForKey(string key, int offset = 0)
	{
		PlayerPrefs.SetString(kTimeStampPrefsPrefix + key, (Now() + offset).ToString());
	}

	static long Now()
	{
		return _startTime + (long)Time.realtimeSinceStartup;
	}
}
