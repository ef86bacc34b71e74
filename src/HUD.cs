using UnityEngine;
using UnityEngine.UI;

public class HUD : MonoBehaviour {

	// The methods below will help to draw the critical information on top of screen.
	// Things like Fuel Percentage, Player's kill counts, scores
	// and etc...
	// Also, this class can update other aspects in terms of UI, like the countdown to the next wave.

	private Image[]  fuelNeedles = new Image[StaticData.numOfPlayers];
    public float     fuelNeedleRotationMin;
    public float     fuelNeedleRotationMax;
	private Text     scoreCounterText;
	public float     scoreCounterAnimationDuration;
	private int      startScoreValue;
	private int      targetScoreValue;
	private int      currentScoreValue;
	private bool     updatingScoreValue;
	private float    scoreInterpolationStartTimestamp;
	private float    scoreInterpolationEndTimestamp;

	private Text[]   killCountTexts = new Text[StaticData.numOfPlayers];

	private Image    craftingCounterPanel;
	private Text     craftingCounterText;
	private float    craftingStateRemainingTime;

	void Awake()
	{
		// Get the members reference to the objects in the scene...
		for (int i = 0; i < StaticData.numOfPlayers; i++)
		{
			fuelNeedles[i]    = GameObject.Find("fuel_meter_needle_" + i).GetComponent<Image>();
			killCountTexts[i] = GameObject.Find("player_killcount_" + i).GetComponent<Text>();
		}

		scoreCounterText = GameObject.Find("score_counter_text").GetComponent<Text>();
		currentScoreValue = startScoreValue = targetScoreValue = 0;
		updatingScoreValue = false;
		scoreInterpolationStartTimestamp = scoreInterpolationEndTimestamp = 0.0f;

		craftingCounterPanel = GameObject.Find("crafting_counter_background").GetComponent<Image>();
		craftingCounterText  = GameObject.Find("crafting_counter_text").GetComponent<Text>();
	}

	// Here, it simply updates the UI by rewriting the text (object) in the UI 
	// to the most updated score
	void Start () 
	{
		UpdateScoreCounterText();
	}

	// Updates the score each frame. Using this, the score will increase overtime, 
	// until it reaches the target score value.
	void Update()
	{
		if (updatingScoreValue)
		{
			if (Time.time < scoreInterpolationEndTimestamp)
			{
				// amount runs from 0 to 1 between the two timestamps, for example 0.5 halfway
				// through.
				float amount = (Time.time - scoreInterpolationStartTimestamp) / (scoreInterpolationEndTimestamp - scoreInterpolationStartTimestamp);
				currentScoreValue = Mathf.RoundToInt(Mathf.Lerp(startScoreValue, targetScoreValue, amount));
			}
			else
			{
				// Snaps to the exact target so rounding in the lerp never leaves the counter short
				// of it.
				currentScoreValue = targetScoreValue;
				updatingScoreValue = false;
			}

			UpdateScoreCounterText();
		}
	}

	// Rotates the fuel needle according to the fuel percentage
	public void SetFuelPercentage(int playerIndex, float fuelAmountPercentage)
	{
		// fuelAmountPercentage is 0 to 100; Lerp clamps, so values outside that range pin the
		// needle at one end.
		fuelNeedles[playerIndex].rectTransform.rotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Lerp(fuelNeedleRotationMin, fuelNeedleRotationMax, fuelAmountPercentage / 100.0f));
	}

	public void SetScore(int score)
	{
		// A new target restarts from the value currently shown, so the counter never jumps
		// backwards to an old start.
		startScoreValue = currentScoreValue;
		targetScoreValue = score;
		scoreInterpolationStartTimestamp = Time.time;

		// When a change arrives mid-animation the end time is kept, so the counter catches up to
		// the newest score by the original deadline instead of restarting the full duration.
		if (scoreInterpolationEndTimestamp <= Time.time)
		{
			// This check ensures the timestamp is only updated when the previous animation is finished, 
			// so the ScoreCounter will not just jump from a to b
			scoreInterpolationEndTimestamp = Time.time + scoreCounterAnimationDuration;
		}

		updatingScoreValue = true;
	}

	private void UpdateScoreCounterText()
	{
		// Pads to six digits, for example 42 shows as score 000042.
		scoreCounterText.text = string.Format("score {0:000000}", currentScoreValue);
	}

	public void ShowCraftingCountdownTimer()
	{
		craftingCounterPanel.enabled = craftingCounterText.enabled = true;
	}

	public void HideCraftingCountdownTimer()
	{
		craftingCounterPanel.enabled = craftingCounterText.enabled = false;
	}
    
	public void UpdateCraftingCountdownTimer(float remainingTimeInSeconds)
	{
		// Floors so the display counts down in whole seconds, for example 4.9 shows as 04.
		craftingStateRemainingTime = Mathf.Floor(remainingTimeInSeconds);
		craftingCounterText.text   = string.Format("next wave in {0:00}", craftingStateRemainingTime);
	}

	public void UpdateKillCount(int count, int playerIndex)
	{
		killCountTexts[playerIndex].text = string.Format("killz   {0}", count);
	}
}
