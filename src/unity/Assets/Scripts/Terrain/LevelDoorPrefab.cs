/*
 * Marker component recording which connection type a door prefab allows.
 */
using UnityEngine;

public class LevelDoorPrefab : MonoBehaviour
{
    public LevelConnectionType allowedConnectionType;
}
