/*
 * Swaps this object's mesh for a random pick from meshOptions, then removes the component.
 */
using System;
using UnityEngine;

public class RandomMeshOnStart : MonoBehaviour
{
    public Mesh[] meshOptions;

    public void Generate()
    {
        GetComponent<MeshFilter>().mesh = meshOptions[UnityEngine.Random.Range(0, meshOptions.Length)];

        Destroy(this);
    }
}
