using System;

// This Class is used to stored the high score file in the app persietent data path
[Serializable]
public class HighScores
{
	/// <summary>
	/// Code elsewhere reads StaticData.numOfHighScoreEntries entries without checking the length,
	/// so the array must hold that many.
	/// </summary>
	public HighScoreEntry[] entries = new HighScoreEntry[StaticData.numOfHighScoreEntries]; // Eight top high scorers
}
