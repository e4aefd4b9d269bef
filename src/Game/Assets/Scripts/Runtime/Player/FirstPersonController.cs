/*
 * Turns mouse and WASD input into first-person look and walking. Yaw rotates the whole object,
 * while pitch tilts only the child camera. Walking plays a random footstep sound after each 2
 * units travelled. updateRaycast is not run from Update, so raycastHits and raycastHitsCount keep
 * the result of the last explicit call. Readers such as the HUD take element 0 as the nearest hit.
 * Both teleport overloads move the object, and the second also sets the stored view, with view.x
 * as pitch and view.y as yaw.
 */
using System;
using UnityEngine;

public class FirstPersonController : MonoBehaviour
{
    public Camera playerCamera;
    public float walkSpeed = 4f;
    public float raycastRange = 100f;
    [HideInInspector]
    public RaycastHit[] raycastHits = new RaycastHit[32];
    [HideInInspector]
    public int raycastHitsCount;

    float pitch, yaw;
    float distanceSinceStep;

    public Vector3 viewAngles => new Vector3(pitch, yaw, 0);

    void Update()
    {
        yaw += Input.GetAxis("Mouse X");
        // Subtracting Mouse Y makes moving the mouse up look up. The clamp stops pitch at 89
        // degrees each way, so the camera can never flip over the vertical.
        pitch = Mathf.Clamp(pitch - Input.GetAxis("Mouse Y"), -89f, 89f);
        applyView();

        Vector3 move = Vector3.zero;
        if (Input.GetKey(KeyCode.W)) { move += transform.forward; }
        if (Input.GetKey(KeyCode.S)) { move -= transform.forward; }
        if (Input.GetKey(KeyCode.D)) { move += transform.right; }
        if (Input.GetKey(KeyCode.A)) { move -= transform.right; }
        // move is normalized before use, so pressing W and D together walks at walkSpeed, not
        // about 1.41 times walkSpeed.
        if (move != Vector3.zero)
        {
            transform.position += move.normalized * walkSpeed * Time.deltaTime;
            // Because move is normalized, this adds the true distance walked this frame. At
            // walkSpeed 4 and 60 fps it adds about 0.067 per frame, so a footstep plays roughly
            // every 31 frames, about every half second.
            distanceSinceStep += walkSpeed * Time.deltaTime;
            if (distanceSinceStep > 2f)
            {
                // Resetting to 0 drops the overshoot past 2, so step spacing depends slightly on
                // frame rate.
                distanceSinceStep = 0;
                // Random.Range with int bounds excludes the upper bound, so the suffix is 0 to 9.
                SystemHolder.instance.soundEffectManager.playOnce("footstep0" + UnityEngine.Random.Range(0, 10));
            }
        }
    }

    void applyView()
    {
        transform.rotation = Quaternion.Euler(0, yaw, 0);
        playerCamera.transform.localRotation = Quaternion.Euler(pitch, 0, 0);
    }

    // Casts from the camera along the view, keeping the hits nearest first.
    public void updateRaycast()
    {
        Ray ray = new Ray(playerCamera.transform.position, playerCamera.transform.forward);
        raycastHitsCount = Physics.RaycastNonAlloc(ray, raycastHits, raycastRange);
        // RaycastNonAlloc returns hits in no set order and stores at most 32 of them. Only the
        // first raycastHitsCount entries are sorted, because entries past that point are stale
        // data from earlier casts.
        Array.Sort(raycastHits, 0, raycastHitsCount, System.Collections.Generic.Comparer<RaycastHit>.Create((a, b) => a.distance.CompareTo(b.distance)));
    }

    public void teleport(Vector3 position)
    {
        transform.position = position;
    }

    /// <summary>
    /// view.x is not clamped here, but the next Update clamps pitch when it applies mouse input.
    /// </summary>
    public void teleport(Vector3 position, Vector3 view)
    {
        transform.position = position;
        pitch = view.x;
        yaw = view.y;
        applyView();
    }
}
