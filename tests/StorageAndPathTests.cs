/*
 * Checks that high scores survive a save and load through a file, and that the path finder routes
 * around a rectangular obstacle. Each path test resets the engine, builds a grid over the square
 * from -4 to 4, registers one obstacle and steps once before asking for a path. The tests share
 * static StaticData and Engine state, and the assembly attribute keeps them from running in
 * parallel.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StorageAndPathTests
{
    [Fact]
    public void HighScoresRoundTripThroughTheHsFile()
    {
        // Removing any earlier file means the load reads only what this test saves.
        File.Delete(StaticData.GetHighScoresFilename());
        StaticData.highScores.entries[0] = new HighScoreEntry { p0name = "ann", p1name = "bob", score = 900 };
        StaticData.highScores.entries[7] = new HighScoreEntry { p0name = "cy", p1name = "", score = 10 };
        StaticData.SaveHighScores();
        // With the array emptied, the asserted entries can only have come from the file.
        StaticData.highScores.entries = new HighScoreEntry[8];

        StaticData.LoadHighScores();

        Assert.True(File.Exists(Path.Combine(Application.dataPath, "hs")));
        Assert.Equal(new HighScoreEntry { p0name = "ann", p1name = "bob", score = 900 }, StaticData.highScores.entries[0]);
        Assert.Equal(new HighScoreEntry { p0name = "cy", p1name = "", score = 10 }, StaticData.highScores.entries[7]);
        File.Delete(StaticData.GetHighScoresFilename());
    }

    static PathFinder GridWithObstacle(Rect obstacle)
    {
        Engine.Reset();
        var finder = new GameObject("PathFinder").AddComponent<PathFinder>();
        finder.lowerLeftCorner = new Vector2(-4f, -4f);
        finder.upperRightCorner = new Vector2(4f, 4f);
        // As GameLogic.Awake does, before the path finder's Start builds the grid.
        finder.SetListOfObstacles(new List<Rect> { obstacle });
        // One step at 60 Hz lets the grid get built before the path is requested.
        Engine.Step(1f / 60f);
        return finder;
    }

    [Fact]
    public void PathLeadsAroundAnObstacleAndEndsOnTheTarget()
    {
        // The wall spans x from -1.5 to 1.5 and y from -2.5 to 2.5.
        var wall = new Rect(new Vector2(-1.5f, -2.5f), new Vector2(3f, 5f));
        var path = GridWithObstacle(wall).FindPath(new Vector2(-3f, 0f), new Vector2(3.2f, 0.1f));

        Assert.Equal(new Vector2(-3f, 0f), path[0]);
        Assert.Equal(new Vector2(3.2f, 0.1f), path[path.Count - 1]);
        // The loop stops before the last segment, which runs from a grid point to the off-grid
        // target.
        for (int i = 0; i + 2 < path.Count; i++)
        {
            Assert.False(wall.Contains(path[i]));
            Assert.Equal(1f, (path[i + 1] - path[i]).magnitude, 3);
        }
        // Around the wall, not through it: 6 steps across plus 3 up and 3 down.
        Assert.Equal(13 + 1, path.Count);
    }

    [Fact]
    public void UnreachableGoalEndsTheWalkOnTheNearSideThenTheTarget()
    {
        // The wall covers y from -5 to 5, past the grid's edges, so no route passes around it.
        var wall = new Rect(new Vector2(-0.5f, -5f), new Vector2(1f, 10f));
        var path = GridWithObstacle(wall).FindPath(new Vector2(-3f, 0f), new Vector2(3f, 0f));

        Assert.Equal(new Vector2(-3f, 0f), path[0]);
        Assert.Equal(new Vector2(3f, 0f), path[path.Count - 1]);
        Assert.All(path.Take(path.Count - 1), p => Assert.True(p.x < 0f));
    }
}
