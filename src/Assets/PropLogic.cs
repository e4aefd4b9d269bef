/*
 * Runs the per-tick simulation over slab-allocated props, nodes and connection points. Each tick,
 * update first recomputes which fluid reaches each point and which nodes are satisfied. It then
 * rebuilds research unlocks, advances the shared substrate counter and steps each prop by its
 * kind. The fluid pass must run first, because research nodes, recyclers, consolidators and goal
 * sinks read the node satisfied flags it leaves behind. placeProp and setupProp build a prop's
 * nodes and points from its prototype and link each back to its owner; removeProp disconnects and
 * frees them again.
 */
using System;

// The sim's rules: how props are made and what each tick does to them.
public static unsafe class PropLogic
{
    public const int substrateCap = 3;
    /// <summary>
    /// 60 * 30 = 1800 ticks. getSecondsUntilNextMachine divides ticks by 60 to get seconds, so at
    /// that rate one substrate takes 30 seconds.
    /// </summary>
    public const int ticksPerSubstrate = 60 * 30;
    /// <summary>
    /// 300 ticks, which is 5 seconds per recycled item at 60 ticks a second.
    /// </summary>
    public const int ticksPerRecycle = 60 * 5;
    public const ulong ticksPerConsolidation = 3000;
    /// <summary>
    /// The refresh delay scales with the pull size. For example, an amountPerPull of 2 waits 6000
    /// ticks.
    /// </summary>
    public const ulong ticksPerRefreshPerAmount = 3000;

    /// <summary>
    /// Precondition: prototypeId is already set, as placeProp does. Nodes are created in prototype
    /// order, so node n of the prop matches prototype.nodes[n], and each point's indexInOwner
    /// matches its position in that node prototype's connections list.
    /// </summary>
    public static void setupProp(World world, Prop* prop)
    {
        PropPrototype prototype = PropPrototypes.instance[prop->prototypeId];
        PropHandle self = prop->getHandleToSelf();
        prop->nodeCount = prototype.nodes.Count;
        for (int n = 0; n < prototype.nodes.Count; n++)
        {
            NodeHandle nodeHandle = world.nodes.allocate();
            prop->setNode(n, nodeHandle);
            Node* node = world.get(nodeHandle);
            node->owner = self;
            node->indexInOwner = n;
            for (int c = 0; c < prototype.nodes[n].connections.Count; c++)
            {
                ConnectionPointPrototype cpPrototype = prototype.nodes[n].connections[c];
                ConnectionPointHandle cpHandle = world.connectionPoints.allocate();
                ConnectionPoint* cp = world.get(cpHandle);
                cp->connectionType = cpPrototype.connectionType;
                cp->pipeType = cpPrototype.pipeType;
                cp->setStaticItemType(world, cpPrototype.staticItemType);
                cp->owner = nodeHandle;
                cp->indexInOwner = c;
                node->addConnectionPoint(cpHandle);
            }
        }

        // Refreshable props start with MaxValue, meaning unarmed, so updateRefreshable schedules
        // their first refresh on the next tick unless they are already full. Every other prop
        // writes 0 into these shared bytes.
        prop->data.refreshable.nextRefreshTick = isRefreshable(prop->prototypeId) ? UInt64.MaxValue : 0;
        // Recyclers get both an input cap and a stored cap. Consolidators only get a stored cap,
        // because their intake comes from satisfied nodes rather than from an input count.
        if (prop->prototypeId == PropPrototypeId.Recycler)
        {
            prop->data.itemMaker.maxInput = 20;
            prop->data.itemMaker.maxStored = 20;
        }
        else if (prop->prototypeId == PropPrototypeId.Consolidator)
        {
            prop->data.itemMaker.maxStored = 20;
        }
    }

    public static bool isRefreshable(PropPrototypeId id)
    {
        return id == PropPrototypeId.ToolRack || id == PropPrototypeId.CanisterRack || id == PropPrototypeId.OverheadLocker
            || id == PropPrototypeId.OxyRack || id == PropPrototypeId.LootablePanel;
    }

    public static void update(World world)
    {
        updateFluids(world);
        updateResearch(world);

        // The && short-circuits, so progress only advances while the count is below the cap. For
        // example, with count 2 and progress 1799, the increment reaches 1800, the count becomes 3
        // and progress resets to 0. After that nothing advances until the count drops below 3.
        if (world.data.substrateCount < substrateCap && ++world.data.substrateProgress >= ticksPerSubstrate)
        {
            world.data.substrateCount++;
            world.data.substrateProgress = 0;
        }

        // This loop walks every slab slot, including freed ones, and skips any slot whose header
        // says it is unallocated.
        for (int i = 0; i < world.props.slabs.size; i++)
        {
            Prop* prop = world.props.slabs.get(i);
            if (!prop->slabHeader.allocated)
            {
                continue;
            }
            if (prop->prototypeId == PropPrototypeId.Consolidator)
            {
                updateConsolidator(world, prop);
            }
            else if (prop->prototypeId == PropPrototypeId.Recycler)
            {
                updateRecycler(world, prop);
            }
            else if (prop->prototypeId == PropPrototypeId.MachineMaker)
            {
                // Juice is clamped at machineMakerGoalJuiceNeeded. getGoalJuicePerTick scans every
                // prop each time it is called, and it is called once per machine maker per tick.
                prop->data.machineMaker.storedGoalJuice = Math.Min(Constants.machineMakerGoalJuiceNeeded,
                    prop->data.machineMaker.storedGoalJuice + getGoalJuicePerTick(world, prop));
            }
            else if (isRefreshable(prop->prototypeId))
            {
                updateRefreshable(world, prop);
            }
        }
    }

    /// <summary>
    /// Returns the fluid currently on the point at the other end of cp's pipe, or None when cp has
    /// no partner.
    /// </summary>
    static FluidPrototypeId reaching(World world, ConnectionPoint* cp)
    {
        ConnectionPoint* other = world.tryGet(cp->connectedTo);
        return other == null ? FluidPrototypeId.None : other->currentItemType;
    }

    /// <summary>
    /// First resets every allocated point to carry no fluid, sit at the maximum distance and be
    /// unsatisfied, and clears the flag on every node slot. It then repeats passes until one pass
    /// changes nothing. A node only reports a change when it becomes satisfied, and satisfied nodes
    /// are skipped afterwards. So every pass but the last satisfies at least one more node, and the
    /// loop ends after at most node-count + 1 passes.
    /// </summary>
    static void updateFluids(World world)
    {
        for (int i = 0; i < world.connectionPoints.slabs.size; i++)
        {
            ConnectionPoint* cp = world.connectionPoints.slabs.get(i);
            if (!((SlabHeader*)cp)->allocated)
            {
                continue;
            }
            // Clearing the fluid every tick means fluid only exists where this tick's propagation
            // put it, so a disconnected pipe stops carrying fluid at once.
            cp->currentItemType = FluidPrototypeId.None;
            cp->distanceFromProducer = short.MaxValue;
            cp->satisfied = false;
        }
        for (int i = 0; i < world.nodes.slabs.size; i++)
        {
            world.nodes.slabs.get(i)->satisfied = false;
        }

        // Fluids only ever spread from a producer, first come first kept, so a loop can't feed itself.
        bool changed = true;
        while (changed)
        {
            changed = false;
            for (int i = 0; i < world.nodes.slabs.size; i++)
            {
                Node* node = world.nodes.slabs.get(i);
                if (!node->slabHeader.allocated || node->satisfied || node->connectionPointCount == 0)
                {
                    continue;
                }
                // Intermediate nodes relay whatever fluid arrives; all other nodes must have their
                // inputs met before they emit.
                changed |= node->isIntermediateNode(world) ? carryThrough(world, node) : trySatisfy(world, node);
            }
        }
    }

    /// <summary>
    /// A node is satisfied when each Input point either needs no fluid (static type None) or
    /// receives exactly its static fluid. A node with no inputs is therefore satisfied on the first
    /// pass and acts as a producer. Its Output points then carry their static fluid at distance 0.
    /// </summary>
    static bool trySatisfy(World world, Node* node)
    {
        bool satisfied = true;
        for (int c = 0; c < node->connectionPointCount; c++)
        {
            ConnectionPoint* cp = world.get(node->getConnectionPoint(c));
            if (cp->connectionType == ConnectionPointType.Input)
            {
                cp->satisfied = cp->staticItemType == FluidPrototypeId.None || reaching(world, cp) == cp->staticItemType;
                // The &= does not stop the loop early, so every input's own satisfied flag is
                // updated even after an earlier input has failed.
                satisfied &= cp->satisfied;
            }
        }
        if (!satisfied)
        {
            return false;
        }
        node->satisfied = true;
        for (int c = 0; c < node->connectionPointCount; c++)
        {
            ConnectionPoint* cp = world.get(node->getConnectionPoint(c));
            if (cp->connectionType == ConnectionPointType.Output)
            {
                cp->currentItemType = cp->staticItemType;
                cp->distanceFromProducer = 0;
            }
        }
        return true;
    }

    /// <summary>
    /// Takes the first point, in index order, that has fluid arriving. It copies that fluid to
    /// every other point of the node at one more than the sender's distance. For example, a
    /// producer output at distance 0 gives a relay's outputs distance 1, and the next relay's
    /// outputs get distance 2. Returns false and leaves the node unsatisfied if nothing arrives.
    /// </summary>
    static bool carryThrough(World world, Node* node)
    {
        for (int c = 0; c < node->connectionPointCount; c++)
        {
            ConnectionPoint* from = world.get(node->getConnectionPoint(c));
            FluidPrototypeId fluid = reaching(world, from);
            if (fluid == FluidPrototypeId.None)
            {
                continue;
            }
            // The partner point exists here, because reaching returned a fluid other than None.
            short distance = (short)(world.get(from->connectedTo)->distanceFromProducer + 1);
            for (int o = 0; o < node->connectionPointCount; o++)
            {
                ConnectionPoint* to = world.get(node->getConnectionPoint(o));
                if (o != c)
                {
                    to->currentItemType = fluid;
                    to->distanceFromProducer = distance;
                }
            }
            node->satisfied = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Rebuilds the unlock set from scratch every tick. Base is always unlocked, plus the research
    /// of each ResearchNode whose node 0 is satisfied and whose upgrade slot 0 is filled. Removing
    /// or starving such a node relocks its research on the next tick.
    /// </summary>
    static void updateResearch(World world)
    {
        world.data.researchData = default;
        world.data.researchData.setUnlocked(ResearchId.Base, true);
        for (int i = 0; i < world.props.slabs.size; i++)
        {
            Prop* prop = world.props.slabs.get(i);
            if (prop->slabHeader.allocated && prop->prototypeId == PropPrototypeId.ResearchNode
                && world.get(prop->getNode(0))->satisfied && prop->getUpgraded(0))
            {
                world.data.researchData.setUnlocked(prop->data.researchNode.researchId, true);
            }
        }
    }

    public static int getSatisfiedNodeCount(World world, Prop* prop)
    {
        int count = 0;
        for (int n = 0; n < prop->nodeCount; n++)
        {
            if (world.get(prop->getNode(n))->satisfied)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Fires on ticks where currentTick + 1 is a multiple of 3000, that is 2999, 5999 and so on. It
    /// adds one per satisfied node, capped at maxStored. For example, 2 satisfied nodes with 19
    /// stored and a cap of 20 gives 20.
    /// </summary>
    static void updateConsolidator(World world, Prop* prop)
    {
        if ((world.data.currentTick + 1) % ticksPerConsolidation == 0)
        {
            prop->data.itemMaker.storedCount = Math.Min(prop->data.itemMaker.maxStored,
                prop->data.itemMaker.storedCount + getSatisfiedNodeCount(world, prop));
        }
    }

    /// <summary>
    /// Progress only advances while node 0 is satisfied, input remains and storage has room. When
    /// one of these stops, progress is kept rather than reset, and it resumes later from the same
    /// value.
    /// </summary>
    static void updateRecycler(World world, Prop* prop)
    {
        ref ItemMakerData maker = ref prop->data.itemMaker;
        if (!world.get(prop->getNode(0))->satisfied || maker.inputCount == 0 || maker.storedCount >= maker.maxStored)
        {
            return;
        }
        if (++maker.progress >= ticksPerRecycle)
        {
            maker.progress = 0;
            maker.inputCount--;
            maker.storedCount++;
        }
    }

    /// <summary>
    /// Works as a small state machine. When full, the timer is disarmed. When unarmed and not full,
    /// it is scheduled for currentTick + 3000 × amountPerPull. When due, amountPerPull is added,
    /// capped at maxAmount, and the timer is disarmed so the next tick reschedules it. For example,
    /// with a max of 5, a pull of 2 and 0 stored at tick 100: refresh at 6100 gives 2 stored, and
    /// tick 6101 schedules 12101.
    /// </summary>
    static void updateRefreshable(World world, Prop* prop)
    {
        // The ref writes straight into the prop's own data, not into a copy.
        ref RefreshableData loot = ref prop->data.refreshable;
        if (loot.storedAmount >= loot.maxAmount)
        {
            loot.nextRefreshTick = UInt64.MaxValue;
        }
        else if (loot.nextRefreshTick == UInt64.MaxValue)
        {
            loot.nextRefreshTick = world.data.currentTick + ticksPerRefreshPerAmount * (ulong)loot.amountPerPull;
        }
        else if (world.data.currentTick >= loot.nextRefreshTick)
        {
            loot.storedAmount = Math.Min(loot.maxAmount, loot.storedAmount + loot.amountPerPull);
            loot.nextRefreshTick = UInt64.MaxValue;
        }
    }

    /// <summary>
    /// Returns zero unless node 0 is satisfied. The base value is indexed by the static fluid type
    /// of node 0's first connection point and doubles for each filled upgrade slot. For example, a
    /// base of 2000 with two filled slots gives 8000.
    /// </summary>
    public static int getGoalSinkEffort(World world, Prop* goalSink)
    {
        if (!world.get(goalSink->getNode(0))->satisfied)
        {
            return 0;
        }
        int effort = Constants.goalSinkNodeValues[(int)world.get(world.get(goalSink->getNode(0))->getConnectionPoint(0))->staticItemType];
        for (int i = 0; i < PropPrototypes.instance[goalSink->prototypeId].upgradeSlots.Count; i++)
        {
            if (goalSink->getUpgraded(i))
            {
                effort *= 2;
            }
        }
        return effort;
    }

    /// <summary>
    /// Starts from the base 1000 and adds the effort of every EndGoalSink whose nearest
    /// MachineMaker is this one, so each sink feeds exactly one maker.
    /// </summary>
    static int getGoalJuicePerTick(World world, Prop* machineMaker)
    {
        int juice = Constants.machineMakerGoalJuiceBasePerTick;
        for (int i = 0; i < world.props.slabs.size; i++)
        {
            Prop* sink = world.props.slabs.get(i);
            if (sink->slabHeader.allocated && sink->prototypeId == PropPrototypeId.EndGoalSink && findNearest(world, sink, PropPrototypeId.MachineMaker) == machineMaker)
            {
                juice += getGoalSinkEffort(world, sink);
            }
        }
        return juice;
    }

    /// <summary>
    /// Compares squared distances, which is enough for ordering. The strict &lt; means ties go to
    /// the lowest slab index. The distance is computed for every slot before the allocation check,
    /// but freed slots can't win.
    /// </summary>
    static Prop* findNearest(World world, Prop* from, PropPrototypeId id)
    {
        Prop* nearest = null;
        float nearestDistance = float.MaxValue;
        for (int i = 0; i < world.props.slabs.size; i++)
        {
            Prop* prop = world.props.slabs.get(i);
            float distance = (prop->position - from->position).sqrMagnitude;
            if (prop->slabHeader.allocated && prop->prototypeId == id && distance < nearestDistance)
            {
                nearest = prop;
                nearestDistance = distance;
            }
        }
        return nearest;
    }

    /// <summary>
    /// Uses integer division throughout, so the result truncates. For example, needing 36,000,000
    /// with 0 stored at 1000 per tick gives 36,000 ticks, which is 600 seconds.
    /// </summary>
    public static ulong getSecondsUntilNextMachine(World world, Prop* machineMaker)
    {
        return (ulong)((Constants.machineMakerGoalJuiceNeeded - machineMaker->data.machineMaker.storedGoalJuice) / getGoalJuicePerTick(world, machineMaker) / 60);
    }

    public static int getAvailableSubstrates(World world)
    {
        return world.data.substrateCount;
    }

    /// <summary>
    /// Returns the fraction, from 0 to 1, of the next substrate. It stays frozen while the count is
    /// at the cap, because progress stops advancing then.
    /// </summary>
    public static float GetNextSubstrateCompletion(World world)
    {
        return (float)world.data.substrateProgress / ticksPerSubstrate;
    }

    /// <summary>
    /// The id and transform must be set before setupProp, because setupProp reads prototypeId to
    /// build the nodes.
    /// </summary>
    public static Prop* placeProp(World world, PropPrototypeId id, Vec3f position, Vec3f eulerRotation)
    {
        Prop* prop = world.get(world.props.allocate());
        prop->prototypeId = id;
        prop->position = position;
        prop->eulerRotation = eulerRotation;
        setupProp(world, prop);
        return prop;
    }

    /// <summary>
    /// Each point is disconnected before it is freed, so the partner at the other end has its
    /// connectedTo cleared and is left with no link. The prop's handle is freed last, after
    /// everything it owns.
    /// </summary>
    public static void removeProp(World world, Prop* prop)
    {
        for (int n = 0; n < prop->nodeCount; n++)
        {
            Node* node = world.get(prop->getNode(n));
            for (int c = 0; c < node->connectionPointCount; c++)
            {
                disconnect(world, world.get(node->getConnectionPoint(c)));
                world.connectionPoints.free(node->getConnectionPoint(c));
            }
            world.nodes.free(prop->getNode(n));
        }
        world.props.free(prop->getHandleToSelf());
    }

    // Why two points can't be joined by a pipe, or null if they can.
    public static string whyCantConnect(World world, ConnectionPoint* a, ConnectionPoint* b)
    {
        if (a == null || b == null || a->connectedTo != ConnectionPointHandle.Null || b->connectedTo != ConnectionPointHandle.Null)
        {
            return "Point already connected";
        }
        if (a->owner == b->owner)
        {
            return "Same node";
        }
        if (a->pipeType != b->pipeType)
        {
            return "Pipe types differ";
        }
        return null;
    }

    /// <summary>
    /// Sets both sides, keeping links symmetric, which disconnect relies on. It performs no checks
    /// of its own.
    /// </summary>
    public static void connect(World world, ConnectionPoint* a, ConnectionPoint* b)
    {
        a->connectedTo = b->getHandleToSelf();
        b->connectedTo = a->getHandleToSelf();
    }

    /// <summary>
    /// Works when cp has no partner, because the null result from tryGet is checked before use.
    /// </summary>
    public static void disconnect(World world, ConnectionPoint* cp)
    {
        ConnectionPoint* other = world.tryGet(cp->connectedTo);
        if (other != null)
        {
            other->connectedTo = ConnectionPointHandle.Null;
        }
        cp->connectedTo = ConnectionPointHandle.Null;
    }
}
