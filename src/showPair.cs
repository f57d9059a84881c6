using UnityEngine;
using System.Collections;

/// <summary>
/// Marks a hinted block: enlarges it by a fifth, and after two seconds puts the scale back and
/// removes itself.
/// </summary>
public class showPair : MonoBehaviour
{
	IEnumerator Start()
	{
		Vector3 startScale=transform.localScale;
		transform.localScale=startScale*1.2f;
		yield return new WaitForSeconds(2.0f);
		transform.localScale=startScale;
		Destroy(this);
	}
}
