/*
 * Instantiates a random prefab from the array at the given point with no rotation, and the
 * exclusive upper bound keeps the index in range.
 */
using System;
using UnityEngine;

[Serializable]
public class SpawnerData : MonoBehaviour
{
	public GameObject[] prefab;
	
	public virtual void SpawnZombie(Vector3 pos)
	{
		GameObject.Instantiate(prefab[UnityEngine.Random.Range(0,prefab.Length)],pos,Quaternion.identity);
	}
}
