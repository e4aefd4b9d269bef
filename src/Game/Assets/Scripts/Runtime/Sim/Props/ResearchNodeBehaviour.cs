/*
 * Scene view of a research node prop. An indicator, refreshed on a throttled schedule, shows
 * whether the node's research is unlocked, and some connection points are hidden on reset. It
 * builds a tooltip whose named elements updateTooltip later finds and refreshes. All state is read
 * from the world through SystemHolder.instance and the prop pointer.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UIElements;

public class ResearchNodeBehaviour : PropBehaviour, TooltipProvider
{
    [SerializeField, FormerlySerializedAs("startingResearchId")]
    public ResearchId editorOnly_startingResearchId;
    public BaseIndicator activeIndicator;

    public ResearchNodeBehaviour() : base(PropPrototypeId.ResearchNode)
    {
    }

    unsafe void UpdateActiveIndicator()
    {
        bool isActive = SystemHolder.instance.world.data.researchData.getUnlocked(getProp()->data.researchNode.researchId);

        // The Pipes node shows its own unlock state. Every other node shows as active while Pipes
        // is still locked, and shows its own state once Pipes is unlocked.
        if (getProp()->data.researchNode.researchId == ResearchId.Pipes)
        {
            activeIndicator.SetState(isActive);
        }
        else
        {
            if (!SystemHolder.instance.world.data.researchData.getUnlocked(ResearchId.Pipes))
                activeIndicator.SetState(true);
            else
                activeIndicator.SetState(isActive);
        }
    }

    public override unsafe void resetVisualisation()
    {
        base.resetVisualisation();

        ConnectionPointBody[] connectionPoints = this.GetComponentsInChildren<ConnectionPointBody>(true);
        foreach (ConnectionPointBody i in connectionPoints)
        {
            // Connection points whose static item type is None have their parent object hidden;
            // points with a static type stay visible.
            bool staticPoint = i.tryGetConnectionPoint()->staticItemType == FluidPrototypeId.None;
            i.transform.parent.gameObject.SetActive(!staticPoint);
        }

        // Starts off; Update sets the real state on this node's next scheduled tick.
        activeIndicator.Init(false);
    }

    public override void Update()
    {
        // Each node refreshes on only one tick in twelve, chosen by its instance id, which spreads
        // nodes across ticks. E.g. id 25 runs on ticks where currentTick % 12 == 1.
        if ((ulong)gameObject.GetInstanceID() % 12 != SystemHolder.instance.world.data.currentTick % 12)
            return;

        updateVisualisation();

        if (activeIndicator != null)
            UpdateActiveIndicator();
    }

    public override unsafe TooltipElement createTooltip()
    {
        TooltipElement tooltip = base.createTooltip();

        addActiveStatusTooltip(tooltip);

        addFluidOnlyNeedTooltip(tooltip);

        Prop* prop = tryGetProp();

        // The required item comes from upgrade slot 0 of this prop's prototype. The label starts
        // as Missing and updateTooltip corrects it.
        InventoryItemPrototypeId requiredUpgrade = PropPrototypes.instance[prop->prototypeId].upgradeSlots[0].itemType;
        var itemUpgradeLabel = new StatusElement()
        {
            name = "itemNeed"
        };
        itemUpgradeLabel.AddToClassList("tooltip_list_item");
        itemUpgradeLabel.title = $"Item {requiredUpgrade}";
        itemUpgradeLabel.status =  "Missing";
        itemUpgradeLabel.SetCorrectness(false);
        tooltip.Add(itemUpgradeLabel);
        
        var researchNameLabel = new Label()
        {
            name = "researchname",
            text = getProp()->data.researchNode.researchId.ToString()
        };
        researchNameLabel.AddToClassList("hudtext");
        tooltip.Add(researchNameLabel);

        var unlocksText = new Label()
        {
            name = "unlocks",
            text = Constants.researchDescriptions[getProp()->data.researchNode.researchId]
        };
        unlocksText.AddToClassList("hudtext");
        tooltip.Add(unlocksText);

        return tooltip;
    }

    public override unsafe void updateTooltip(TooltipElement tooltip)
    {
        base.updateTooltip(tooltip);

        updateFluidOnlyNeedTooltip(tooltip);

        Prop* prop = tryGetProp();
        // When the prop is gone, only the base and fluid sections are refreshed.
        if (prop == null)
        {
            return;
        }

        bool isActive = SystemHolder.instance.world.data.researchData.getUnlocked(getProp()->data.researchNode.researchId);
        bool upgraded = prop->getUpgraded(0);


        // Elements are looked up by name, so itemNeed from createTooltip and satisfied must both
        // be present in this tooltip.
        tooltip.Q<StatusElement>("itemNeed").SetCorrectness(upgraded);
        tooltip.Q<StatusElement>("itemNeed").status = upgraded ? "Present" : "Missing";

        tooltip.Q<StatusElement>("satisfied").status = isActive ? "Active" : "Inactive";
        tooltip.Q<StatusElement>("satisfied").SetCorrectness(isActive);
    }
}
