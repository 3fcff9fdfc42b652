/*
 * Starts a Flurry analytics session at scene start with full logging, and keeps its object alive
 * across scene loads.
 */
using UnityEngine;
using Analytics;

public class FlurryController : SingletonBehaviour<FlurryController>
{
	[Header("Flurry Settings")]
	[SerializeField] private string _iosApiKey = string.Empty;
	[SerializeField] private string _androidApiKey = string.Empty;

	private void Start()
	{
		IAnalytics analytics = Analytics.MonoSingleton<Analytics.Flurry>.Instance;

		FlurryAndroid.SetLogEnabled(true);
		analytics.SetLogLevel(LogLevel.All);

		analytics.StartSession (_iosApiKey, _androidApiKey);
		DontDestroyOnLoad(gameObject);
	}



}
