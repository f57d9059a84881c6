/*
 * Each time the menu is enabled, picks a random icon to show, and a click on it opens the link at
 * the same index.
 */
using UnityEngine;

public class PauseMenuLinks : MonoBehaviour {

	private Camera myCamera;

	public GameObject AdvertisingIcon;

	public Sprite[] advertisingIcons;

	public string[] advertisingIconLinks;

	private int selectedIconIndex;

	private void OnEnable () {
		myCamera = GameObject.Find("Main Camera").camera;
		// Integer Random.Range excludes its upper bound, so the index always fits
		// advertisingIcons, and advertisingIconLinks needs at least as many entries.
		selectedIconIndex =UnityEngine.Random.Range(0, advertisingIcons.Length);
		AdvertisingIcon.GetComponent<SpriteRenderer>().sprite =  advertisingIcons[selectedIconIndex];
	}

	private void Update () {
		if (Input.GetMouseButtonDown(0)) {
			Ray ray = myCamera.ScreenPointToRay (Input.mousePosition);
			RaycastHit hit;
			
			// Only a hit on an object named exactly AdvertisingIcon opens the link.
			if(Physics.Raycast (ray, out hit) && hit.collider.gameObject.name == "AdvertisingIcon" ) {
				Debug.Log ("Dummy advertisment open url");
				Application.OpenURL(advertisingIconLinks[selectedIconIndex]);
			}
		}
	}
}
