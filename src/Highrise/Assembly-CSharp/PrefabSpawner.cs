/*
 * Rebuilds its children: it destroys the existing ones, then adds quantityOfEach copies of every
 * prefab under this transform.
 */
using UnityEngine;

public class PrefabSpawner : MonoBehaviour {
	public GameObject[] prefabs;

	public int quantityOfEach = 20;

	public void Generate() {
		for (int i = transform.childCount - 1; i >= 0; i--) {
			Object.Destroy(transform.GetChild(i).gameObject);
		}
		foreach (GameObject original in prefabs) {
			for (int j = 0; j < quantityOfEach; j++) {
				// Passing true keeps each copy's world placement when it is parented.
				Object.Instantiate(original, transform, true);
			}
		}
	}
}
