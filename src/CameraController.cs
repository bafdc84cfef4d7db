/*
 * Each LateUpdate puts the camera distance units behind its target along the camera's own forward
 * axis and leaves its rotation unchanged.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public Transform target;
    public float distance;

    private void LateUpdate()
    {
        transform.position = target.position - transform.forward * distance;
    }
}
