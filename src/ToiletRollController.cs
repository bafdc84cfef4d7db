/*
 * Drives a player-controlled roll that lays a paper trail as it rolls forward across the floor and
 * shrinks as the paper runs out. FixedUpdate hands input to Movement, which adds torque, records
 * trail points through Pathing and starts backtracking on reverse input. Every change to the
 * remaining paper goes through ChangePaper, which rescales the roll and asks the shared
 * ToiletRollPath to rebuild the trail mesh from pathPositions. Touching a holder trigger starts
 * RollUp, which reels the trail back in, and the isRollingUp and isBacktracking flags suspend
 * FixedUpdate while those coroutines own the body.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Rigidbody))]
public class ToiletRollController : MonoBehaviour
{
    public UnityEvent winEvent = new UnityEvent();
    public UnityEvent emptyPaper = new UnityEvent();

    /// <summary>
    /// When true, reverse input starts BacktrackAll, which rewinds the whole trail frame by frame
    /// while normal movement is suspended; when false, each physics step with reverse input rewinds
    /// through one Backtrack call.
    /// </summary>
    public bool rollbackAllTheWay;

    public float moveSpeed;
    public float rotationSpeed;
    public float rotationForwardSpeed;
    /// <summary>
    /// Full paper capacity in world units of trail length: each unit of trail laid takes one unit
    /// from currentPaperAmount.
    /// </summary>
    public float paperAmount;
    public float scaleMin;
    public float scaleMax;
    /// <summary>
    /// Minimum distance from the last trail point before Pathing records another, so trail segments
    /// are at least this long.
    /// </summary>
    public float pathStepDistance;
    public float backtrackDistanceThreshold;
    public float backtrackSpeed;
    public float backtrackRotationSpeed;
    public float rollUpSpeed;
    public float movementSoundThreshold;

    public Vector3 holderOffset;

    private bool isBacktracking;
    private bool isRollingUp;
    private bool isOnFloor;

    /// <summary>
    /// Keeps emptyPaper from firing on every physics step while the paper stays at zero; it is
    /// cleared as soon as any paper is left.
    /// </summary>
    private bool hasSentEmptyMessage;

    private float currentPaperAmount;

    private Vector3 lastPosition;

    /// <summary>
    /// Trail points relative to the parent's position, oldest first. Pathing appends, Backtrack
    /// removes from the end and RollUp removes from the start, and each change is followed by a
    /// rebuild of the trail mesh.
    /// </summary>
    public List<PathData> pathPositions = new List<PathData>();

    private Rigidbody rb;

    private ToiletRollPath trp;

    private SoundMaker sm;

    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
        // The trail renderer is found among the parent's children, so the roll needs a parent that
        // also holds a ToiletRollPath.
        trp = transform.parent.GetComponentInChildren<ToiletRollPath>();
        sm = GetComponent<SoundMaker>();

        currentPaperAmount = paperAmount;
    }

    private void FixedUpdate()
    {
        if (isRollingUp || isBacktracking)
            return;

        Movement();
    }

    /// <summary>
    /// Parks the roll on the holder and reels the trail in from its oldest point, one segment every
    /// rollUpSpeed seconds, refunding each segment's length as paper. If continueAfter is false,
    /// the roll stays kinematic and isRollingUp stays set, so movement never resumes.
    /// </summary>
    private IEnumerator RollUp(ToiletRollHolder h, bool continueAfter)
    {
        isRollingUp = true;

        rb.isKinematic = true;

        sm.FadeOutSound();

        rb.position = h.holder.transform.position;
        rb.rotation = h.holder.transform.rotation;

        var camera = Camera.main.GetComponent<CameraController>();
        var startDist = camera.distance;
        // The camera pulls back to three times its distance during the reel-in (5 becomes 15), and
        // that distance is restored only when continueAfter is true.
        camera.distance = startDist * 3;

        while (currentPaperAmount < paperAmount)
        {
            if (pathPositions.Count > 1)
            {
                ChangePaper(Vector3.Distance(pathPositions[0].position, pathPositions[1].position));

                pathPositions.RemoveAt(0);
                trp.GeneratePath(pathPositions, transform.localScale.y);
            }
            else
            {
                // With one point left there is no segment to refund, so the roll is topped up to
                // full to end the loop.
                currentPaperAmount = paperAmount;
            }

            yield return new WaitForSeconds(rollUpSpeed);
        }

        if (continueAfter)
        {         
            camera.distance = startDist;

            // Any leftover point is discarded so the roll starts a fresh trail from the holder's
            // release target.
            pathPositions = new List<PathData>();
            trp.GeneratePath(pathPositions, transform.localScale.y);

            rb.isKinematic = false;
            rb.position = h.target.position;
            rb.rotation = h.target.rotation;
            isRollingUp = false;
        }
    }

    private void Pathing()
    {   
        var ray = new Ray(rb.position, Vector3.down);

        var hit = new RaycastHit();

        // A point is recorded only while a downward ray, half the roll's x scale long, hits a
        // collider tagged Floor, so no trail is laid while airborne.
        if(Physics.Raycast(ray, out hit, transform.localScale.x / 2) && hit.collider.CompareTag("Floor"))
        {
            var pos = rb.position - transform.parent.position;

            if (pathPositions.Count <= 0 || Vector3.Distance(pos, pathPositions[pathPositions.Count - 1].position) > pathStepDistance)
            {
                // The point sits just above the floor (half the z scale below centre plus 0.01)
                // and stores the rolling direction, which the mesh builder uses to place the
                // strip's edges.
                pathPositions.Add(new PathData(rb.position + new Vector3(0, - transform.localScale.z/2 + 0.01f, 0) - transform.parent.position, Quaternion.Euler(0f, -90f, 0f) * transform.transform.up));
                
                if (pathPositions.Count > 1)
                {
                    // Laying a segment costs paper equal to its length; two points 0.3 apart lower
                    // the paper by 0.3.
                    ChangePaper(-Vector3.Distance(pathPositions[pathPositions.Count - 1].position, pathPositions[pathPositions.Count - 2].position));
                }
                lastPosition = pos;
            }  
        }
    }

    private void Movement()
    {
        float dir = Input.GetAxisRaw("Vertical");

        if (currentPaperAmount > 0)
        {
            // Points are recorded only while velocity has a positive component along the rolling
            // direction, so rolling backwards lays no paper.
            if (Vector3.Dot(Quaternion.Euler(0f, -90f, 0f) * transform.up, rb.velocity) > 0)
            {
                Pathing();
            }

            float turn = Input.GetAxisRaw("Horizontal");

            if (dir > 0)
            {
                // Forward drive is torque about the roll's local y axis, which spins it so it
                // rolls along the floor.
                rb.AddRelativeTorque(0, moveSpeed, 0);
            }
            if (turn != 0)
            {
                rb.AddTorque(0, rotationSpeed * turn, 0);
                // Turning also adds rotationForwardSpeed times the forward torque, so the roll
                // keeps moving while it steers.
                rb.AddRelativeTorque(0, moveSpeed * rotationForwardSpeed, 0);
            }

            hasSentEmptyMessage = false;
        }
        else
        {
            if(!hasSentEmptyMessage)
            {
                emptyPaper.Invoke();
                hasSentEmptyMessage = true;
            }
            
        }

        // Reverse input is handled even with no paper left, so paper can be recovered after
        // running out.
        if (dir < 0)
        {
            if(rollbackAllTheWay)
            {
                // BacktrackAll sets isBacktracking before its first yield, so FixedUpdate stops
                // calling Movement and no second coroutine is started.
                StartCoroutine(BacktrackAll());
            } else
            {
                Backtrack();
            }         
        }

        if(rb.velocity.magnitude > movementSoundThreshold)
        {
            sm.PlayMoveSound(false);
        } else
        {
            sm.FadeOutSound();
        }
    }

    /// <summary>
    /// Pops trail points within backtrackDistanceThreshold of the roll, each refunding the length
    /// of the segment leading to it, until the newest remaining point is farther away or none are
    /// left. The roll is then slerped by backtrackRotationSpeed to face away from that point, and
    /// reverse torque rolls it back toward it.
    /// </summary>
    private void Backtrack()
    {
        if (pathPositions.Count > 0)
        {
            var nextPos = pathPositions[pathPositions.Count - 1].position + transform.parent.position;

            while (Vector3.Distance(rb.position, nextPos) <= backtrackDistanceThreshold)
            {
                // The first point has no segment before it, so removing it refunds nothing.
                if (pathPositions.Count > 1)
                {
                    ChangePaper(Vector3.Distance(pathPositions[pathPositions.Count - 1].position, pathPositions[pathPositions.Count - 2].position));
                }
                pathPositions.RemoveAt(pathPositions.Count - 1);
                trp.GeneratePath(pathPositions, transform.localScale.y);

                if (pathPositions.Count <= 0)
                    break;

                nextPos = pathPositions[pathPositions.Count - 1].position + transform.parent.position;
            }

            var toTarget = (rb.position - nextPos).normalized;
            // The facing uses the rolling direction's vertical component instead of the height
            // difference to the point.
            toTarget.y = (Quaternion.Euler(0f, -90f, 0f) * transform.up).y;
            rb.MoveRotation(Quaternion.Slerp(rb.rotation, Quaternion.LookRotation(toTarget, transform.up), backtrackRotationSpeed));
            rb.AddRelativeTorque(0, -moveSpeed, 0);
        }
    }

    private IEnumerator BacktrackAll()
    {
        isBacktracking = true;

        while (pathPositions.Count > 0)
        {
            Backtrack();
            yield return null;
        }

        isBacktracking = false;
    }

    /// <summary>
    /// Adds distance to the paper (negative to spend), clamped to 0..paperAmount, and sets the x
    /// and z scale from that fraction: with scaleMin 0.5, scaleMax 1 and half the paper left, the
    /// roll becomes 0.75 wide. The y scale stays fixed and serves as the trail half-width.
    /// </summary>
    private void ChangePaper(float distance)
    {
        currentPaperAmount = Mathf.Clamp(currentPaperAmount + distance, 0, paperAmount);

        var size = Mathf.Lerp(scaleMin, scaleMax, currentPaperAmount / paperAmount);

        transform.localScale = new Vector3(size, transform.localScale.y, size);

        trp.GeneratePath(pathPositions, transform.localScale.y);
    }

    private void OnTriggerEnter(Collider other)
    {
        var h = other.GetComponent<ToiletRollHolder>();       

        if (h != null)
        {
            if(h.isGoal)
            {
                winEvent.Invoke();
            }

            // A goal holder reels the roll in and keeps it there; any other holder refills it and
            // then releases it at its target.
            StartCoroutine(RollUp(h, !h.isGoal));
        } 
    }
}
