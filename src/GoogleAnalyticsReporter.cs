/*
 * On start, logs SceneName as a screen view if analytics exists.
 */
using UnityEngine;

public class GoogleAnalyticsReporter : MonoBehaviour {

	public string SceneName;
	
	private void Start() {
		if (GoogleAnalyticsV3.instance) {
			GoogleAnalyticsV3.instance.LogScreen(SceneName);
		}

	}
}
