/*
 * ScriptableObject asset that stores a list of path strings.
 */
using UnityEngine;

public class AssetsList : ScriptableObject 
{
	public string[] paths;
}
