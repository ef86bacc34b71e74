using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

// This calls handles the main menu.
// Here you can change which joysticks and keys does the player one and two use.
// You can also see the scores for the first 8 players.
// And you can advance to the game.
public class MainMenuLogic : MonoBehaviour {

	private int numberOfJoysticks;
	private ControlProfiles firstJoystick;
	private GameObject[] btnGamepad   = new GameObject[StaticData.numOfPlayers];
	private GameObject[] btnKeyboard  = new GameObject[StaticData.numOfPlayers];
	private GameObject[] imgGamepad   = new GameObject[StaticData.numOfPlayers];
	private GameObject[] imgKeyboard  = new GameObject[StaticData.numOfPlayers];
	private Color[] colors = new Color[2] { Color.red, Color.yellow };
	private Text highScoresNames;
	private Text highScoresNumbers;
	private BackgroundMusic backgroundMusic;

	void Awake()
	{
        numberOfJoysticks = GetNumberOfJoysticks();
        firstJoystick = GetFirstJoystick();

		for (int i = 0; i < StaticData.numOfPlayers; i++)
		{
			btnGamepad[i]  = GameObject.Find("btn_set_control_gamepad_" + i);
			btnKeyboard[i] = GameObject.Find("btn_set_control_keyboard_" + i);
			imgGamepad[i]  = GameObject.Find("control_gamepad_" + i);
			imgKeyboard[i]   = GameObject.Find("control_keyboard_" + i);
		}

		highScoresNames   = GameObject.Find("high_scores_names").GetComponent<Text>();
		highScoresNumbers = GameObject.Find("high_scores_numbers").GetComponent<Text>();
		backgroundMusic = GameObject.Find("BackgroundMusic").GetComponent<BackgroundMusic>();
	}

	// Makes sure the buttons to configure a player to play with a gamepad or keyboard
	// are all working and/or disabled.
	// Since the UI buttons are disabled by software (not editor) there's not much to say about it
	void Start () 
	{
		Cursor.visible = true;

        // With more than two joysticks none of these branches runs, and the profiles stored
        // earlier are kept.
        if (numberOfJoysticks == 0)
        {
            // Disable all gamepad buttons to avoid users to select an unexistent controller
            for (int i = 0; i < StaticData.numOfPlayers; i++)
            {
                btnGamepad[i].GetComponent<Button>().interactable = false;
            }
            // Player 0 always uses the arrows and player 1 always uses WASD, so two keyboard
            // players never share keys.
            SetControlForPlayer0(true);
            SetControlForPlayer1(true);
        }
        else if (numberOfJoysticks == 1)
        {
            SetControlForPlayer0(false);
            // With one joystick player 0 takes it and player 1 stays on the keyboard, so the pad
            // is never assigned twice.
            SetControlForPlayer1(true);
        }
        else if (numberOfJoysticks == 2)
        {
            SetControlForPlayer0(false);
            SetControlForPlayer1(false);
        }

        UpdateSelectedControlsOnUI();
        RefreshHighScoreList();

		if (!backgroundMusic.IsMusicPlaying()) {
			backgroundMusic.StartMusic();
		}
	}

	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape)) 
        {
            Application.Quit();
        }
	}

	private void RefreshHighScoreList()
	{
		// There's not much to say here, the method will get the most recent High Scores
		// list from memory and write it in text in the main menu high scores rectangle...
		StaticData.LoadHighScores();

        highScoresNames.text = string.Empty;
        highScoresNumbers.text = string.Empty;

        for (int i = 0; i < StaticData.numOfHighScoreEntries; i++)
        {
            HighScoreEntry hse = StaticData.highScores.entries[i];
            // Missing or empty names show as "???" in the list.
            string p0name = (hse.p0name == null || hse.p0name.Length <= 0) ? "???" : hse.p0name;
            string p1name = (hse.p1name == null || hse.p1name.Length <= 0) ? "???" : hse.p1name;
            highScoresNames.text += (i + 1) + ". " + p0name + " " + p1name + "\n";
            highScoresNumbers.text += hse.score + "\n";
        }
	}

    public void SetControlForPlayer0(bool keyboard)
    {
        int playerSelectedForControl = 0;
        // Always 1 here; written this way so the body matches SetControlForPlayer1.
        int playerNotSelectedForControl = playerSelectedForControl == 0 ? 1 : 0;

        if (keyboard)
        {
            StaticData.playerControlProfiles[playerSelectedForControl] = ControlProfiles.KeyboardArrows;
		} else {
            if (numberOfJoysticks == 1)
            {
                StaticData.playerControlProfiles[playerSelectedForControl] = firstJoystick;
                // Only one pad exists, so the other player is moved to its keyboard layout; that
                // call does not come back here because it takes the keyboard branch.
                if (StaticData.playerControlProfiles[playerNotSelectedForControl] == firstJoystick)
                {
                    // At this point, the player not selected for control has the singular
                    // joystick configured, thus we need to set it to keyboard in order to maintain
                    // integrity
                    SetControlForPlayer1(true);
                }
            }
            else if (numberOfJoysticks == 2)
            {
                StaticData.playerControlProfiles[playerSelectedForControl] = ControlProfiles.Joystick0;
                // Player 0 takes Joystick0; if player 1 had it, player 1 is given Joystick1, and
                // that call does not recurse further because player 0 no longer holds Joystick1.
                if (StaticData.playerControlProfiles[playerNotSelectedForControl] == ControlProfiles.Joystick0)
                {
                    // At this point, the player not selected for control has the same
                    // joystick configured, thus we need to give it the other joystick in order to maintain
                    // integrity
                    SetControlForPlayer1(false);
                }
            }
        }

        UpdateSelectedControlsOnUI();
    }

    public void SetControlForPlayer1(bool keyboard)
    {
        int playerSelectedForControl = 1;
        int playerNotSelectedForControl = playerSelectedForControl == 0 ? 1 : 0;

        if (keyboard)
        {
            StaticData.playerControlProfiles[playerSelectedForControl] = ControlProfiles.KeyboardWASD;
		} else {

            if (numberOfJoysticks == 1)
            {
                StaticData.playerControlProfiles[playerSelectedForControl] = firstJoystick;
                // Mirror of the player 0 case: the other player goes back to the arrow keys.
                if (StaticData.playerControlProfiles[playerNotSelectedForControl] == firstJoystick)
                {
                    // At this point, the player not selected for control has the singular
                    // joystick configured, thus we need to set it to keyboard in order to maintain
                    // integrity
                    SetControlForPlayer0(true);
                }
            }
            else if (numberOfJoysticks == 2)
            {
                StaticData.playerControlProfiles[playerSelectedForControl] = ControlProfiles.Joystick1;
                // Player 1 takes Joystick1; if player 0 had it, player 0 is given Joystick0.
                if (StaticData.playerControlProfiles[playerNotSelectedForControl] == ControlProfiles.Joystick1)
                {
                    // At this point, the player not selected for control has the same
                    // joystick configured, thus we need to give it the other joystick in order to maintain
                    // integrity
                    SetControlForPlayer0(false);
                }
            }
        }

        UpdateSelectedControlsOnUI();
    }

    private int GetNumberOfJoysticks()
    {
        int joysticksFound = 0;
        string[] joysticks = Input.GetJoystickNames();

        // Only the first two slots are counted, so the result is always between 0 and 2.
        for (int i = 0; i < StaticData.numOfPlayers && i < joysticks.Length; i++)
        {
            // Entries whose name is empty or a single character are not counted as a connected
            // joystick.
            if (joysticks[i].Length > 1)
            {
                joysticksFound += 1;
            }
        }

        return joysticksFound;
    }

    private ControlProfiles GetFirstJoystick()
    {
        var joysticks = Input.GetJoystickNames();

        // If slot 0 holds no usable name, the single counted pad is taken to be in slot 1.
        if (joysticks.Length >= 1 && joysticks[0].Length > 1)
        {
            return ControlProfiles.Joystick0;
		} else {
            return ControlProfiles.Joystick1;
		}
    }

	public void StartGame()
	{
		// The music is stopped before loading because the Start check only restarts it when it is
		// not playing.
		backgroundMusic.StopMusic();
		SceneManager.LoadSceneAsync("Game");
	}

	private void UpdateSelectedControlsOnUI()
	{
        // Any profile other than the player's keyboard layout is shown as a gamepad.
        if (StaticData.playerControlProfiles[0] == ControlProfiles.KeyboardArrows)
        {
			btnKeyboard[0].GetComponent<Image>().color = colors[0];
			btnGamepad[0].GetComponent<Image>().color = Color.white;
			imgKeyboard[0].SetActive(true);
			imgGamepad[0].SetActive(false);
		} else {
			btnKeyboard[0].GetComponent<Image>().color = Color.white;
			btnGamepad[0].GetComponent<Image>().color = colors[0];
			imgKeyboard[0].SetActive(false);
			imgGamepad[0].SetActive(true);
		}

        if (StaticData.playerControlProfiles[1] == ControlProfiles.KeyboardWASD)
        {
			btnKeyboard[1].GetComponent<Image>().color = colors[1];
			btnGamepad[1].GetComponent<Image>().color = Color.white;
			imgKeyboard[1].SetActive(true);
			imgGamepad[1].SetActive(false);
		} else {
			btnKeyboard[1].GetComponent<Image>().color = Color.white;
			btnGamepad[1].GetComponent<Image>().color = colors[1];
			imgKeyboard[1].SetActive(false);
			imgGamepad[1].SetActive(true);
		}
    }
}
