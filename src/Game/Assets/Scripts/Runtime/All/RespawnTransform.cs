/*
 * Empty component with no members; it only marks a scene object by its type.
 */
using UnityEngine;

public class RespawnTransform : MonoBehaviour
{
}
