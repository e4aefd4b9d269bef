/*
 * Draws one platform in a linked chain: a strip stretched from this platform toward its next one,
 * and a landing turned to face the lower neighbour. Update redraws on only one tick in twelve, and
 * instance ids spread those ticks across objects. resetVisualisation redraws at once and then
 * redraws the next and previous platforms too, because their strips and landings depend on this
 * platform's position.
 */
using UnityEngine;

public class PlatformBehaviour : PropBehaviour {
	public GameObject strip;

	public GameObject landing;

	public PlatformBehaviour()
		: base(PropPrototypeId.Platform) {
	}

	public void Update() {
		ulong tickDivisor = 12ul;
		// Staggers redraws by instance id, e.g. id 25 gives 25 % 12 = 1, so it redraws only on
		// ticks where currentTick % 12 == 1.
		if ((ulong)gameObject.GetInstanceID() % tickDivisor == SystemHolder.instance.world.data.currentTick % tickDivisor) {
			UpdateVisuals();
		}
	}

	private unsafe Prop* tryGetPlatform(PropHandle handle) {
		return SystemHolder.instance.world.tryGet(handle, PropPrototypeId.Platform);
	}

	public unsafe override void resetVisualisation() {
		UpdateVisuals();
		Prop* platform = tryGetPlatform(propHandle);
		PlatformBehaviour nextBehaviour = SystemHolder.instance.syncer.propSyncer.tryGet(platform->data.platform.next) as PlatformBehaviour;
		PlatformBehaviour previousBehaviour = SystemHolder.instance.syncer.propSyncer.tryGet(platform->data.platform.previous) as PlatformBehaviour;
		if (nextBehaviour != null) {
			nextBehaviour.UpdateVisuals();
		}
		if (previousBehaviour != null) {
			previousBehaviour.UpdateVisuals();
		}
	}

	private unsafe void UpdateVisuals() {
		// Picks the lower of two platforms by y, treating a null as absent; on equal heights it
		// returns second.
		Prop* getLowerPlatform(Prop* first, Prop* second) {
			if (first == null) {
				return second;
			}
			if (second == null) {
				return first;
			}
			if (first->position.y < second->position.y) {
				return first;
			}
			return second;
		}
		Prop* platform = tryGetPlatform(propHandle);
		Prop* next = null;
		Prop* previous = null;
		Prop* afterNext = null;
		if (platform != null) {
			previous = tryGetPlatform(platform->data.platform.previous);
			next = tryGetPlatform(platform->data.platform.next);
			if (next != null) {
				afterNext = tryGetPlatform(next->data.platform.next);
			}
		}
		// Without a next platform there is no segment to span, so the strip is hidden.
		if (platform == null || next == null) {
			strip.SetActive(false);
		}
		// A platform with no neighbours keeps its landing orientation as it was.
		if (platform == null || (next == null && previous == null)) {
			return;
		}
		Prop* lowerNeighbour = getLowerPlatform(next, previous);
		SUtil.ReleaseAssert(lowerNeighbour != null, "");
		if (next != null) {
			// Null afterNext also yields this platform, so the last-but-one platform in a chain
			// counts as lower.
			Prop* lowerPlatform = getLowerPlatform(platform, afterNext);
			Vector3 stripEnd = next->position;
			Vector3 stripStart = platform->position;
			float endInset = 0.5f;
			float startInset = 0.5f;
			Vector3 towardPlatform = platform->position - stripEnd;
			// Flattening makes the insets purely horizontal, so the strip still covers the full
			// height difference.
			towardPlatform.y = 0f;
			towardPlatform.Normalize();
			Vector3 towardNext = stripEnd - (Vector3)platform->position;
			towardNext.y = 0f;
			towardNext.Normalize();
			// The end near next is pulled back 0.9 instead of 0.5 when this platform is lower than
			// the one after next.
			if (lowerPlatform == platform) {
				endInset = 0.9f;
			}
			// The start end is pulled in 0.9 when next is the lower neighbour, including when
			// there is no previous platform.
			if (lowerNeighbour == next) {
				startInset = 0.9f;
			}
			stripEnd += towardPlatform * endInset;
			stripStart += towardNext * startInset;
			strip.SetActive(true);
			strip.transform.position = stripStart;
			strip.transform.LookAt(stripEnd);
			// With LookAt aiming local z at the end, scaling z by the distance stretches the strip
			// from start to end.
			strip.transform.localScale = new Vector3(1f, 1f, Vector3.Distance(stripStart, stripEnd));
		}
		// Only the yaw toward the lower neighbour is copied, so the landing keeps its existing
		// pitch and roll.
		Quaternion quaternion = Quaternion.LookRotation(lowerNeighbour->position - platform->position);
		Vector3 eulerAngles = landing.transform.eulerAngles;
		eulerAngles.y = quaternion.eulerAngles.y;
		landing.transform.eulerAngles = eulerAngles;
	}
}
