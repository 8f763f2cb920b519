/*
 * Holds the catalogue of object templates edited in the inspector; LevelManager and LevelObject
 * find it on ObjectTypesStore and match templates by Name.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelObjectTypeTemplate
{
	public string 							Name;
	public float							Mass;
	public float							Radius;
	public float							Width;
	public float							Height;

	public Material[]						Materials;
	public GameObject						DisplayPrefab;
}

public class LevelObjectTypes : MonoBehaviour {
	public LevelObjectTypeTemplate[]			m_Templates;
}
