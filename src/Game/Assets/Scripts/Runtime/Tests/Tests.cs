/*
 * Runs a fixed sequence of scenario checks against the simulation and stops at the first one that
 * fails. Every scenario except packets builds its own fresh World, places props with the helpers
 * below, advances the simulation with tick, and asserts with check. Player actions go through
 * apply, which runs them through a one-off InputActionManager, the same path queued input takes.
 * Most expected states are only computed inside world.update, so each check on satisfaction,
 * storage or unlocks follows at least one tick.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The game's own checks of its rules (`-- run_tests`); the first failing check ends the run with an error.
public static unsafe class Tests
{
    /// <summary>
    /// The order is fixed, and an exception from any scenario skips all the ones after it. args is
    /// not read.
    /// </summary>
    public static void testsMain(string[] args)
    {
        fluids();
        research();
        machines();
        loot();
        substrateAndMachineMaker();
        actions();
        pipes();
        platforms();
        saving();
        packets();
    }

    /// <summary>
    /// Throws instead of logging, so a failure ends the run and its message names the broken rule.
    /// </summary>
    static void check(bool ok, string what)
    {
        if (!ok)
        {
            throw new Exception("check failed: " + what);
        }
    }

    /// <summary>
    /// Places the prop at (x, 0, 0) with a zero rotation vector. Tests give different x values when
    /// distance matters, such as which machine maker is nearest to a sink.
    /// </summary>
    static Prop* place(World world, PropPrototypeId id, float x = 0)
    {
        return PropLogic.placeProp(world, id, new Vec3f(x, 0, 0), new Vec3f());
    }

    /// <summary>
    /// Makes two lookups: prop to node handle to node, then node to connection point handle to
    /// point. Both go through world.get.
    /// </summary>
    static ConnectionPoint* point(World world, Prop* prop, int node, int index)
    {
        return world.get(world.get(prop->getNode(node))->getConnectionPoint(index));
    }

    /// <summary>
    /// The source side always uses node 0 of from, and toNode picks the node on the target. It
    /// first asserts that whyCantConnect returns null, so an illegal connection fails the run
    /// instead of being skipped.
    /// </summary>
    static void pipe(World world, Prop* from, int fromIndex, Prop* to, int toIndex, int toNode = 0)
    {
        ConnectionPoint* a = point(world, from, 0, fromIndex);
        ConnectionPoint* b = point(world, to, toNode, toIndex);
        check(PropLogic.whyCantConnect(world, a, b) == null, "pipe can connect");
        PropLogic.connect(world, a, b);
    }

    static bool satisfied(World world, Prop* prop, int node = 0)
    {
        return world.get(prop->getNode(node))->satisfied;
    }

    /// <summary>
    /// Each iteration is one world.update. A count of zero or less runs no update.
    /// </summary>
    static void tick(World world, int ticks = 1)
    {
        for (int i = 0; i < ticks; i++)
        {
            world.update();
        }
    }

    static void fluids()
    {
        World world = new World();
        Prop* spark = place(world, PropPrototypeId.SourceSpark);
        Prop* door = place(world, PropPrototypeId.DoorSingle);
        pipe(world, spark, 0, door, 0);
        // Satisfaction is computed during update, so the check must follow a tick.
        tick(world);
        // Only node 0 of the door is piped, so node 1 must stay unsatisfied, which shows feeding
        // is per node.
        check(satisfied(world, door, 0) && !satisfied(world, door, 1), "a source feeds the input it is piped to");

        Prop* aether = place(world, PropPrototypeId.SourceAether);
        Prop* refinery = place(world, PropPrototypeId.Refinery);
        Prop* bioVat = place(world, PropPrototypeId.BioVat);
        Prop* spark2 = place(world, PropPrototypeId.SourceSpark);
        Prop* sphere = place(world, PropPrototypeId.IntermediatePipeSphere);
        Prop* passThrough = place(world, PropPrototypeId.PipePassThrough);
        Prop* door2 = place(world, PropPrototypeId.DoorSingle);
        // Connects refinery point 1 to bioVat point 1 before any source exists, so both machines
        // must stay idle.
        pipe(world, refinery, 1, bioVat, 1);
        tick(world);
        check(!satisfied(world, refinery) && !satisfied(world, bioVat), "an unfed machine does nothing");
        pipe(world, aether, 0, refinery, 0);
        tick(world);
        // Once aether reaches it, the refinery is satisfied. The bioVat stays unsatisfied because
        // its point 3 has no feed yet.
        check(satisfied(world, refinery) && !satisfied(world, bioVat), "a machine needs every typed input");
        pipe(world, spark2, 0, sphere, 0);
        pipe(world, sphere, 1, passThrough, 0);
        // Spark passes through the sphere and the pass-through into bioVat point 3. The next pipe
        // carries bioVat point 2 on to door2, showing that a satisfied machine's output feeds
        // further props.
        pipe(world, passThrough, 1, bioVat, 3);
        pipe(world, bioVat, 2, door2, 0);
        tick(world);
        check(satisfied(world, bioVat) && satisfied(world, door2), "fluid goes through junctions and on from a machine's outputs");

        Prop* flux = place(world, PropPrototypeId.SourceFlux);
        Prop* door3 = place(world, PropPrototypeId.DoorSingle);
        pipe(world, flux, 0, door3, 0);
        tick(world);
        // Flux does not satisfy the door. The check looks at both the node flag and the connection
        // point's own flag.
        check(!satisfied(world, door3) && point(world, door3, 0, 0)->satisfied == false, "a wrong fluid doesn't satisfy");

        Prop* a = place(world, PropPrototypeId.IntermediatePipeSphere);
        Prop* b = place(world, PropPrototypeId.IntermediatePipeSphere);
        // The two spheres are joined at both points, with no source. After a tick both must be
        // unsatisfied, so a closed loop gives no fluid on its own.
        pipe(world, a, 0, b, 0);
        pipe(world, a, 1, b, 1);
        tick(world);
        check(!satisfied(world, a) && !satisfied(world, b), "a loop doesn't feed itself");

        // Disconnecting is given only the door's end of the pipe.
        PropLogic.disconnect(world, point(world, door, 0, 0));
        tick(world);
        check(!satisfied(world, door), "a removed pipe stops the flow");
    }

    static void research()
    {
        World world = new World();
        Prop* node = place(world, PropPrototypeId.ResearchNode);
        // The research target is written straight into the prop's data rather than set through an
        // action.
        node->data.researchNode.researchId = ResearchId.Pipes;
        tick(world);
        // Base is unlocked from the start. Pipes stays locked while upgrade slot 0 (the substrate)
        // is empty.
        check(world.data.researchData.getUnlocked(ResearchId.Base) && !world.data.researchData.getUnlocked(ResearchId.Pipes), "research needs its substrate");
        node->setUpgraded(0, true);
        tick(world);
        check(world.data.researchData.getUnlocked(ResearchId.Pipes), "a fed research node with substrate unlocks");
        // After the input's fluid type is changed to Spark, the unlock is withdrawn on the next
        // tick. Unlocks are re-evaluated every tick rather than kept.
        point(world, node, 0, 0)->setStaticItemType(world, FluidPrototypeId.Spark);
        tick(world);
        check(!world.data.researchData.getUnlocked(ResearchId.Pipes), "an unfed research node locks again");
    }

    static void machines()
    {
        World world = new World();
        Prop* consolidator = place(world, PropPrototypeId.Consolidator);
        // Two SourceSmall props feed consolidator node 0 and node 1 through toNode.
        pipe(world, place(world, PropPrototypeId.SourceSmall), 0, consolidator, 0, 0);
        pipe(world, place(world, PropPrototypeId.SourceSmall), 0, consolidator, 0, 1);
        // 2999 ticks yield nothing and the 3000th yields 2, one scrap per fed node. This pins the
        // cycle at 3000 ticks.
        tick(world, 2999);
        check(consolidator->data.itemMaker.storedCount == 0, "a consolidator waits for its cycle");
        tick(world);
        check(consolidator->data.itemMaker.storedCount == 2, "a consolidator makes a scrap per fed node");
        // Runs 20 more cycles, which is enough to reach maxStored, and asserts storage stops
        // there.
        tick(world, 3000 * 20);
        check(consolidator->data.itemMaker.storedCount == consolidator->data.itemMaker.maxStored, "a consolidator stops when full");

        Prop* recycler = place(world, PropPrototypeId.Recycler);
        // Two scrap are put straight into the recycler's input, with no action involved.
        recycler->data.itemMaker.inputCount = 2;
        tick(world, PropLogic.ticksPerRecycle);
        check(recycler->data.itemMaker.storedCount == 0, "an unfed recycler does nothing");
        pipe(world, place(world, PropPrototypeId.SourceSpark), 0, recycler, 0);
        // One tick more than ticksPerRecycle. Afterwards one scrap is consumed and one obtainium
        // is stored.
        tick(world, PropLogic.ticksPerRecycle + 1);
        check(recycler->data.itemMaker.storedCount == 1 && recycler->data.itemMaker.inputCount == 1, "a fed recycler turns scrap into obtainium");
    }

    static void loot()
    {
        World world = new World();
        Prop* rack = place(world, PropPrototypeId.ToolRack);
        rack->data.refreshable.maxAmount = 2;
        rack->data.refreshable.amountPerPull = 1;
        // UInt64.MaxValue marks that no refill is scheduled yet.
        check(rack->data.refreshable.nextRefreshTick == UInt64.MaxValue, "nothing scheduled at first");
        tick(world);
        ulong due = rack->data.refreshable.nextRefreshTick;
        // With amountPerPull 1 the first tick schedules the refill at tick 3000.
        check(due == 3000, "a refill is scheduled 3000 ticks per pull ahead");
        // One tick plus due - 1 ticks gives 3000 updates with nothing stored. The refill lands on
        // the next update, the 3001st.
        tick(world, (int)due - 1);
        check(rack->data.refreshable.storedAmount == 0, "no refill before it is due");
        tick(world);
        check(rack->data.refreshable.storedAmount == 1, "a refill comes when due");
    }

    static void substrateAndMachineMaker()
    {
        World world = new World();
        tick(world, PropLogic.ticksPerSubstrate);
        // After exactly ticksPerSubstrate ticks, one substrate is available and the next
        // completion reads 0.
        check(PropLogic.getAvailableSubstrates(world) == 1 && PropLogic.GetNextSubstrateCompletion(world) == 0, "substrates come at a steady pace");
        tick(world, PropLogic.ticksPerSubstrate * 10);
        check(PropLogic.getAvailableSubstrates(world) == PropLogic.substrateCap, "substrates stop at the cap");

        Prop* maker = place(world, PropPrototypeId.MachineMaker);
        // The sink sits at x = 2 and the second maker at x = 100, so the first maker at x = 0 is
        // the sink's nearest.
        Prop* sink = place(world, PropPrototypeId.EndGoalSink, 2);
        place(world, PropPrototypeId.MachineMaker, 100);
        int before = maker->data.machineMaker.storedGoalJuice;
        tick(world);
        // alone is the maker's per-tick gain with no overclocker fed.
        int alone = maker->data.machineMaker.storedGoalJuice - before;
        pipe(world, place(world, PropPrototypeId.SourceMatter), 0, sink, 0);
        // Two ticks let the Matter feed reach the sink before the fed rate is measured.
        tick(world, 2);
        int fed = maker->data.machineMaker.storedGoalJuice;
        tick(world);
        fed = maker->data.machineMaker.storedGoalJuice - fed;
        sink->setUpgraded(0, true);
        int upgraded = maker->data.machineMaker.storedGoalJuice;
        tick(world);
        upgraded = maker->data.machineMaker.storedGoalJuice - upgraded;
        // The fed sink adds 1000 per tick to the nearest maker, and the upgraded sink adds 2000.
        check(alone > 0 && fed == alone + 1000 && upgraded == alone + 2000, "an overclocker speeds its nearest machine maker");
        // The maker still gains alone + 2000 per tick, so this many ticks overshoots the target.
        // Asserting equality shows storage clamps at machineMakerGoalJuiceNeeded.
        tick(world, Constants.machineMakerGoalJuiceNeeded / alone);
        check(maker->data.machineMaker.storedGoalJuice == Constants.machineMakerGoalJuiceNeeded, "goal juice stops when full");
    }

    /// <summary>
    /// A fresh manager per call means only this one action is applied, straight away.
    /// </summary>
    static void apply<T>(World world, T action) where T : unmanaged, IInputAction
    {
        InputActionManager manager = new InputActionManager();
        manager.add(action);
        InputActionManager.apply(world, manager.inputActions);
    }

    /// <summary>
    /// Counts allocated slabs, which is the number of live props.
    /// </summary>
    static int propCount(World world)
    {
        int count = 0;
        for (int i = 0; i < world.props.slabs.size; i++)
        {
            count += world.props.slabs.get(i)->slabHeader.allocated ? 1 : 0;
        }
        return count;
    }

    static void actions()
    {
        World world = new World();
        apply(world, new PlacePropUsingItemData() { propPrototypeId = PropPrototypeId.BioVat });
        check(propCount(world) == 0, "no placing without the item");
        world.data.inventory.add(InventoryItemPrototypeId.BioVat, 1);
        apply(world, new PlacePropUsingItemData() { propPrototypeId = PropPrototypeId.BioVat });
        // One placement consumes exactly one BioVat item.
        check(propCount(world) == 1 && world.data.inventory.getCount(InventoryItemPrototypeId.BioVat) == 0, "placing uses one item");

        Prop* sink = place(world, PropPrototypeId.EndGoalSink);
        var fill = new SetPropUpgradeSlotData() { prop = new PropNetworkIdentifier(sink), index = 0, upgraded = true };
        apply(world, fill);
        check(!sink->getUpgraded(0), "no filling without the item");
        world.data.inventory.add(InventoryItemPrototypeId.PowerCell, 2);
        // With 2 cells, the second fill leaves 1, because a slot that is already filled takes
        // nothing more.
        apply(world, fill);
        apply(world, fill);
        check(sink->getUpgraded(0) && world.data.inventory.getCount(InventoryItemPrototypeId.PowerCell) == 1, "a slot takes one item once");
        // Emptying the slot returns the cell: 1 + 1 = 2.
        apply(world, new SetPropUpgradeSlotData() { prop = new PropNetworkIdentifier(sink), index = 0, upgraded = false });
        check(!sink->getUpgraded(0) && world.data.inventory.getCount(InventoryItemPrototypeId.PowerCell) == 2, "emptying a slot gives the item back");

        Prop* rack = place(world, PropPrototypeId.CanisterRack);
        rack->data.refreshable.storedAmount = 3;
        rack->data.refreshable.amountPerPull = 2;
        rack->data.refreshable.itemGiven = InventoryItemPrototypeId.Scrap;
        var disintegrate = new DisintegrateData() { prop = new PropNetworkIdentifier(rack) };
        apply(world, disintegrate);
        check(rack->data.refreshable.storedAmount == 3, "no disintegrating without a charge");
        world.data.inventory.add(InventoryItemPrototypeId.DisintegratorCharge, 1);
        apply(world, disintegrate);
        // The pull removes amountPerPull from storage (3 - 2 = 1) and gives 2 scrap. The count
        // stays 3 (BioVat, sink, rack), so the rack is not removed.
        check(rack->data.refreshable.storedAmount == 1 && world.data.inventory.getCount(InventoryItemPrototypeId.Scrap) == 2 && propCount(world) == 3, "loot gives a pull for a charge and stays");

        Prop* collectable = place(world, PropPrototypeId.CollectablePowerCell);
        collectable->data.collectable.givenItem = InventoryItemPrototypeId.PowerCell;
        collectable->data.collectable.amount = 1;
        var collect = new CollectCollectableData() { prop = new PropNetworkIdentifier(collectable) };
        apply(world, collect);
        apply(world, collect);
        // The second collect does nothing: 2 + 1 = 3 cells. The count is back to 3, so the
        // collectable was removed after the first collect.
        check(world.data.inventory.getCount(InventoryItemPrototypeId.PowerCell) == 3 && propCount(world) == 3, "a collectable gives once and goes");

        Prop* vending = place(world, PropPrototypeId.VendingMachine);
        var craft = new CraftRecipeData() { machine = new PropNetworkIdentifier(vending), recipe = InventoryItemPrototypeId.Recycler };
        world.data.inventory.add(InventoryItemPrototypeId.Obtainium, 49);
        apply(world, craft);
        // 49 obtainium is one short. The next add makes 50, and the craft then uses all of it.
        check(world.data.inventory.getCount(InventoryItemPrototypeId.Recycler) == 0, "no crafting without enough obtainium");
        world.data.inventory.add(InventoryItemPrototypeId.Obtainium, 1);
        apply(world, craft);
        check(world.data.inventory.getCount(InventoryItemPrototypeId.Recycler) == 1 && world.data.inventory.getCount(InventoryItemPrototypeId.Obtainium) == 0, "crafting costs the building's craft cost");

        apply(world, new CycleGoalSinkInputData() { goalSink = new PropNetworkIdentifier(sink) });
        // The sink's input starts from a default type, and cycling must step over fluids that have
        // no goal-sink value.
        check(point(world, sink, 0, 0)->staticItemType == FluidPrototypeId.Endo, "cycling skips fluids without a goal-sink value");
    }

    static void pipes()
    {
        World world = new World();
        Prop* door = place(world, PropPrototypeId.DoorSingle);
        Prop* small = place(world, PropPrototypeId.SourceSmall);
        Prop* spark = place(world, PropPrototypeId.SourceSpark);
        Prop* twin = place(world, PropPrototypeId.DoorDoubleTwinInput);
        // SourceSmall and the door's input use different pipe types.
        check(PropLogic.whyCantConnect(world, point(world, small, 0, 0), point(world, door, 0, 0)) != null, "pipe types must match");
        // Both points belong to node 0 of the same prop.
        check(PropLogic.whyCantConnect(world, point(world, twin, 0, 0), point(world, twin, 0, 1)) != null, "a node can't be piped to itself");
        // Connects by self-handles through a network action, not by pointers.
        apply(world, new ConnectPipeData() { from = new ConnectionPointNetworkIdentifier(point(world, spark, 0, 0)->getHandleToSelf()), to = new ConnectionPointNetworkIdentifier(point(world, door, 0, 0)->getHandleToSelf()) });
        check(point(world, door, 0, 0)->connectedTo == point(world, spark, 0, 0)->getHandleToSelf(), "a pipe joins both ends");
        // spark's point is already taken, so it cannot also join the door's node 1.
        check(PropLogic.whyCantConnect(world, point(world, spark, 0, 0), point(world, door, 1, 0)) != null, "a connected end is not free");
        // Only the door's end is given, yet both ends must become free.
        apply(world, new RemovePipeData() { end = new ConnectionPointNetworkIdentifier(point(world, door, 0, 0)->getHandleToSelf()) });
        check(point(world, spark, 0, 0)->connectedTo == ConnectionPointHandle.Null, "removing a pipe frees both ends");
    }

    static void platforms()
    {
        World world = new World();
        var ground = new PlatformPointNetworkIdentifier(new Vec3f(0, 0, 0), true);
        // The second argument marks whether the point is grounded.
        var air = new PlatformPointNetworkIdentifier(new Vec3f(10, 5, 0), false);
        apply(world, new PlacePlatformData() { start = ground, end = air });
        check(propCount(world) == 2, "a segment makes both its platforms");
        Prop* a = null, b = null;
        // The platforms are told apart by their grounded flag.
        for (int i = 0; i < world.props.slabs.size; i++)
        {
            Prop* p = world.props.slabs.get(i);
            if (p->slabHeader.allocated)
            {
                if (p->data.platform.grounded) { a = p; } else { b = p; }
            }
        }
        check(a->data.platform.next == b->getHandleToSelf() && b->data.platform.previous == a->getHandleToSelf(), "the end is linked as the next of the start");
        // From the floating b to another floating point must be refused.
        apply(world, new PlacePlatformData() { start = new PlatformPointNetworkIdentifier(b), end = new PlatformPointNetworkIdentifier(new Vec3f(15, 5, 0), false) });
        check(propCount(world) == 2, "after a floating platform the next must be grounded");
        // From (10, 5, 0) to (30, 0, 0) is about 20.6 m, which is over the 15 m limit.
        apply(world, new PlacePlatformData() { start = new PlatformPointNetworkIdentifier(b), end = new PlatformPointNetworkIdentifier(new Vec3f(30, 0, 0), true) });
        check(propCount(world) == 2, "a segment longer than 15 m is refused");
        // a already has b as its next, so a second segment from a is refused.
        apply(world, new PlacePlatformData() { start = new PlatformPointNetworkIdentifier(a), end = new PlatformPointNetworkIdentifier(new Vec3f(0, 0, 5), true) });
        check(propCount(world) == 2, "a platform has one next");
        apply(world, new RemovePlatformData() { platform = new PropNetworkIdentifier(b) });
        // Removing b leaves a with PropHandle.Null as its next.
        check(propCount(world) == 1 && a->data.platform.next == PropHandle.Null, "deleting a platform unlinks its neighbours");
    }

    static void saving()
    {
        World world = new World();
        Prop* spark = place(world, PropPrototypeId.SourceSpark);
        // Placed at x = 3 so its position can be checked after loading.
        Prop* door = place(world, PropPrototypeId.DoorSingle, 3);
        pipe(world, spark, 0, door, 0);
        door->setUpgraded(0, true);
        world.data.inventory.add(InventoryItemPrototypeId.Scrap, 7);
        NetworkManager.writePlayer(world, new PlayerData() { id = new NetUid(Guid.NewGuid()), position = new Vec3f(1, 2, 3) });
        tick(world, 100);
        byte[] saved = world.save();

        World loaded = new World();
        // The loaded world already holds a Recycler, so the byte-equal check also proves that load
        // replaces existing contents instead of merging with them.
        place(loaded, PropPrototypeId.Recycler);
        loaded.load(saved);
        check(((ReadOnlySpan<byte>)loaded.save()).SequenceEqual(saved), "load(save()) gives back the same world");
        check(loaded.data.currentTick == 100 && loaded.data.inventory.getCount(InventoryItemPrototypeId.Scrap) == 7 && loaded.data.players.get(0).position.z == 3, "saved data comes back");
        Prop* loadedDoor = loaded.get(door->getHandleToSelf());
        // A handle taken from the old world resolves in the loaded one, so handles survive a save
        // and load.
        check(loadedDoor->position.x == 3 && point(loaded, loadedDoor, 0, 0)->connectedTo == point(world, door, 0, 0)->connectedTo, "saved props and pipes come back");
    }

    static void packets()
    {
        var queue = new Queue<byte[]>();
        for (int i = 0; i < 10; i++)
        {
            // Each action is 20 bytes, and byte 0 holds its index so the order can be checked
            // after unpacking.
            queue.Enqueue(new byte[20] { (byte)i, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19 });
        }
        ClientToServerPacket packet = new ClientToServerPacket();
        packet.pack(queue);
        List<byte[]> unpacked = packet.unpack();
        // 7 actions fit and 3 stay queued. unpacked[6] starting with 6 and ending with 19 shows
        // the order and the bytes are kept.
        check(unpacked.Count == 7 && queue.Count == 3 && unpacked[6][0] == 6 && unpacked[6][19] == 19, "actions that don't fit wait for the next packet");
    }
}
