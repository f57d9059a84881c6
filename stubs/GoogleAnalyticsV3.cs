// Stand-in for the Google Analytics v3 Unity plug-in: nothing is sent; LogScreen prints a line.
// The host sets instance, as the plug-in's own scene object would.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour {

	public static GoogleAnalyticsV3 instance;

	public void LogScreen(string title) {
		Debug.Log("GoogleAnalyticsV3 LogScreen "+title);
	}
}
