/*
 * Player tool mode for building and removing chains of platforms. Each ModeUpdate reads the attach
 * surface at the cursor and any platform under it. calculateFinalPositions turns these into start
 * and end points. ModeUpdate then flags errors (segment over 15 units, both ends ungrounded,
 * invalid link), refreshes prompts and the two holograms, and handles clicks. startPosition drives
 * two states: while it is invalid, left click picks a start and right click queues a removal; once
 * it is set, left click queues a placement and right click cancels. SetupMode must run first,
 * because it creates the holograms that the other methods touch.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class PlatformInteraction : InteractionMode {
	/// <summary>
	/// Per-frame result: start and end positions, INVALID_VECTOR3 when absent, plus the identifier
	/// the end would link to.
	/// </summary>
	private struct FinalPositions {
		public Vector3 start;

		public Vector3 end;

		public PlatformPointNetworkIdentifier endIdentifier;
	}

	private const float maxInteractionRange = 30f;

	private const float minInteractionRange = 3f;

	private const float interactionRangeStep = 1f;

	private const float maxSegmentLength = 15f;

	/// <summary>
	/// Scroll-adjusted reach; it is only read once a start exists and is not reset between
	/// segments.
	/// </summary>
	private float _currentInteractionRange = maxInteractionRange;

	private PlatformHologram platformHologramStart;

	private PlatformHologram platformHologramEnd;

	private PlatformPointNetworkIdentifier startPosition = PlatformPointNetworkIdentifier.INVALID;

	/// <summary>
	/// Before a start is chosen, reach is fixed at 15; afterwards the scrolled value in [3, 30]
	/// applies.
	/// </summary>
	private float currentInteractionRange {
		get {
			if (!startPosition.isInvalid()) {
				return _currentInteractionRange;
			}
			return 15f;
		}
	}

	public override void SetupMode(VisualElement root) {
		base.SetupMode(root);
		// One prefab is loaded and cloned twice, once for the start marker and once for the end
		// marker.
		PlatformHologram original = Resources.Load<PlatformHologram>("PlatformHologram");
		SUtil.ReleaseAssert(original != null, "");
		platformHologramStart = Object.Instantiate(original);
		platformHologramEnd = Object.Instantiate(original);
		platformHologramStart.landing.SetActive(false);
		platformHologramStart.strip.SetActive(false);
		platformHologramEnd.landing.SetActive(false);
		platformHologramEnd.strip.SetActive(false);
	}

	public override ResearchId requiredResearch {
		get {
			return ResearchId.Platforms;
		}
	}

	public override string GetUIID() {
		return "platform-mode";
	}

	public override string GetEnglishName() {
		return "Platform manipulation mode";
	}

	/// <summary>
	/// Leaving the mode drops any half-built segment so re-entering starts fresh.
	/// </summary>
	public override void DeactivateMode() {
		base.DeactivateMode();
		startPosition = PlatformPointNetworkIdentifier.INVALID;
		platformHologramStart.landing.SetActive(false);
		platformHologramStart.strip.SetActive(false);
		platformHologramEnd.landing.SetActive(false);
		platformHologramEnd.strip.SetActive(false);
	}

	/// <summary>
	/// No start: offers extend, start or delete. Start chosen: error messages take priority over
	/// connect and place, and right click cancels.
	/// </summary>
	private unsafe void updateToolLabels(Prop* targetPlatform, bool targetPlatformIsInvalidConnectionTarget, Utils.PlacementInfo attachSurfaceAtCursor, bool segmentTooLong, bool tryingToPlaceSecondFloatingPlatform) {
		if (startPosition.isInvalid()) {
			if (targetPlatform != null) {
				if (targetPlatformIsInvalidConnectionTarget) {
					// An empty prompt here means the platform already has a next link and cannot
					// be extended.
					ChangeLeftClickPrompt(string.Empty, true);
				} else {
					ChangeLeftClickPrompt("LMB: extend platform", true);
				}
				ChangeRightClickPrompt("RMB: delete platform", true);
				return;
			}
			if (attachSurfaceAtCursor.valid) {
				ChangeLeftClickPrompt("LMB: start platform", true);
			} else {
				ChangeLeftClickPrompt(string.Empty, true);
			}
			ChangeRightClickPrompt(string.Empty, true);
			return;
		}
		if (segmentTooLong) {
			ChangeLeftClickPrompt("Segment too long", true);
		} else if (tryingToPlaceSecondFloatingPlatform) {
			ChangeLeftClickPrompt("Next segment must be grounded", true);
		} else if (targetPlatform != null) {
			if (targetPlatformIsInvalidConnectionTarget) {
				ChangeLeftClickPrompt(string.Empty, true);
			} else {
				ChangeLeftClickPrompt("LMB: connect platform", true);
			}
		} else if (attachSurfaceAtCursor.valid) {
			ChangeLeftClickPrompt("LMB: place platform", true);
		} else {
			ChangeLeftClickPrompt(string.Empty, true);
		}
		ChangeRightClickPrompt("RMB: cancel platform", true);
	}

	/// <summary>
	/// INVALID_VECTOR3 leaves a hologram where it was, but the dependent landing and strip are
	/// hidden below.
	/// </summary>
	private void updateHolograms(PlatformBehaviour targetPlatformBehaviour, Vector3 finalStart, Vector3 finalEnd, bool placementError) {
		if (finalStart != Utils.INVALID_VECTOR3) {
			platformHologramStart.transform.position = finalStart;
		}
		if (finalEnd != Utils.INVALID_VECTOR3) {
			platformHologramEnd.transform.position = finalEnd;
			platformHologramEnd.strip.transform.position = finalEnd;
			// The strip is anchored at the end hologram and aimed back at the start.
			platformHologramEnd.strip.transform.LookAt(finalStart);
			platformHologramEnd.strip.transform.localScale = new Vector3(1f, 1f, Vector3.Distance(finalStart, finalEnd));
		}
		// No start landing is shown for an existing platform start, and no end landing when the
		// end targets an existing platform.
		platformHologramStart.landing.SetActive(finalStart != Utils.INVALID_VECTOR3 && !startPosition.isPlatform);
		platformHologramEnd.landing.SetActive(finalEnd != Utils.INVALID_VECTOR3 && targetPlatformBehaviour == null);
		platformHologramEnd.strip.SetActive(finalEnd != Utils.INVALID_VECTOR3);
		platformHologramStart.setError(placementError);
		platformHologramEnd.setError(placementError);
	}

	/// <summary>
	/// With no start, only a candidate start from the surface is produced, and only when no
	/// platform is under the cursor. With a start, the end prefers the targeted platform within 15
	/// units, then the offset surface point, then a floating point ahead of the player.
	/// </summary>
	private unsafe FinalPositions calculateFinalPositions(PlatformBehaviour targetPlatformBehaviour, Utils.PlacementInfo attachSurfaceAtCursor) {
		World world = SystemHolder.instance.world;
		FinalPositions result = default;
		result.start = Utils.INVALID_VECTOR3;
		result.end = Utils.INVALID_VECTOR3;
		result.endIdentifier = PlatformPointNetworkIdentifier.INVALID;
		if (startPosition.isInvalid()) {
			if (attachSurfaceAtCursor.valid && targetPlatformBehaviour == null) {
				result.start = calculateOffsetPosition(attachSurfaceAtCursor);
			}
		} else {
			if (startPosition.isPlatform) {
				Prop* startPlatform = startPosition.u.platform.tryGet(world);
				// The start platform may have been removed since it was picked, leaving start
				// invalid.
				result.start = startPlatform != null ? (Vector3)startPlatform->position : Utils.INVALID_VECTOR3;
			} else {
				result.start = startPosition.u.position;
			}
			if (result.start != Utils.INVALID_VECTOR3) {
				if (targetPlatformBehaviour != null) {
					Prop* targetProp = targetPlatformBehaviour.tryGetProp();
					if (targetProp != null) {
						result.endIdentifier = new PlatformPointNetworkIdentifier(targetProp);
						Vector3 targetPosition = result.endIdentifier.getPosition(world);
						// Compares squared lengths: 15² = 225, so a target 16 units away (256) is
						// dropped.
						if (targetPosition == Utils.INVALID_VECTOR3 || (targetPosition - result.start).sqrMagnitude > maxSegmentLength * maxSegmentLength) {
							result.endIdentifier = PlatformPointNetworkIdentifier.INVALID;
						}
					}
				}
				// Falls back to the surface under the cursor when the target platform was absent
				// or rejected.
				if (result.endIdentifier.getPosition(world) == Utils.INVALID_VECTOR3 && attachSurfaceAtCursor.valid) {
					result.endIdentifier = new PlatformPointNetworkIdentifier(calculateOffsetPosition(attachSurfaceAtCursor), true);
				}
			}
		}
		// Last fallback: a point at the current reach straight ahead of the interactor, so a valid
		// start always gets some end.
		if (result.start != Utils.INVALID_VECTOR3 && !startPosition.isInvalid() && result.endIdentifier.getPosition(world) == Utils.INVALID_VECTOR3) {
			result.endIdentifier = new PlatformPointNetworkIdentifier(interactorTransform.position + interactorTransform.forward * currentInteractionRange, false);
		}
		result.end = result.endIdentifier.getPosition(world);
		return result;
	}

	/// <summary>
	/// Lifts a point along the surface normal, by 1 on walls down to 0.1 on floors: normal y of 1
	/// gives 0.1, y 0 gives 1, and a 45° slope (y≈0.707) gives about 0.36.
	/// </summary>
	private static Vector3 calculateOffsetPosition(Utils.PlacementInfo attachSurface) {
		float t = Mathf.Abs(attachSurface.normal.y);
		float value = Mathf.Lerp(1f, 0.1f, t);
		return attachSurface.position + attachSurface.normal * value;
	}

	public unsafe override void ModeUpdate() {
		World world = SystemHolder.instance.world;
		if (!startPosition.isInvalid()) {
			// One scroll notch changes reach by 1 unit, clamped to [3, 30], and only while a
			// segment is in progress.
			_currentInteractionRange = Mathf.Clamp(_currentInteractionRange + Input.mouseScrollDelta.y * interactionRangeStep, minInteractionRange, maxInteractionRange);
		}
		Utils.PlacementInfo attachSurfaceAtCursor = Utils.GetAttachSurfaceAtCursor(currentInteractionRange);
		PlatformBehaviour targetPlatformBehaviour = getPlatformUnderCursor();
		Prop* targetPlatform = (targetPlatformBehaviour != null) ? targetPlatformBehaviour.tryGetProp() : null;
		// A behaviour whose prop no longer exists is treated as no target at all.
		if (targetPlatform == null) {
			targetPlatformBehaviour = null;
		}
		// With no start, a platform that already has a next link cannot be extended; with a start,
		// any reason from whyCantLink rejects the link.
		bool targetPlatformIsInvalidConnectionTarget = targetPlatform != null && (startPosition.isInvalid()
			? targetPlatform->data.platform.next != PropHandle.Null
			: PlacePlatformData.whyCantLink(world, startPosition, new PlatformPointNetworkIdentifier(targetPlatform)) != null);
		FinalPositions finalPositions = calculateFinalPositions(targetPlatformBehaviour, attachSurfaceAtCursor);
		// The floating fallback end sits up to 30 units away, so it can exceed the 15-unit limit
		// and be flagged here.
		bool segmentTooLong = finalPositions.end != Utils.INVALID_VECTOR3 && Vector3.Distance(finalPositions.start, finalPositions.end) > maxSegmentLength;
		// At least one end of a segment must be grounded; two floating ends are rejected.
		bool tryingToPlaceSecondFloatingPlatform = !startPosition.isInvalid() && !PlacePlatformData.isGrounded(world, startPosition) && !PlacePlatformData.isGrounded(world, finalPositions.endIdentifier);
		bool placementError = segmentTooLong || tryingToPlaceSecondFloatingPlatform || targetPlatformIsInvalidConnectionTarget;
		updateToolLabels(targetPlatform, targetPlatformIsInvalidConnectionTarget, attachSurfaceAtCursor, segmentTooLong, tryingToPlaceSecondFloatingPlatform);
		updateHolograms(targetPlatformBehaviour, finalPositions.start, finalPositions.end, placementError);
		// Prompts and holograms are refreshed before clicks are handled, so a click acts on the
		// positions shown this frame.
		if (startPosition.isInvalid()) {
			if (InputFixed.GetMouseButtonDown(0) && targetPlatform != null && !targetPlatformIsInvalidConnectionTarget) {
				startPosition = new PlatformPointNetworkIdentifier(targetPlatform);
			} else if (InputFixed.GetMouseButtonDown(0) && targetPlatform == null && attachSurfaceAtCursor.valid) {
				// A surface start stores the offset position, the same point the start hologram
				// shows.
				startPosition = new PlatformPointNetworkIdentifier(finalPositions.start, true);
			} else if (InputFixed.GetMouseButtonDown(1) && targetPlatform != null) {
				SystemHolder.instance.inputActionManager.add(new RemovePlatformData { platform = new PropNetworkIdentifier(targetPlatform) });
			}
			return;
		}
		if (InputFixed.GetMouseButtonDown(1)) {
			startPosition = PlatformPointNetworkIdentifier.INVALID;
		} else if (InputFixed.GetMouseButtonDown(0) && !placementError && finalPositions.end != Utils.INVALID_VECTOR3) {
			SystemHolder.instance.inputActionManager.add(new PlacePlatformData { start = startPosition, end = finalPositions.endIdentifier });
			startPosition = PlatformPointNetworkIdentifier.INVALID;
		}
	}

	/// <summary>
	/// Only the first stored ray hit is checked, and a hit farther than the current reach counts as
	/// nothing.
	/// </summary>
	private PlatformBehaviour getPlatformUnderCursor() {
		FirstPersonController playerObject = SystemHolder.instance.playerObject;
		if (playerObject.raycastHitsCount == 0) {
			return null;
		}
		RaycastHit raycastHit = playerObject.raycastHits[0];
		if (raycastHit.distance > currentInteractionRange) {
			return null;
		}
		return Utils.getPropBehaviour<PlatformBehaviour>(raycastHit.transform);
	}
}
