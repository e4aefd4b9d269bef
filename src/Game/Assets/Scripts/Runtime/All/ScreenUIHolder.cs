/*
 * Empty component with no fields or methods; it marks an object by its type.
 */
using UnityEngine;

public class ScreenUIHolder : MonoBehaviour
{
}
