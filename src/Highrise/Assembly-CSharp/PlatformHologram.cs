/*
 * Shows the platform placement preview in either the ok or the error material on every child mesh,
 * inactive ones included.
 */
using UnityEngine;

public class PlatformHologram : MonoBehaviour {
	public GameObject landing;

	public GameObject strip;

	public Material okMaterial;

	public Material errorMaterial;

	public void setError(bool error) {
		foreach (MeshRenderer meshRenderer in GetComponentsInChildren<MeshRenderer>(true)) {
			meshRenderer.material = (error ? errorMaterial : okMaterial);
		}
	}
}
