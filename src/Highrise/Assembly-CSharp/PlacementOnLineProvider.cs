/*
 * Snaps a placement hit to the nearest point on the segment from start to end.
 */
using UnityEngine;

public class PlacementOnLineProvider : PlacementTargetProvider
{
	public Transform start;
	public Transform end;

	public override Vector3 GetPlacementPosition(Vector3 hitPoint)
	{
		Vector3 vector = end.position - start.position;
		// Projection fraction along the segment: 0 at start, 1 at end, so a hit beside the
		// midpoint gives 0.5.
		float num = Vector3.Dot(hitPoint - start.position, vector) / Vector3.Dot(vector, vector);
		num = Mathf.Clamp01(num);
		return start.position + vector * num;
	}
}
