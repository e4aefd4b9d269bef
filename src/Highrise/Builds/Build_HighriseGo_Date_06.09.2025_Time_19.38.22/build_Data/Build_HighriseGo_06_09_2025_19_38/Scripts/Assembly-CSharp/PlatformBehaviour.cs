using UnityEngine;

public class PlatformBehaviour : PropBehaviour {
	public GameObject strip;

	public GameObject landing;

	public PlatformBehaviour()
		: base(PropPrototypeId.Platform) {
	}

	public void Update() {
		ulong tickDivisor = 12ul;
		if ((ulong)(long)base.gameObject.GetInstanceID() % tickDivisor == SystemHolder.instance.world.data.currentTick % tickDivisor) {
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
		if ((Object)nextBehaviour != (Object)null) {
			nextBehaviour.UpdateVisuals();
		}
		if ((Object)previousBehaviour != (Object)null) {
			previousBehaviour.UpdateVisuals();
		}
	}

	private unsafe void UpdateVisuals() {
		Prop* getLowerPlatform(Prop* first, Prop* second) {
			if ((ulong)first == 0L) {
				return second;
			}
			if ((ulong)second == 0L) {
				return first;
			}
			if (first->position.y < second->position.y) {
				return first;
			}
			return second;
		}
		Prop* platform = null;
		Prop* next = null;
		Prop* previous = null;
		Prop* afterNext = null;
		platform = tryGetPlatform(propHandle);
		if ((ulong)platform != 0L) {
			previous = tryGetPlatform(platform->data.platform.previous);
			next = tryGetPlatform(platform->data.platform.next);
			if ((ulong)next != 0L) {
				afterNext = tryGetPlatform(next->data.platform.next);
			}
		}
		if ((ulong)platform == 0L || (ulong)next == 0L) {
			strip.SetActive(false);
		}
		if ((ulong)platform == 0L || ((ulong)next == 0L && (ulong)previous == 0L)) {
			return;
		}
		Prop* lowerNeighbour = getLowerPlatform(next, previous);
		SUtil.ReleaseAssert((ulong)lowerNeighbour != 0L, "");
		if ((ulong)next != 0L) {
			Prop* lowerPlatform = getLowerPlatform(platform, afterNext);
			Vector3 stripEnd = (Vector3)next->position;
			Vector3 stripStart = (Vector3)platform->position;
			float endInset = 0.5f;
			float startInset = 0.5f;
			Vector3 towardPlatform = (Vector3)((Vector3)platform->position - stripEnd);
			towardPlatform.y = 0f;
			towardPlatform.Normalize();
			Vector3 towardNext = (Vector3)(stripEnd - (Vector3)platform->position);
			towardNext.y = 0f;
			towardNext.Normalize();
			if (lowerPlatform == platform) {
				endInset = 0.9f;
			}
			if (lowerNeighbour == next) {
				startInset = 0.9f;
			}
			stripEnd += towardPlatform * endInset;
			stripStart += towardNext * startInset;
			strip.SetActive(true);
			strip.transform.position = stripStart;
			strip.transform.LookAt(stripEnd);
			strip.transform.localScale = new Vector3(1f, 1f, Vector3.Distance(stripStart, stripEnd));
		}
		Quaternion quaternion = Quaternion.LookRotation((Vector3)(lowerNeighbour->position - platform->position));
		Vector3 eulerAngles = landing.transform.eulerAngles;
		eulerAngles.y = quaternion.eulerAngles.y;
		landing.transform.eulerAngles = eulerAngles;
	}
}
