/*
 * Sets the particle system's Renderer material to the entry indexed by the step state; Awake makes
 * the last material index the highest state.
 */
using UnityEngine;

public class ParticleMaterialChangeStepIndicator : BaseStep
{
    public Material[] materials;
    public ParticleSystem target;

    public void Awake()
    {
        maxState = materials.Length - 1;
    }

    protected override void UpdateSetStates()
    {
        target.GetComponent<Renderer>().material = materials[state];
    }
}
