/*
 * Holds static game state that is shared across scenes and players: each slot's input profile, the
 * last score, the high-score table and the enemy waves. The high-score table and the enemy waves
 * are stored as JSON files under Application.dataPath.
 */
using System.IO;
using UnityEngine;

public class StaticData : MonoBehaviour
{
    /// <summary>
    /// Indexed by Player.PlayerIndex, so its length must cover numOfPlayers.
    /// </summary>
    public static ControlProfiles[] playerControlProfiles = { ControlProfiles.KeyboardArrows, ControlProfiles.KeyboardWASD };
    public const int numOfPlayers = 2;

    public static int lastSessionScore = 0;

    public const int numOfHighScoreEntries = 8;
    public static HighScores highScores = new HighScores();

    public static EnemyWaves waves = new EnemyWaves();

    public static void LoadHighScores()
    {
        string hsPath = GetHighScoresFilename();
        if (File.Exists(hsPath))
        {
            string json = File.ReadAllText(hsPath);
            // Fills the existing object in place, so if the file is missing the current values
            // stay unchanged.
            JsonUtility.FromJsonOverwrite(json, highScores);
        }
    }

    public static void SaveHighScores()
    {
        var json = JsonUtility.ToJson(highScores);
        string hsPath = GetHighScoresFilename();
        // A StreamWriter without append replaces any earlier file.
        using (StreamWriter writer = new StreamWriter(hsPath))
        {
            writer.Write(json);
        }
    }

    public static void LoadEnemyWaves()
    {
        string wavesPath = GetEnemyWavesFilename();
        if (File.Exists(wavesPath))
        {
            string json = File.ReadAllText(wavesPath);
            JsonUtility.FromJsonOverwrite(json, waves);
        }
    }

    public static string GetHighScoresFilename()
    {
        return Application.dataPath + "/hs";
    }

    public static string GetEnemyWavesFilename()
    {
        return Application.dataPath + "/waves";
    }
}
