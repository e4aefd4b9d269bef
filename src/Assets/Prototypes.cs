/*
 * Defines the static game data: prototype classes for props, nodes, connection points, upgrade
 * slots and inventory items, the inventory item table, and tuning constants. PropLogic builds
 * runtime nodes and points from PropPrototype.nodes and reads upgradeSlots and these constants.
 * Item prototypes are looked up by indexing an array with the id's integer value.
 */
using System.Collections.Generic;
using UnityEngine.UIElements;

public class PropPrototype
{
    public PropPrototypeId id;
    public InventoryItemPrototypeId itemId;
    public int craftCost;
    public string name;
    public string description;
    /// <summary>
    /// The order matters, because node n of a placed prop corresponds to nodes[n].
    /// </summary>
    public List<NodePrototype> nodes = new List<NodePrototype>();
    /// <summary>
    /// The number of entries sets how many upgrade slots getGoalSinkEffort checks for doubling.
    /// </summary>
    public List<UpgradeSlotPrototype> upgradeSlots = new List<UpgradeSlotPrototype>();
    public PropBehaviour prefab;
}

public class NodePrototype
{
    public List<ConnectionPointPrototype> connections = new List<ConnectionPointPrototype>();
}

public struct ConnectionPointPrototype
{
    public PipeType pipeType;
    public ConnectionPointType connectionType;
    public FluidPrototypeId staticItemType;
}

public struct UpgradeSlotPrototype
{
    public InventoryItemPrototypeId itemType;
    public int group;
}

public class InventoryItemPrototype
{
    public InventoryItemPrototypeId id;
    public string name;
    public string description;
    public PropPrototypeId placedBuildingId;
}

// All the InventoryItemPrototypes singleton.
public class InventoryItemPrototypes
{
    public static InventoryItemPrototypes instance;
    InventoryItemPrototype[] prototypes;
    /// <summary>
    /// Indexes the array directly by the enum's integer value. Any id that add never registered
    /// returns null.
    /// </summary>
    public InventoryItemPrototype this[InventoryItemPrototypeId id] { get { return prototypes[(int)id]; } }

    public InventoryItemPrototypes()
    {
        // The array is sized to DisintegratorCharge + 1, so that id must stay the highest one
        // stored. Adding a larger id here would throw.
        prototypes = new InventoryItemPrototype[(int)InventoryItemPrototypeId.DisintegratorCharge + 1];
        add(InventoryItemPrototypeId.None, "Nothing", "");
        add(InventoryItemPrototypeId.Recycler, "Recycler", "A machine to place.");
        add(InventoryItemPrototypeId.Congealer, "Congealer", "A machine to place.");
        add(InventoryItemPrototypeId.Loom, "Loom", "A machine to place.");
        add(InventoryItemPrototypeId.BioVat, "Bio Vat", "A machine to place.");
        add(InventoryItemPrototypeId.Cauldron, "Cauldron", "A machine to place.");
        add(InventoryItemPrototypeId.Refinery, "Refinery", "A machine to place.");
        add(InventoryItemPrototypeId.Reducer, "Reducer", "A machine to place.");
        add(InventoryItemPrototypeId.NanitePress, "Nanite Press", "A machine to place.");
        add(InventoryItemPrototypeId.EndGoalSink, "Overclocker", "A machine to place.");
        add(InventoryItemPrototypeId.VendingMachine, "Vending Machine", "A machine to place.");
        add(InventoryItemPrototypeId.Consolidator, "Consolidator", "A machine to place.");
        add(InventoryItemPrototypeId.LightUnit, "Light Unit", "Powers placed lamps.");
        add(InventoryItemPrototypeId.PowerCell, "Power Cell", "Fits machine upgrade slots and some doors.");
        add(InventoryItemPrototypeId.PlasmaCell, "Plasma Cell", "Fits machine upgrade slots.");
        add(InventoryItemPrototypeId.HackSpike, "Hack Spike", "Opens locked doors.");
        add(InventoryItemPrototypeId.OverrideModule, "Override Module", "Opens maintenance doors.");
        add(InventoryItemPrototypeId.GreenSlate, "Green Slate", "Salvage.");
        add(InventoryItemPrototypeId.Substrate, "Tech Substrate", "Research nodes need it.");
        add(InventoryItemPrototypeId.Scrap, "Scrap", "Recyclers turn it into Obtainium.");
        add(InventoryItemPrototypeId.Obtainium, "Obtainium", "Vending machines take it.");
        add(InventoryItemPrototypeId.DisintegratorCharge, "Disintegrator Charge", "The disintegrator uses it.");
    }

    /// <summary>
    /// Only sets id, name and description, so placedBuildingId keeps its default value.
    /// </summary>
    void add(InventoryItemPrototypeId id, string name, string description)
    {
        prototypes[(int)id] = new InventoryItemPrototype { id = id, name = name, description = description };
    }

    /// <summary>
    /// Builds the heading, then the optional description and carried-count labels. The count reads
    /// the live inventory through SystemHolder.instance, so the world must already exist when this
    /// is called.
    /// </summary>
    public void addItemTooltip(TooltipElement tooltip, InventoryItemPrototypeId id, bool showDescription = true, bool showCount = true)
    {
        Label l;
        tooltip.Add(l = new Label() { name = "heading", text = this[id].name });
        l.AddToClassList("hudtext-large");
        if (showDescription)
        {
            tooltip.Add(l = new Label() { name = "description", text = this[id].description });
            l.AddToClassList("hudtext");
        }
        if (showCount)
        {
            tooltip.Add(l = new Label() { name = "count", text = "Carrying: " + SystemHolder.instance.world.data.inventory.getCount(id) });
            l.AddToClassList("hudtext");
        }
    }
}

// All the FluidPrototypes singleton.
public class FluidPrototypes
{
    public static FluidPrototypes instance;
}

public static class Constants
{
    // Indexed by PipeType.
    public static readonly float[] pipeTypeRadii = { 0.15f, 0.08f };

    // Effort an Overclocker adds each tick, in thousandths, indexed by its input FluidPrototypeId.
    public static readonly int[] goalSinkNodeValues = { 0, 0, 1000, 1000, 0, 2000, 2000, 2000, 3000, 4000, 3000, 5000, 0 };

    public const int machineMakerGoalJuiceBasePerTick = 1000;
    /// <summary>
    /// 1000 × 60 × 60 × 10 = 36,000,000. At the base rate of 1000 per tick, that is 36,000 ticks,
    /// or 10 minutes at 60 ticks a second.
    /// </summary>
    public const int machineMakerGoalJuiceNeeded = machineMakerGoalJuiceBasePerTick * 60 * 60 * 10;

    /// <summary>
    /// A ResearchId without an entry here makes the dictionary indexer throw.
    /// </summary>
    public static readonly Dictionary<ResearchId, string> researchDescriptions = new Dictionary<ResearchId, string>()
    {
        { ResearchId.Base, "Unlocks: the basics" },
        { ResearchId.Pipes, "Unlocks: Pipe tool" },
        { ResearchId.DisintegrationTool, "Unlocks: Disintegrator tool" },
        { ResearchId.Lights, "Unlocks: Light placer" },
        { ResearchId.MachineMoving, "Unlocks: Move Machine tool" },
        { ResearchId.Itemization, "Unlocks: Object Placer" },
        { ResearchId.Platforms, "Unlocks: Platform tool" },
    };
}
