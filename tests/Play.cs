/*
 * Test helpers that boot the host into a scene, advance it frame by frame, find scene objects, and
 * reach private script fields and methods through reflection. Game and Menu build on Boot by
 * sending the Escape key and, for Game, a click on the start button.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Drives the host example as a person would, and reads what the scripts hold.</summary>
static class Play
{
    public static void Boot(int seed = 1)
    {
        // The profiles are static, so they are reset here; otherwise a test would inherit the
        // previous test's choice.
        StaticData.playerControlProfiles = new[] { ControlProfiles.KeyboardArrows, ControlProfiles.KeyboardWASD };
        Host.Boot(seed);
    }

    public static void Menu(params string[] joysticks)
    {
        Boot();
        // Joysticks are declared before Escape loads the menu, which assigns pads when it opens.
        if (joysticks.Length > 0) Host.Execute("joysticks " + string.Join(" ", joysticks));
        Host.Execute("key Escape");
    }

    public static void Game(int seed = 1)
    {
        Boot(seed);
        Host.Execute("key Escape");
        Host.Execute("click btn_start");
        // One frame so the Game scene's scripts have started before the test reads them.
        Host.Wait(Host.FrameTime);
    }

    public static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    public static T[] All<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>();

    /// <summary>Runs frames until the condition holds; fails after the given time.</summary>
    public static void Until(Func<bool> condition, float seconds = 60f)
    {
        // The condition is checked before each frame, and t counts the frames run, so the
        // assertion fails on the first false check after the limit is reached.
        for (float t = 0f; !condition(); t += Host.FrameTime)
        {
            Assert.True(t < seconds, "condition not met in time");
            Host.Wait(Host.FrameTime);
        }
    }

    public static void Place(Component c, float x, float y) => c.transform.position = new Vector3(x, y, 0f);

    public static T Field<T>(object target, string name)
    {
        // Walks up the base types, because GetField with NonPublic does not return private fields
        // declared in a base class.
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var field = t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (field != null) return (T)field.GetValue(target);
        }
        throw new MissingFieldException(name);
    }

    /// <summary>
    /// Searches only the runtime type; GetMethod throws AmbiguousMatchException if the name is
    /// overloaded.
    /// </summary>
    public static object Call(object target, string method, params object[] args) =>
        target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(target, args);

    /// <summary>
    /// Name of the Animator's current clip, or null if it has none.
    /// </summary>
    public static string State(Component c) => Field<AnimationClip>(c.GetComponent<Animator>(), "current")?.name;

    public static void SaveScores(params int[] scores)
    {
        for (int i = 0; i < 8; i++)
        {
            // Fills all eight slots, named pN and qN, with the given scores in order and 0 for the
            // rest.
            StaticData.highScores.entries[i] = new HighScoreEntry { p0name = "p" + i, p1name = "q" + i, score = i < scores.Length ? scores[i] : 0 };
        }
        StaticData.SaveHighScores();
    }

    public static string[] Lines(string name) => Find<UnityEngine.UI.Text>(name).text.Split('\n');
}
