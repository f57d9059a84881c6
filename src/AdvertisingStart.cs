/*
 * Activates the assigned advertisement object once, when this component starts.
 */
using UnityEngine;

public class AdvertisingStart : MonoBehaviour {

	public GameObject Advertisment;

	private void Start () {
		Advertisment.SetActive (true);
	}
}
