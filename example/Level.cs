/*
 * Builds a scene in the stub engine with a floor, a trail mesh, a toilet roll, a refill holder, a
 * goal holder and a camera, then sends Awake once. It then reads lines of vertical input,
 * horizontal input and frame count from standard input. Each valid line is played through Play,
 * and the state is printed after every line, valid or not.
 */
using System;
using UnityEngine;

var level = new Level(args.Length > 0);

for (string line; (line = Console.ReadLine()) != null;)
{
    // Split with no arguments splits on any whitespace, so "1 0 30" gives three parts and drives
    // 30 frames (0.6 s) forward, while a doubled space adds an empty part and the line only
    // prints.
    if (line.Split() is [var v, var h, var f] && float.TryParse(v, out var vertical) && float.TryParse(h, out var horizontal) && int.TryParse(f, out var frames))
        level.Play(vertical, horizontal, frames);
    Console.WriteLine(level);
}

public class Level
{
    public ToiletRollController roll;
    public ToiletRollHolder holder, goal;
    public CameraController view;

    public Level(bool rollbackAllTheWay)
    {
        // Clears the static registry so that a new Level, as each test builds, no longer sends
        // messages to an earlier level's objects.
        GameObject.all.Clear();
        var scene = new GameObject().transform;
        scene.position = new Vector3(0, 0, 50);
        new GameObject { tag = "Floor" }.AddComponent<Collider>().transform.localScale = new Vector3(40, 0, 40);
        new GameObject(scene).AddComponent<MeshFilter>().gameObject.AddComponent<ToiletRollPath>();

        var r = new GameObject(scene);
        // Turning -90 degrees about z points the roll's up axis along +x. Physics.Simulate spins
        // the roll about that axis, so spin s gives velocity (0, 0, s) times the radius.
        r.transform.rotation = Quaternion.Euler(0, 0, -90);
        r.AddComponent<Rigidbody>();
        var sound = r.AddComponent<SoundMaker>();
        sound.moveSound = r.AddComponent<AudioSource>();
        sound.fadeStep = 0.25f;
        roll = r.AddComponent<ToiletRollController>();
        roll.rollbackAllTheWay = rollbackAllTheWay;
        roll.moveSpeed = 10;
        roll.rotationSpeed = 5;
        roll.rotationForwardSpeed = 0.2f;
        roll.paperAmount = 6;
        roll.scaleMin = 0.4f;
        roll.scaleMax = 1;
        roll.pathStepDistance = 0.6f;
        roll.backtrackDistanceThreshold = 0.7f;
        roll.backtrackRotationSpeed = 0.2f;
        roll.rollUpSpeed = 0.1f;
        roll.movementSoundThreshold = 0.1f;
        roll.emptyPaper.AddListener(() => Debug.Log("Out of paper"));

        holder = Holder(4);
        goal = Holder(9);
        goal.isGoal = true;
        roll.winEvent.AddListener(goal.Test);

        view = new GameObject { tag = "MainCamera" }.AddComponent<Camera>().gameObject.AddComponent<CameraController>();
        view.target = r.transform;
        view.distance = 5;

        Send("Awake");
    }

    /// <summary>
    /// The trigger is a unit box centred at (0, 0.5, z), so a roll of radius 0.5 enters it once its
    /// x is within 0.5 and its z within z ± 0.5. The marker sits one unit further along z.
    /// </summary>
    private static ToiletRollHolder Holder(float z)
    {
        var h = new GameObject().AddComponent<ToiletRollHolder>();
        h.gameObject.AddComponent<Collider>().isTrigger = true;
        h.transform.position = new Vector3(0, 0.5f, z);
        h.holder = h.transform;
        h.target = new GameObject(h.transform).AddComponent<MeshRenderer>().transform;
        h.target.position = new Vector3(0, 0, z + 1);
        h.target.rotation = Quaternion.Euler(0, 0, -90);
        return h;
    }

    private static void Send(string message) => GameObject.all.ForEach(g => g.SendMessage(message));

    /// <summary>
    /// The axes are held for every frame. Each frame sends FixedUpdate, steps physics, advances
    /// coroutines by 0.02 s and then sends LateUpdate, so the camera follows the moved roll; 50
    /// frames make one second.
    /// </summary>
    public void Play(float vertical, float horizontal, int frames)
    {
        Input.axes["Vertical"] = vertical;
        Input.axes["Horizontal"] = horizontal;

        for (int i = 0; i < frames; i++)
        {
            Send("FixedUpdate");
            Physics.Simulate(0.02f);
            GameObject.FindObjectsOfType<MonoBehaviour>().ForEach(m => m.ResumeCoroutines(0.02f));
            Send("LateUpdate");
        }
    }

    public override string ToString() => $"roll {roll.transform.position} size {roll.transform.localScale.x:0.00} trail {roll.pathPositions.Count}"
        + $" sound {roll.GetComponent<AudioSource>().isPlaying} camera {view.distance} marker shown {holder.target.GetComponent<MeshRenderer>().enabled}";
}
