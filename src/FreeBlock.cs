/*
 * Holds one block, its cell x, y, z, and whether it is free.
 */
using UnityEngine;

public class FreeBlock
{
	public GameObject block;
	public int x;
	public int y;
	public int z;
	public bool free;
	public string position;
}
