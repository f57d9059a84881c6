using UnityEngine;
using System.Collections;

/// <summary>
/// Marks a hinted block: enlarges it by a fifth, and after two seconds shrinks it by as much and
/// removes itself, so marks that overlap on one block undo each other.
/// </summary>
public class showPair : MonoBehaviour
{
	IEnumerator Start()
	{
		transform.localScale=transform.localScale*1.2f;
		yield return new WaitForSeconds(2.0f);
		transform.localScale=transform.localScale/1.2f;
		Destroy(this);
	}
}
