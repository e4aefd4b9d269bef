/*
 * Builds a table of every prop prototype, indexed by PropPrototypeId, and checks each entry
 * against its prefab. The constructor describes each prop with a chain of Builder calls. node()
 * opens a NodeBuilder whose point() calls list connection points, upgrade() opens an
 * UpgradeSlotGroupBuilder whose slot() calls list upgrade slots, and each nested build() returns
 * control to the Builder. The outer build() fills in defaults and links the prop's inventory item
 * back to the prop. It then asserts that the loaded prefab has the same nodes, points and sockets
 * in the same order. The finished prototypes are placed by id and checked for duplicates and gaps.
 */
using System;
using System.Linq;
using UnityEngine;


// All the PropPrototypes singleton.
public class PropPrototypes
{
    /// <summary>
    /// Assigned by SystemInit.init after InventoryItemPrototypes.instance has been created. That
    /// order must be kept because Builder.build writes into that other table.
    /// </summary>
    public static PropPrototypes instance;
    /// <summary>
    /// Sized to the largest PropPrototypeId plus one. A slot whose id has no builder entry, such as
    /// None, stays null.
    /// </summary>
    public PropPrototype[] prototypes { get; private set; }
    /// <summary>
    /// A plain array lookup by the enum's integer value with no null or range check. None yields
    /// null, and a value above the largest member throws.
    /// </summary>
    public PropPrototype this[PropPrototypeId id] { get { return prototypes[(int)id]; } }

    /// <summary>
    /// Throws on the first prefab mismatch, duplicate id or unlisted id, so one bad entry stops the
    /// whole table from being built.
    /// </summary>
    public PropPrototypes()
    {
        // Each entry's outer build() runs the prefab checks. So the order of point() calls must
        // match the prefab's connection point bodies, the nodes must match NodeBody order, and the
        // number of slot() calls must equal the prefab's ItemSocket count. Entries with no node()
        // or upgrade(), such as Platform, need a prefab with no NodeBody and no ItemSocket.
        // Consolidator's six nodes sit exactly at Prop.MAX_NODE_COUNT. The order of entries in
        // this list does not matter, because the loop below places each one by its id.
        var valueList = new PropPrototype[]
        {
            new Builder(PropPrototypeId.IntermediatePipeSphere)
                .node()
                .point(ConnectionPointType.IntermediateConnection, FluidPrototypeId.None, PipeType.Normal)
                .point(ConnectionPointType.IntermediateConnection, FluidPrototypeId.None, PipeType.Normal)
                .build()
                .build(),
            new Builder(PropPrototypeId.Recycler)
                .name("Recycler")
                .item(InventoryItemPrototypeId.Recycler, 50)
                .description("Slowly converts Scrap into Obtainium.")
                .upgrade().slot(InventoryItemPrototypeId.PowerCell).build()
                .node()
                    .point(ConnectionPointType.Input, FluidPrototypeId.Spark, PipeType.Normal)
                .build()
                .build(),
            new Builder(PropPrototypeId.Congealer)
                .name("Congealer")
                .item(InventoryItemPrototypeId.Congealer, 100)
                .node()
                    .point(ConnectionPointType.Input, FluidPrototypeId.Endo, PipeType.Normal)
                    .point(ConnectionPointType.Input, FluidPrototypeId.Sludge, PipeType.Normal)
                    .point(ConnectionPointType.Output, FluidPrototypeId.Chunks, PipeType.Normal)
                .build()
                .build(),
            new Builder(PropPrototypeId.Loom)
                .name("Loom")
                .item(InventoryItemPrototypeId.Loom, 100)
                .node()
                    .point(ConnectionPointType.Output, FluidPrototypeId.Filament, PipeType.Normal)
                    .point(ConnectionPointType.Input, FluidPrototypeId.Chunks, PipeType.Normal)
                    .point(ConnectionPointType.Input, FluidPrototypeId.Flux, PipeType.Normal)
                .build()
                .build(),
            new Builder(PropPrototypeId.BioVat)
                .name("Bio Vat")
                .item(InventoryItemPrototypeId.BioVat, 100)
                .node()
                    .point(ConnectionPointType.Output, FluidPrototypeId.Sludge, PipeType.Normal)
                    .point(ConnectionPointType.Input, FluidPrototypeId.Matter, PipeType.Normal)
                    .point(ConnectionPointType.Output, FluidPrototypeId.Spark, PipeType.Normal)
                    .point(ConnectionPointType.Input, FluidPrototypeId.Spark, PipeType.Normal)
                .build()
                .build(),
            new Builder(PropPrototypeId.Cauldron)
                .name("Cauldron")
                .item(InventoryItemPrototypeId.Cauldron, 100)
                .node()
                    .point(ConnectionPointType.Input, FluidPrototypeId.Spark, PipeType.Normal)
                    .point(ConnectionPointType.Input, FluidPrototypeId.Flux, PipeType.Normal)
                    .point(ConnectionPointType.Output, FluidPrototypeId.Endo, PipeType.Normal)
                    .point(ConnectionPointType.Output, FluidPrototypeId.Exo, PipeType.Normal)
                .build()
                .build(),
            new Builder(PropPrototypeId.Refinery)
                .name("Refinery")
                .item(InventoryItemPrototypeId.Refinery, 100)
                .node()
                    .point(ConnectionPointType.Input, FluidPrototypeId.Aether, PipeType.Normal)
                    .point(ConnectionPointType.Output, FluidPrototypeId.Matter, PipeType.Normal)
                    .point(ConnectionPointType.Output, FluidPrototypeId.Matter, PipeType.Normal)
                    .point(ConnectionPointType.Output, FluidPrototypeId.Flux, PipeType.Normal)
                    .point(ConnectionPointType.Output, FluidPrototypeId.Flux, PipeType.Normal)
                .build()
                .build(),
            new Builder(PropPrototypeId.Reducer)
                .name("Reducer")
                .item(InventoryItemPrototypeId.Reducer, 100)
                .node()
                    .point(ConnectionPointType.Input, FluidPrototypeId.Exo, PipeType.Normal)
                    .point(ConnectionPointType.Input, FluidPrototypeId.Sludge, PipeType.Normal)
                    .point(ConnectionPointType.Output, FluidPrototypeId.Gel, PipeType.Normal)
                .build()
                .build(),
            new Builder(PropPrototypeId.NanitePress)
                .item(InventoryItemPrototypeId.NanitePress, 100)
                .name("Nanite Press")
                .node()
                    .point(ConnectionPointType.Input, FluidPrototypeId.Matter, PipeType.Normal)
                    .point(ConnectionPointType.Input, FluidPrototypeId.Exo, PipeType.Normal)
                    .point(ConnectionPointType.Output, FluidPrototypeId.Nanites, PipeType.Normal)
                    .point(ConnectionPointType.Input, FluidPrototypeId.Spark, PipeType.Normal)
                    .point(ConnectionPointType.Output, FluidPrototypeId.Spark, PipeType.Normal)
                .build()
                .build(),
            new Builder(PropPrototypeId.SourceSpark)
                .node()
                    .point(ConnectionPointType.Output, FluidPrototypeId.Spark, PipeType.Normal)
                .build()
                .build(),
            new Builder(PropPrototypeId.SourceFlux)
                .node()
                    .point(ConnectionPointType.Output, FluidPrototypeId.Flux, PipeType.Normal)
                .build()
                .build(),
            new Builder(PropPrototypeId.SourceMatter)
                .node()
                    .point(ConnectionPointType.Output, FluidPrototypeId.Matter, PipeType.Normal)
                .build()
                .build(),
            new Builder(PropPrototypeId.SourceAether)
                .node()
                    .point(ConnectionPointType.Output, FluidPrototypeId.Aether, PipeType.Normal)
                .build()
                .build(),

            new Builder(PropPrototypeId.TeleportPad)
                .name("Teleport Pad")
                .node()
                    .point(ConnectionPointType.Input, FluidPrototypeId.Spark, PipeType.Normal)
                .build()
                .build(),
            new Builder(PropPrototypeId.DoorSingle)
                .node()
                    .point(ConnectionPointType.Input, FluidPrototypeId.Spark, PipeType.Normal)
                .build()
                .node()
                    .point(ConnectionPointType.Input, FluidPrototypeId.Spark, PipeType.Normal)
                .build()
                .build(),
            new Builder(PropPrototypeId.DoorDouble)
                .node()
                    .point(ConnectionPointType.Input, FluidPrototypeId.Spark, PipeType.Normal)
                .build()
                .node()
                    .point(ConnectionPointType.Input, FluidPrototypeId.Spark, PipeType.Normal)
                .build()
                .build(),
            new Builder(PropPrototypeId.DoorDoubleTwinInput)
                .node()
                    .point(ConnectionPointType.Input, FluidPrototypeId.Spark, PipeType.Normal)
                    .point(ConnectionPointType.Input, FluidPrototypeId.Spark, PipeType.Normal)
                .build()
                .node()
                    .point(ConnectionPointType.Input, FluidPrototypeId.Spark, PipeType.Normal)
                    .point(ConnectionPointType.Input, FluidPrototypeId.Spark, PipeType.Normal)
                .build()
                .build(),
            new Builder(PropPrototypeId.DoorGarage)
                .node()
                    .point(ConnectionPointType.Input, FluidPrototypeId.Spark, PipeType.Normal)
                .build()
                .node()
                    .point(ConnectionPointType.Input, FluidPrototypeId.Spark, PipeType.Normal)
                .build()
                .build(),
            new Builder(PropPrototypeId.EndGoalSink)
                .name("Overclocker")
                .description("Increases the speed of the nearest ship system.")
                .item(InventoryItemPrototypeId.EndGoalSink, 20)
                .upgrade().slot(InventoryItemPrototypeId.PowerCell).build()
                .upgrade().slot(InventoryItemPrototypeId.PlasmaCell).build()
                .node()
                    .point(ConnectionPointType.Input, FluidPrototypeId.Matter, PipeType.Normal)
                .build()
                .build(),
            new Builder(PropPrototypeId.PipePassThrough)
                .node()
                    .point(ConnectionPointType.IntermediateConnection, FluidPrototypeId.None, PipeType.Normal)
                    .point(ConnectionPointType.IntermediateConnection, FluidPrototypeId.None, PipeType.Normal)
                .build()
                .node()
                    .point(ConnectionPointType.IntermediateConnection, FluidPrototypeId.None, PipeType.Normal)
                    .point(ConnectionPointType.IntermediateConnection, FluidPrototypeId.None, PipeType.Normal)
                .build()
                .build(),
            new Builder(PropPrototypeId.Platform)
                .build(),
            new Builder(PropPrototypeId.VendingMachine)
                .item(InventoryItemPrototypeId.VendingMachine, 100)
                .name("Vending Machine")
                .description("Can turn Obtainium into many useful items. New recipes are unlocked by connecting Research Nodes.")
                .build(),
            new Builder(PropPrototypeId.MachineMaker)
                .name("Machine Maker")
                .description("Creates new machines. Works slowly but can be sped up using nearby Overclockers.")
                .build(),
            new Builder(PropPrototypeId.ToolRack)
                .name("Tool Rack")
                .description("A handheld tool that can be refined into Obtainium. The ship will replace it over time.")
                .build(),
            new Builder(PropPrototypeId.CanisterRack)
                .name("Canister Rack")
                .description("Canisters be refined into large amounts of Obtainium. The ship will replace them over time.")
                .build(),
            new Builder(PropPrototypeId.OverheadLocker)
                .name("Overhead Locker")
                .description("Contains equipment that can be refined into Obtainium. The ship will replace it over time.")
                .upgrade().slot(InventoryItemPrototypeId.None).build()
                .build(),
            new Builder(PropPrototypeId.OxyRack)
                .name("Atmo Station")
                .description("The canister can be refined into Obtainium. The ship will replace it over time. ")
                .build(),
            new Builder(PropPrototypeId.LootablePanel)
                .name("Maintenance Panel")
                .description("The tools inside but can be refined into Obtainium. The ship will replace them over time.")
                .upgrade().slot(InventoryItemPrototypeId.None).build()
                .build(),
            new Builder(PropPrototypeId.DoorSingleItem)
                .upgrade().slot(InventoryItemPrototypeId.HackSpike).build()
                .build(),
            new Builder(PropPrototypeId.DoorGarageItem)
                .upgrade().slot(InventoryItemPrototypeId.PowerCell).build()
                .build(),
            new Builder(PropPrototypeId.DoorMaint)
                .upgrade().slot(InventoryItemPrototypeId.OverrideModule).build()
                .build(),
            new Builder(PropPrototypeId.BoxCrate)
                .upgrade().slot(InventoryItemPrototypeId.None).build()
                .build(),
            new Builder(PropPrototypeId.Locker)
                .upgrade().slot(InventoryItemPrototypeId.None).build()
                .build(),
            new Builder(PropPrototypeId.DoorHatch)
                .upgrade().slot(InventoryItemPrototypeId.HackSpike).build()
                .build(),
            new Builder(PropPrototypeId.SourceMulti)
                .upgrade().slot(InventoryItemPrototypeId.PowerCell).build()
                .upgrade().slot(InventoryItemPrototypeId.PowerCell).build()
                .node()
                    .point(ConnectionPointType.Output, FluidPrototypeId.Spark, PipeType.Normal)
                    .point(ConnectionPointType.Output, FluidPrototypeId.Spark, PipeType.Normal)
                    .point(ConnectionPointType.Output, FluidPrototypeId.Spark, PipeType.Normal)
                .build()
                .build(),
            new Builder(PropPrototypeId.SourceSmall)
                .node()
                    .point(ConnectionPointType.Output, FluidPrototypeId.FixFoam, PipeType.Small)
                .build()
                .build(),
            new Builder(PropPrototypeId.CollectableGreenSlate)
                .build(),
            new Builder(PropPrototypeId.CollectablePowerCell)
                .build(),
            new Builder(PropPrototypeId.CollectableGeneric)
                .build(),
            new Builder(PropPrototypeId.CollectableOverrideModule)
                .build(),
            new Builder(PropPrototypeId.CollectableHackSpike)
                .build(),
            new Builder(PropPrototypeId.CollectableComponent)
                .build(),
            new Builder(PropPrototypeId.CollectableStruct)
                .build(),
            new Builder(PropPrototypeId.CollectablePlasmaCell)
                .build(),
            new Builder(PropPrototypeId.JunkObject)
                .build(),
            new Builder(PropPrototypeId.PlaceableLamp)
                .item(InventoryItemPrototypeId.LightUnit, 1)
                .build(),
            new Builder(PropPrototypeId.SubstrateMaker)
                .name("Substrate Maker")
                .build(),
            new Builder(PropPrototypeId.LifeSupport)
                .name("Life Support")
                .build(),
            new Builder(PropPrototypeId.ResearchNode)
                .name("Research Node")
                .upgrade().slot(InventoryItemPrototypeId.Substrate).build()
                .node()
                    .point(ConnectionPointType.Input, FluidPrototypeId.None, PipeType.Normal)
                    .point(ConnectionPointType.Input, FluidPrototypeId.None, PipeType.Normal)
                    .point(ConnectionPointType.Input, FluidPrototypeId.None, PipeType.Normal)
                    .point(ConnectionPointType.Input, FluidPrototypeId.None, PipeType.Small)
                    .point(ConnectionPointType.Output, FluidPrototypeId.None, PipeType.Small)
                .build()
                .build(),
             new Builder(PropPrototypeId.Consolidator)
                .name("Consolidator")
                .description("Turns FixFoam into Scrap.")
                .item(InventoryItemPrototypeId.Consolidator, 100)
                .upgrade().slot(InventoryItemPrototypeId.PowerCell).build()
                .node()
                    .point(ConnectionPointType.Input, FluidPrototypeId.FixFoam, PipeType.Small)
                .build()
                .node()
                    .point(ConnectionPointType.Input, FluidPrototypeId.FixFoam, PipeType.Small)
                .build()
                .node()
                    .point(ConnectionPointType.Input, FluidPrototypeId.FixFoam, PipeType.Small)
                .build()
                .node()
                    .point(ConnectionPointType.Input, FluidPrototypeId.FixFoam, PipeType.Small)
                .build()
                .node()
                    .point(ConnectionPointType.Input, FluidPrototypeId.FixFoam, PipeType.Small)
                .build()
                .node()
                    .point(ConnectionPointType.Input, FluidPrototypeId.FixFoam, PipeType.Small)
                .build()
                .build(),
        };
        // Highest numeric value among the defined PropPrototypeId members. Gaps in the numbering
        // still leave room up to the largest value.
        int maxId = Enumerable.Max(Enum.GetValues(typeof(PropPrototypeId)).Cast<PropPrototypeId>().Select(x => (int)x));
        prototypes = new PropPrototype[maxId + 1];
        foreach (var item in valueList) {
            // Rejects a second builder for the same id instead of letting it overwrite the first.
            SUtil.ReleaseAssert(prototypes[(int)item.id] == null, "");
            prototypes[(int)item.id] = item;
        }
        // Walks every integer up to maxId and requires a prototype for each value that names a
        // defined member other than None. Adding an enum member without a matching builder entry
        // therefore fails here.
        for (byte i = 0; i <= maxId; i++) {
            if (Enum.IsDefined(typeof(PropPrototypeId), i) && i != (int)PropPrototypeId.None) {
                SUtil.ReleaseAssert(prototypes[i] != null, "");
            }
        }
    }

    /// <summary>
    /// Fluent builder for one PropPrototype. A node opened with node() is added to the prototype
    /// only by NodeBuilder.build(). Slots are added as soon as slot() is called, and
    /// UpgradeSlotGroupBuilder.build() only closes the group.
    /// </summary>
    class Builder
    {
        /// <summary>
        /// The nodes and upgradeSlots lists must already be non-null here, since the nested
        /// builders only call Add on them.
        /// </summary>
        public PropPrototype prototype = new PropPrototype();
        /// <summary>
        /// Group number for the next slot() calls. Each UpgradeSlotGroupBuilder.build() raises it
        /// by one, so slots in one upgrade() chain share a group. For EndGoalSink, the PowerCell
        /// slot gets group 0 and the PlasmaCell slot gets group 1.
        /// </summary>
        public int nextSlotGroup = 0;
        /// <summary>
        /// itemId starts as None. build() reads it to decide whether to link an inventory item and
        /// what the default name is.
        /// </summary>
        public Builder(PropPrototypeId id)
        {
            prototype.id = id;
            prototype.itemId = InventoryItemPrototypeId.None;
        }

        /// <summary>
        /// Besides storing craftCost, the item id is what build() uses to point that inventory item
        /// back at this prop.
        /// </summary>
        public Builder item(InventoryItemPrototypeId itemId, int craftCost)
        {
            prototype.itemId = itemId;
            prototype.craftCost = craftCost;
            return this;
        }

        /// <summary>
        /// Optional; build() replaces a missing name with the item id's text.
        /// </summary>
        public Builder name(string name) { prototype.name = name; return this; }
        public Builder description(string description) { prototype.description = description; return this; }

        /// <summary>
        /// The node joins the prototype only when the returned NodeBuilder's build() runs.
        /// </summary>
        public NodeBuilder node() { return new NodeBuilder(this); }
        /// <summary>
        /// Slots added through the returned builder take the current nextSlotGroup until its
        /// build() advances it.
        /// </summary>
        public UpgradeSlotGroupBuilder upgrade() { return new UpgradeSlotGroupBuilder(this); }

        public PropPrototype build() {
            // Reverse link so the inventory item records which prop it places.
            // InventoryItemPrototypes.instance must already exist.
            if (prototype.itemId != InventoryItemPrototypeId.None) {
                InventoryItemPrototypes.instance[prototype.itemId].placedBuildingId = prototype.id;
            }

            // Without name(), the item id's enum text is used. A prop given neither name() nor
            // item(), such as SourceSpark, ends up named after InventoryItemPrototypeId.None.
            if (prototype.name == null) {
                prototype.name = prototype.itemId.ToString();
            }

            // SUtil.DebugAssert throws only when _DEBUG_PLZ is defined, so other builds skip this
            // limit check.
            SUtil.DebugAssert(prototype.nodes.Count <= Prop.MAX_NODE_COUNT, $"{prototype.id} has too many nodes!");

            // The prefab path comes from the enum member name. Renaming a PropPrototypeId member
            // therefore requires renaming the PropPrefabs asset under Resources.
            var originalPrefab = Resources.Load<GameObject>($"PropPrefabs/{prototype.id.ToString()}");
            SUtil.ReleaseAssert(originalPrefab != null, $"couldn't find PropPrefabs/{prototype.id}");
            // The prefab's PropBehaviour must carry the same id, which catches a prefab saved
            // under the wrong name.
            prototype.prefab = originalPrefab.GetComponent<PropBehaviour>();
            SUtil.ReleaseAssert(prototype.prefab, $"PropPrefabs/{prototype.id} is missing PropBehaviour");
            SUtil.ReleaseAssert(prototype.prefab.PropPrototypeId == prototype.id, $"PropPrefabs/{prototype.id} has incorrect PropPrototypeId");
            // Nodes are paired with NodeBody components by position in GetComponentsInChildren
            // order, so the prefab hierarchy decides which node is which.
            var nodeBodies = prototype.prefab.GetComponentsInChildren<NodeBody>();
            SUtil.ReleaseAssert(nodeBodies.Length == prototype.nodes.Count, $"{prototype.id} prefab has {nodeBodies.Length} nodes, prototype has {prototype.nodes.Count}");
            for (int nodeIdx = 0; nodeIdx < prototype.nodes.Count; nodeIdx++) {
                // Within each node, connection points are paired by index with that body's
                // connectionPointBodies array.
                var cpBodies = nodeBodies[nodeIdx].connectionPointBodies;
                var cps = prototype.nodes[nodeIdx].connections;
                SUtil.ReleaseAssert(cpBodies.Length == cps.Count, $"{prototype.id} node {nodeIdx}, prefab has {cpBodies.Length} connection points, prototype has {cps.Count}");
                for (int cpIdx = 0; cpIdx < cps.Count; cpIdx++) {
                    var cpBody = cpBodies[cpIdx];
                    var cp = cps[cpIdx];
                    // Every point must agree with its body on pipe type, direction and fluid. For
                    // the Research Node, the fourth and fifth points must be Small on both sides.
                    SUtil.ReleaseAssert(cpBody.editorOnly_pipeType == cp.pipeType, $"{prototype.id} node {nodeIdx} point {cpIdx}, pipeType in prefab doesn't match prototype");
                    SUtil.ReleaseAssert(cpBody.editorOnly_connectionPointType == cp.connectionType, $"{prototype.id} node {nodeIdx} point {cpIdx}, connectionType in prefab doesn't match prototype");
                    SUtil.ReleaseAssert(cpBody.editorOnly_fluidType == cp.staticItemType, $"{prototype.id} node {nodeIdx} point {cpIdx}, staticItemType in prefab doesn't match prototype");
                }
            }

            // Sockets may appear in any hierarchy order. Each socket's upgradeIndex names a
            // position in upgradeSlots, not a group.
            var itemSockets = prototype.prefab.GetComponentsInChildren<ItemSocket>();
            SUtil.ReleaseAssert(itemSockets.Length == prototype.upgradeSlots.Count, $"{prototype.id} prefab has {itemSockets.Length} sockets, prototype has {prototype.upgradeSlots.Count}");
            // Records which slot positions sockets claim. With the count check above, the range,
            // duplicate and coverage checks make sockets and slots a one-to-one match. For two
            // slots, sockets indexed 0 and 1 pass, while 0 and 0 fail on the duplicate check.
            var usedUpgradeIndices = new bool[prototype.upgradeSlots.Count];
            foreach (var itemSocket in itemSockets) {
                SUtil.ReleaseAssert(itemSocket.upgradeIndex >= 0 && itemSocket.upgradeIndex < prototype.upgradeSlots.Count, $"{prototype.id} prefab has a socket with invalid upgradeIndex {itemSocket.upgradeIndex}");
                SUtil.ReleaseAssert(!usedUpgradeIndices[itemSocket.upgradeIndex], $"{prototype.id} prefab has a socket with duplicate slotIndex {itemSocket.upgradeIndex}");
                usedUpgradeIndices[itemSocket.upgradeIndex] = true;
            }
            for (int i = 0; i < usedUpgradeIndices.Length; i++) {
                SUtil.ReleaseAssert(usedUpgradeIndices[i], $"{prototype.id} prefab is missing socket with upgradeIndex {i}");
            }
            return prototype;
        }
    }
    /// <summary>
    /// Collects points for one NodePrototype and appends it to the owning builder only in build().
    /// </summary>
    class NodeBuilder
    {
        Builder builder;
        NodePrototype node;
        public NodeBuilder(Builder builder)
        {
            this.builder = builder;
            node = new NodePrototype();
        }

        /// <summary>
        /// Points keep their call order, which Builder.build compares against the prefab. pipeType
        /// is Normal when omitted.
        /// </summary>
        public NodeBuilder point(ConnectionPointType connectionType, FluidPrototypeId staticItemType, PipeType pipeType = PipeType.Normal)
        {
            node.connections.Add(
                new ConnectionPointPrototype {pipeType = pipeType, connectionType = connectionType, staticItemType = staticItemType}
            );
            return this;
        }

        /// <summary>
        /// Appends the node after any nodes already added and returns the outer builder so the
        /// chain can continue.
        /// </summary>
        public Builder build() { builder.prototype.nodes.Add(node); return builder; }
    }
    /// <summary>
    /// Writes slots into the owning builder's prototype at once; its build() only ends the group.
    /// </summary>
    class UpgradeSlotGroupBuilder
    {
        Builder builder;
        public UpgradeSlotGroupBuilder(Builder builder) { this.builder = builder; }

        public UpgradeSlotGroupBuilder slot(InventoryItemPrototypeId itemType)
        {
            // All slots from one upgrade() share group = nextSlotGroup. SourceMulti's two separate
            // upgrade() calls put its two PowerCell slots in groups 0 and 1, whereas two slot()
            // calls on one upgrade() would both be in group 0.
            builder.prototype.upgradeSlots.Add(new UpgradeSlotPrototype { itemType = itemType, group = builder.nextSlotGroup });
            return this;
        }

        /// <summary>
        /// Advancing the counter here is what separates groups; slots added after this go into the
        /// next group.
        /// </summary>
        public Builder build() { builder.nextSlotGroup += 1; return builder; }
    }
}
