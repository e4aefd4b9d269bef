/*
 * Base MonoBehaviour that links a Unity object to a prop in the world through a handle and a
 * prototype id. Awake gathers child NodeBody and ItemSocket components. resetVisualisation sets up
 * parts and node bodies, and FixedUpdate drives updateVisualisation on every physics step. The add
 * helpers create tooltip elements once, and the update helpers refresh those same elements in
 * place. Elements are found by name or by order, so both sides must walk the same connection
 * points in the same order.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;

public abstract class PropBehaviour : MonoBehaviour
{
    /// <summary>
    /// Used together with PropPrototypeId for every lookup of the prop in the world.
    /// </summary>
    [HideInInspector]
    public PropHandle propHandle;
    /// <summary>
    /// Readonly and set only by the constructor, so each subclass fixes its prop type once.
    /// </summary>
    [HideInInspector]
    public readonly PropPrototypeId PropPrototypeId;
    /// <summary>
    /// Filled in Awake, so resetVisualisation and updateVisualisation depend on Awake having run
    /// first.
    /// </summary>
    [HideInInspector]
    public NodeBody[] nodeBodies;
    [HideInInspector]
    public ItemSocket[] itemSockets;
    /// <summary>
    /// Assigned in the inspector rather than gathered in Awake; both visualisation passes iterate
    /// it directly.
    /// </summary>
    public MachinePart[] parts;

    // Tries to get the prop this behavior refers to, or null if it does not exist.
    public unsafe Prop* tryGetProp()
    {
        return SystemHolder.instance.world.tryGet(propHandle, PropPrototypeId);
    }
    /// <summary>
    /// Unlike tryGetProp, callers of this method dereference the result at once, so the prop must
    /// exist.
    /// </summary>
    public unsafe Prop* getProp()
    {
        return SystemHolder.instance.world.get(propHandle, PropPrototypeId);
    }

    public virtual void Awake()
    {
        nodeBodies = GetComponentsInChildren<NodeBody>();
        itemSockets = GetComponentsInChildren<ItemSocket>();
    }

    protected PropBehaviour(PropPrototypeId propPrototypeId)
    {
        PropPrototypeId= propPrototypeId;
    }

    public BoxCollider getMainCollider()
    {
        return GetComponent<BoxCollider>();
    }

    /// <summary>
    /// Resets each part, then gives each node body this behaviour and its position in the child
    /// order.
    /// </summary>
    public virtual void resetVisualisation()
    {
        foreach(var part in parts)
        {
            part.resetVisualization();
        }
        for (int i = 0; i < nodeBodies.Length; i++)
        {
            nodeBodies[i].setup(this, i);
        }
    }
    /// <summary>
    /// Runs on every physics step for every prop, apart from the tick-sliced Update overrides.
    /// </summary>
    public void FixedUpdate()
    {
        updateVisualisation();
    }
    public virtual void updateVisualisation()
    {
        foreach(var socket in itemSockets)
        {
            socket.UpdateVisuals();
        }
        foreach(var part in parts)
        {
            part.updateVisualization();
        }
    }
    /// <summary>
    /// Empty, so overrides that call base.Update lose nothing.
    /// </summary>
    public virtual void Update()
    {

    }
    public virtual TooltipElement createTooltip()
    {
        var tooltip = new TooltipElement();
        addBasePropElements(tooltip);
        return tooltip;
    }
    public unsafe void addBasePropElements(TooltipElement tooltip)
    {

        // Uses getProp, so the prop must exist when a tooltip is created.
        PropPrototype prototype = PropPrototypes.instance[getProp()->prototypeId];

        // Prototypes named "None" get no heading or description; a description is added only when
        // one is set.
        if (prototype.name != "None")
        {
            Label l;
            tooltip.Add(l = new Label() { name = "heading", text = prototype.name });
            l.AddToClassList("hudtext-large");
            if (prototype.description != null)
            {
                tooltip.Add(l = new Label() { name = "description", text = prototype.description });
                l.AddToClassList("hudtext");
            }
        }
    }

    public void addActiveStatusTooltip(TooltipElement tooltip)
    {
        StatusElement status;

        // Named "satisfied" so subclasses can find it with Q in updateTooltip. It starts as
        // Inactive and is marked incorrect.
        tooltip.Add(status = new StatusElement() { title = "Status:", name = "satisfied", status = "Inactive" });
        status.SetCorrectness(false);
    }

    public unsafe void addFluidOnlyNeedTooltip(TooltipElement tooltip)
    {
        Prop* prop = tryGetProp();

        if(prop == null)
        {
            return;
        }
        Node* node = SystemHolder.instance.world.get(prop->getNode(0));

        if(node == null)
        {
            return;
        }

        Label l;

        tooltip.Add(l = new Label() { text = "Needs:" });
        l.AddToClassList("hudtext");
        l.AddToClassList("sectionheader");
        // Only Input points with a static fluid type get a row. For example, inputs of Matter and
        // None plus one output produce a single row.
        for(int i = 0; i < node->connectionPointCount; i++)
        {
            ConnectionPoint* cp = SystemHolder.instance.world.get(node->getConnectionPoint(i));
            var type = cp->connectionType;
            if (type == ConnectionPointType.Input)
            {
                var pt = cp->staticItemType;
                if (pt != FluidPrototypeId.None)
                {
                    // An unconnected point shows "Not Connected". A connected point whose partner
                    // carries another fluid shows "Wrong Fluid".
                    bool connected = cp->connectedTo != ConnectionPointHandle.Null;
                    bool correct = false;
                    ConnectionPointStatusElement status = new ConnectionPointStatusElement();
                    status.AddToClassList("tooltip_list_item");

                    string statusText = "Not Connected";
                    if(connected)
                    {
                        // Check if it's the correct type
                        correct = SystemHolder.instance.world.get(cp->connectedTo)->currentItemType == pt;

                        statusText = correct ? "Working" : "Wrong Fluid";
                    }
                    
                    status.direction = type.ToString();
                    status.fluid = pt.ToString();
                    status.msg = statusText;
                    status.SetCorrectness(connected&&correct);

                    tooltip.Add(status);
                }
            }
        }

    }

    /// <summary>
    /// Does nothing by default; subclasses call it first and then fill their own elements.
    /// </summary>
    public virtual void updateTooltip(TooltipElement tooltip)
    {

    }

    public void updateActiveStatusTooltip(TooltipElement tooltip)
    {

    }

    public unsafe void updateFluidOnlyNeedTooltip(TooltipElement tooltip)
    {
        // Rows are taken in tree order. The nth qualifying point updates the nth row, so this
        // loop's filter must match addFluidOnlyNeedTooltip's filter.
        var statuses = tooltip.Query<ConnectionPointStatusElement>().ToList();
        Prop* prop = tryGetProp();
        if (prop == null)
        {
            return;
        }
        Node* node = SystemHolder.instance.world.get(prop->getNode(0));

        if (node == null)
        {
            return;
        }
        // Counts only the points that pass the filter, keeping the row index aligned with creation
        // order.
        int statusCount = 0;
        for (int i = 0; i < node->connectionPointCount; i++)
        {
            ConnectionPoint* cp = SystemHolder.instance.world.get(node->getConnectionPoint(i));
            var type = cp->connectionType;
            if (type == ConnectionPointType.Input)
            {
                var pt = cp->staticItemType;
                if (pt != FluidPrototypeId.None)
                {
                    string statusText = "Not Connected";

                    bool isConnected = cp->connectedTo != ConnectionPointHandle.Null;
                    bool isCorrect = false;

                    if (isConnected)
                    {
                        // Check if it's the correct type
                        isCorrect = SystemHolder.instance.world.get(cp->connectedTo)->currentItemType == pt;
                        statusText = isCorrect ? "Working" : "Wrong Fluid";
                    }

                    statuses[statusCount].direction = type.ToString();
                    statuses[statusCount].fluid = pt.ToString();
                    statuses[statusCount].SetCorrectness(isConnected && isCorrect);
                    statuses[statusCount].msg = statusText;
                    statusCount++;

                }
            }
        }
    }
}
