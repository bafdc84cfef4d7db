/*
 * Marks a spot where the roll is reeled in: it is parked at holder, released at target, and isGoal
 * makes the visit count as a win.
 */
using UnityEngine;

public class ToiletRollHolder : MonoBehaviour
{
    public bool isGoal;

    public Transform target;
    public Transform holder;

    private void Awake()
    {
        // The release target only marks a placement, so its mesh is hidden at runtime.
        target.GetComponent<MeshRenderer>().enabled = false;
    }

    private void Update()
    {

    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.black;

        Gizmos.DrawLine(transform.position, transform.position + transform.forward);
        Gizmos.DrawLine(target.position, target.position + target.forward);
    }

    public void Test()
    {
        Debug.Log("Win");
    }
}
