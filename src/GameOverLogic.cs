using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

// This class handles the onGameOver scene.
// There are two main things a user can do here:
// 1. If the user scored a new high score, they must give their names (player names)
//    to be written on the high score list.
// 2. Return to main menu
// This class is also reponsible for updating the high score list once a new one is set.
public class GameOverLogic : MonoBehaviour {

	private GameObject[] playerNameContainers = new GameObject[StaticData.numOfPlayers];
	private InputField[] playerNames          = new InputField[StaticData.numOfPlayers];
	private GameObject   newHighScoreTexts;
	private GameObject   textEnterName;
	private Text         textScore;

	// These two are kinda heavy members to carry. They do the following:
	// score  - This will store the score, which needs to be saved to HighScores
	// hsIndex - This stores the high score index, hsIndex will define where the hight score should go
	//           into the higher score list. It will also define of the user got a new high score or not.
	private int score;   
	private int hsIndex; 

	/// <summary>
	/// The names are written only when Start found a slot, so leaving the screen also commits the
	/// typed names; hsIndex of -1 skips the save.
	/// </summary>
	public void      GoToMainMenu()
	{
		// During the Start() method, the hsIndex will be set to a valid index
		// when the User got a new high Score
		if(hsIndex >= 0 && hsIndex < StaticData.numOfHighScoreEntries)
		{
			// Renew the scores and save them
			StaticData.highScores.entries[hsIndex].p0name = playerNames[0].text;
			// If a name is left empty, the "???" placeholder set in Start is replaced by an empty
			// string.
			StaticData.highScores.entries[hsIndex].p1name = playerNames[1].text;
			StaticData.SaveHighScores();
		}
		
		// Navigate the user to the MainMenu
		SceneManager.LoadSceneAsync("MainMenu");
	}

	void Awake()
	{
		// Get the reference to the values that define the player names.
		for (int i = 0; i < StaticData.numOfPlayers; i++)
		{
			// Both containers are hidden together when no high score was set, so index i must
			// match the input field of the same player.
			playerNameContainers[i]    = GameObject.Find("playername_background_" + i);
			playerNames[i]             = GameObject.Find("inputfield_" + i).GetComponent<InputField>();

			// This voodoo magic restricts the only possible names the users can write to 'A' to 'Z'.
			playerNames[i].onValidateInput += (input, charIndex, addedChar) => { return char.IsLetter(addedChar) && char.ToLower(addedChar) >= 'a' && char.ToLower(addedChar) <= 'z'? char.ToLower(addedChar): '\0'; };
		}

		// Get the reference to the text box that shows the score
		textScore           = GameObject.Find("text_score_number").GetComponent<Text>();
		newHighScoreTexts   = GameObject.Find("NewHighScore");
		textEnterName       = GameObject.Find("text_enter_name");
	}

	// Brace yourself, there's a lot of stuff going on in Start().
	// It will calculate if the user's score is a new high score and
	// update the label component with the user score.
	void Start()
	{
		Cursor.visible = true;

		// Make sure the StaticData in memory is up to date with the persistent file holding the high scores.
		StaticData.LoadHighScores();

		// Math, math, math... Not much to say. It will see if the user got a new high score and
		// properly update the list if that's the case.
		score = StaticData.lastSessionScore;
		// Pads to eight digits, for example 1234 shows as 00001234.
		textScore.text = string.Format("{0:00000000}", score);
		bool highScored = false;

		hsIndex = -1;
		// The first entry whose score is less than or equal to the new score wins, so ties rank
		// the new score above the old one; the list is assumed sorted from highest to lowest.
		for (int i = 0; (i < StaticData.numOfHighScoreEntries) && (hsIndex == -1); i++)
		{
			if (score >= StaticData.highScores.entries[i].score)
			{
				highScored = true;
				hsIndex = i;
			}
		}

		if (highScored)
		{
			// Shifts entries down from the bottom so that nothing is overwritten before it is
			// copied; the old eighth entry is dropped.
			for (int i = StaticData.numOfHighScoreEntries - 1; i > hsIndex; i--)
			{
				StaticData.highScores.entries[i] = StaticData.highScores.entries[i - 1];
			}
			
			// Entries are rewritten in place after the shift, so the slot at hsIndex and the one
			// below it must not share state for this to leave the old entry intact.
			StaticData.highScores.entries[hsIndex].score = score;
			StaticData.highScores.entries[hsIndex].p0name = StaticData.highScores.entries[hsIndex].p1name = "???";
			if (hsIndex != 0)
			{
				// The banner is kept only for first place, where Update makes it blink.
				newHighScoreTexts.SetActive(false);
			}
		}
		else
		{
			// This is the case where the user did not got a new high score
			textEnterName.SetActive(false);
			newHighScoreTexts.SetActive(false);
			for (int i = 0; i < StaticData.numOfPlayers; i++)
			{
				playerNameContainers[i].SetActive(false);
			}
		}
	}

	void Update()
	{
		// The ESCAPE key returns to the main menu.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			GoToMainMenu();
		}

		// Make sure to always have the new high score texts blink
		// if the user got the top high score.
		if(hsIndex == 0)
		{
			// Switches colour every half second: RoundToInt(t*2) changes at each quarter-second
			// boundary and its parity changes every 0.5 s.
			Color color = (Mathf.RoundToInt(Time.time * 2.0f) % 2 == 0)? Color.yellow: Color.black;

			foreach (var text in this.newHighScoreTexts.GetComponentsInChildren<Text>())
			{
				text.color = color;
			}
		}
	}
}
