/*
 * Records two blocks side by side: each one's name, local position and scale, two integers and a
 * further vector.
 */
using UnityEngine;

public class UndoPair
{
	public string Block1Name;
	public string Block2Name;
	public Vector3 Block1LocalPosition;
	public Vector3 Block2LocalPosition;
	public Vector3 Block1LocalScale;
	public Vector3 Block2LocalScale;
	public int Block1Number;
	public int Block2Number;
	public int Block1Id;
	public int Block2Id;
	public Vector3 Block1InGameMatrix;
	public Vector3 Block2InGameMatrix;
}
