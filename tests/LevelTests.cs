/*
 * xUnit tests drive a Level with held axis input for counts of 0.02-second frames. They check the
 * roll's movement, paper size, trail mesh, events, sound, camera and holder marker.
 */
using UnityEngine;
using Xunit;

public class LevelTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test starts from a fresh Level.
    /// </summary>
    private Level level = new(false);

    private ToiletRollController Roll => level.roll;
    private Vector3 Position => Roll.transform.position;
    private float Size => Roll.transform.localScale.x;
    private Mesh Trail => Roll.transform.parent.GetComponentInChildren<MeshFilter>().mesh;

    [Fact]
    public void RollsForwardAndTurns()
    {
        level.Play(1, 0, 30);
        Assert.True(Position.z > 0.5f);
        level.Play(0, 1, 60);
        Assert.True(Position.x > 0.2f);
    }

    [Fact]
    public void LaysTrailUsingPaper()
    {
        level.Play(1, 0, 60);
        var points = Roll.pathPositions;
        // The size should equal 1 minus a tenth of the distance from the first to the last trail
        // point, to 4 decimals, so 3 units of trail give 0.7.
        Assert.Equal(1 - Vector3.Distance(points[0].position, points[^1].position) / 10, Size, 4);
        // Two vertices per trail point and six triangle indices per segment: 10 points give 20
        // vertices and 54 indices.
        Assert.Equal((points.Count * 2, points.Count * 6 - 6), (Trail.vertices.Length, Trail.triangles.Length));
    }

    [Fact]
    public void RunsOutOfPaperOnceUntilWonBack()
    {
        var empties = 0;
        Roll.emptyPaper.AddListener(() => empties++);
        level.Play(0, 1, 40);
        level.Play(1, 0, 500);
        var stop = Position;
        level.Play(1, 0, 50);
        // Once the paper runs out, more forward input neither moves the roll nor raises the event
        // again.
        Assert.Equal((1, stop), (empties, Position));
        level.Play(-1, 0, 20);
        level.Play(1, 0, 300);
        Assert.Equal(2, empties);
    }

    [Fact]
    public void RollsBackOverItsTrail()
    {
        level.Play(-1, 0, 20);
        Assert.Equal(0, Position.z);
        level.Play(1, 0, 60);
        var (points, size) = (Roll.pathPositions.Count, Size);
        level.Play(-1, 0, 10);
        Assert.True(Roll.pathPositions.Count < points && Size > size);
        // With rollbackAllTheWay set, one backward frame followed by idle frames rewinds the whole
        // trail and clears the mesh.
        level = new Level(true);
        level.Play(1, 1, 60);
        level.Play(-1, 0, 1);
        level.Play(0, 0, 100);
        Assert.Empty(Roll.pathPositions);
        Assert.Null(Trail.vertices);
    }

    [Fact]
    public void RefillsAtHolder()
    {
        level.Play(1, 0, 150);
        Assert.Equal((level.holder.transform.position, 15f), (Position, level.view.distance));
        level.Play(0, 0, 100);
        Assert.Equal((level.holder.target.position.z, 5f, 1f, 0), (Position.z, level.view.distance, Size, Roll.pathPositions.Count));
    }

    [Fact]
    public void WinsAtGoalAndStays()
    {
        var log = new System.IO.StringWriter();
        // Debug.Log writes to the console in the stub, so the captured output shows what the game
        // logs.
        System.Console.SetOut(log);
        level.Play(1, 0, 800);
        Assert.Equal(("Win", level.goal.transform.position), (log.ToString().Trim(), Position));
    }

    [Fact]
    public void SoundPlaysWhileRolling()
    {
        var sound = Roll.GetComponent<AudioSource>();
        level.Play(1, 0, 20);
        Assert.True(sound.isPlaying);
        level.Play(0, 0, 100);
        Assert.False(sound.isPlaying);
    }

    [Fact]
    public void CameraKeepsItsDistance()
    {
        level.Play(1, 0, 30);
        // After LateUpdate the camera sits view.distance, here 5, behind the roll.
        Assert.Equal(5, Vector3.Distance(level.view.transform.position, Position), 4);
    }

    [Fact]
    public void HolderHidesTargetMarker()
    {
        Assert.False(level.holder.target.GetComponent<MeshRenderer>().enabled);
    }
}
