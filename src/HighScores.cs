using System;

// This Class is used to stored the high score file in the app persietent data path
[Serializable]
public class HighScores
{
	/// <summary>
	/// Code elsewhere indexes 0 to 7 directly, so the array must hold exactly eight entries.
	/// </summary>
	public HighScoreEntry[] entries = new HighScoreEntry[8]; // Eight top high scorers
}
