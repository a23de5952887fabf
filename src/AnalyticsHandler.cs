/*
 * Forwards screen and event logging to a GoogleAnalyticsV4 component through a static instance.
 * The object survives scene loads and stops the analytics session when destroyed.
 */
using UnityEngine;

public class AnalyticsHandler : MonoBehaviour
{
	public GoogleAnalyticsV4 _GoogleAnalytics;

	private static AnalyticsHandler mInstance;

	private void Awake()
	{
		// Set in Awake so other components' Start methods can already log through Instance.
		mInstance = this;
	}

	private void Start()
	{
		DontDestroyOnLoad(gameObject);
	}

	public static AnalyticsHandler Instance
	{
		get 
		{
			return mInstance;
		}
	}

	public void LogScreen(string screenName)
	{
		_GoogleAnalytics.LogScreen(screenName);
	}

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long eventValue)
	{
		_GoogleAnalytics.LogEvent(eventCategory, eventAction, eventLabel, eventValue);
	}

	private void OnDestroy()
	{
		_GoogleAnalytics.StopSession();
	}
}
