/*
 * Shows or hides a pipe junction's sphere mesh depending on whether every connection point of its
 * node is linked, and sizes its sphere collider to the pipe radius. Update spreads the link check
 * over frames. resetVisualisation sets the collider radius from the first connection point.
 */
using UnityEngine;

public class IntermediatePipeSphereBehaviour : PropBehaviour
{
    [SerializeField]
    GameObject sphereMesh;
    public IntermediatePipeSphereBehaviour() : base(PropPrototypeId.IntermediatePipeSphere)
    {
    }
    public override unsafe void Update()
    {
        // An object runs only when its instance ID mod 6 equals the tick mod 6. For example, ID 13
        // runs on ticks 1, 7, 13 and so on.
        const ulong SLICES = 6;
        if ((ulong)gameObject.GetInstanceID() % SLICES != SystemHolder.instance.world.data.currentTick % SLICES)
        {
            return;
        }
        Prop* prop = tryGetProp();
        if (prop == null)
        {
            return;
        }
        Node* node = SystemHolder.instance.world.get(prop->getNode(0));
        if(node == null)
        {
            return;
        }

        // Starts true, so a node with no connection points shows the sphere.
        bool isConnected = true;
        for(int i = 0; i < node->connectionPointCount; i++)
        {
            ConnectionPoint* cp = SystemHolder.instance.world.get(node->getConnectionPoint(i));
            if(SystemHolder.instance.world.tryGet(cp->connectedTo) == null)
            {
                isConnected = false;
                break;
            }
        }

        sphereMesh.SetActive(isConnected);

    }
    public override unsafe void resetVisualisation()
    {
        base.resetVisualisation();
        Prop* prop = getProp();
        Node* node = SystemHolder.instance.world.get(prop->getNode(0));
        ConnectionPoint* cp = SystemHolder.instance.world.get(node->getConnectionPoint(0));

        // The radius comes from connection point 0's pipe type, indexed into the radius table.
        GetComponent<SphereCollider>().radius = Constants.pipeTypeRadii[(int)cp->pipeType];
    }
}
