/*
 * Base for pickup props. It offers a Take verb named after the item stored in the prop's data and
 * always reports itself interactable. On interaction it queues a collect action that identifies
 * this prop, rather than changing inventory here. Its tooltip describes that same item.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UIElements;

public class CollectableItemBehavior : PropBehaviour, IInteractable, TooltipProvider {
	/// <summary>
	/// Editor-side values; the verb and tooltip read the item from prop data instead.
	/// </summary>
	[FormerlySerializedAs("givenItem")]
	public InventoryItemPrototypeId editorOnly_givenItem = InventoryItemPrototypeId.GreenSlate;

	[FormerlySerializedAs("amount")]
	public int editorOnly_amount = 1;

	public CollectableItemBehavior(PropPrototypeId propPrototypeId)
		: base(propPrototypeId) {
	}

	public unsafe void GetPrimaryVerb(out string text, out bool actionEnabled) {
		text = "Take " + InventoryItemPrototypes.instance[getProp()->data.collectable.givenItem].name;
		actionEnabled = true;
	}

	public unsafe void Interact(InteractionMode interactionMode) {
		// Once the prop is gone, interacting queues nothing.
		if (tryGetProp() != null) {
			CollectCollectableData collectCollectableData = new CollectCollectableData();
			collectCollectableData.prop = new PropNetworkIdentifier(this);
			SystemHolder.instance.inputActionManager.add(collectCollectableData);
		}
	}

	public bool IsInteractable(InteractionMode interactionMode) {
		return true;
	}

	public GameObject GetGameObject() {
		return gameObject;
	}

	/// <summary>
	/// Returns an empty tooltip when the prop no longer exists.
	/// </summary>
	public unsafe override TooltipElement createTooltip() {
		TooltipElement tooltipElement = new TooltipElement();
		Prop* prop = tryGetProp();
		if (prop == null) {
			return tooltipElement;
		}
		InventoryItemPrototypes.instance.addItemTooltip(tooltipElement, prop->data.collectable.givenItem, false, false);
		return tooltipElement;
	}
}
