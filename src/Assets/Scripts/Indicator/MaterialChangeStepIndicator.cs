/*
 * Sets the target mesh's material to the entry indexed by the step state; Awake makes the last
 * material index the highest state.
 */
using UnityEngine;

public class MaterialChangeStepIndicator : BaseStep
{
    public Material[] materials;
    public MeshRenderer target;

    public void Awake()
    {
        maxState = materials.Length - 1;
    }

    protected override void UpdateSetStates()
    {
        target.material = materials[state];
    }
}
