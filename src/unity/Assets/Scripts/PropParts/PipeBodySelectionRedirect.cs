/*
 * Sits on a pipe's collider child, which PipeBody.setup creates, and names the PipeBody that a hit
 * on that collider belongs to.
 */
using UnityEngine;

public class PipeBodySelectionRedirect : MonoBehaviour
{
    public PipeBody redirectTo;
}
