/// <summary>
/// Serializable record of one high score: two player names and one score.
/// </summary>
[System.Serializable]
public struct HighScoreEntry
{
    public string p0name;
    public string p1name;
    public int score;
}
