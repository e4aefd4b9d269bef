/*
 * Base placement surface that returns hit points unchanged and checks requested placement kinds
 * against its allowed flags.
 */
using System;
using UnityEngine;

public class PlacementTargetProvider : MonoBehaviour {
	[Flags]
	public enum PlacementTypes {
		None = 0,
		Pipes = 1,
		Buildings = 2
	}

	public PlacementTypes AllowedPlacementTypes;

	private void Awake() {
	}

	public virtual Vector3 GetPlacementPosition(Vector3 hitPoint) {
		return hitPoint;
	}

	public virtual Vector3 GetPlacementNormal(Vector3 hitPoint) {
		return hitPoint;
	}

	public bool CanNeededBePlacedHere(PlacementTypes needed) {
		// True when any bit is shared: allowed Pipes|Buildings (3) and needed Pipes (1) gives 1,
		// so true.
		return (AllowedPlacementTypes & needed) != 0;
	}
}
