using UnityEngine;

/// <summary>
/// Shrinks a removed block each frame until its delayed Destroy takes it.
/// </summary>
public class killBlock : MonoBehaviour
{
	void Update()
	{
		transform.localScale=transform.localScale*0.8f;
	}
}
