using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// This class will deal with display of the two texts/images on the intro scene,
// and navigation to the main menu scene.
// Navigation will occur in two scenarios:
//   (1) User presses ESC, or presses Enter / clicks once both images are shown
//   (2) The intro sequence is finished.
// For both texts, the subtitle is revealed while the image fades in.
// Timings can be change by changing the 'fadeInDuration' and 'delayAfterImageShown' vars
// at the Editor.
public class IntroLogic : MonoBehaviour {

	private GameObject[] images    = new GameObject[2];
	private Text[]       subtitles = new Text[2];
	private string text1;
	private string text2;

	public float fadeInDuration;
	public float delayAfterImageShown;
	private float totalElapsedTime;

	void Awake()
	{
		for (int i = 0; i < 2; i++)
		{
			images[i]    = GameObject.Find("img_" + i);
			subtitles[i] = GameObject.Find("subtitle_" + i).GetComponent<Text>();
		}
	}

	// Hides the cursor during the intro and stores the full subtitle texts.
	void Start () 
	{
		Cursor.visible = false;
		totalElapsedTime = 0.0f;
		// The full strings are read once here because Update overwrites the Text with a growing
		// prefix.
		text1 = subtitles[0].text;
		text2 = subtitles[1].text;
	}

	// Updates the two image transparency.
	// They will gradually appear on screen during 'fadeInDuration'.
	// The second image will only appear after a fisrt image delay is overcome.
	void Update()
	{
		totalElapsedTime += Time.deltaTime;
		bool advanceToMainScreen = false;

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			advanceToMainScreen = true;
		}

		if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Return))
		{
			// A first click or Enter during the first image only skips to the start of the second
			// image fade; a later one leaves the intro.
			if (totalElapsedTime <= fadeInDuration + delayAfterImageShown)
			{
				// The extra 0.1 s puts the time just past the threshold so the next press is
				// treated as a second press.
				totalElapsedTime = fadeInDuration + delayAfterImageShown + 0.1f;
			}
			else
			{
				advanceToMainScreen = true;
			}
		}

		// The intro ends once the second image has also had its fade and delay, which takes twice
		// the first one.
		if (totalElapsedTime >= (fadeInDuration + delayAfterImageShown) * 2f)
		{
			advanceToMainScreen = true;
		}

		if (advanceToMainScreen)
		{
			GoToMainMenu();
		}

		// With a fadeInDuration of 0 the division gives infinity or NaN before clamping.
		float amount0 = Mathf.Clamp((totalElapsedTime) / fadeInDuration, 0.0f, 1.0f);
		float amount1 = Mathf.Clamp((totalElapsedTime - fadeInDuration - delayAfterImageShown) / fadeInDuration, 0.0f, 1.0f);

		images[0].GetComponent<Image>().color = Color.Lerp(Color.black, Color.white, amount0);
		images[1].GetComponent<Image>().color = Color.Lerp(Color.black, Color.white, amount1);

		// The subtitle grows with the fade, for example a 10-character text at amount 0.5 shows 5
		// characters.
		subtitles[0].text = text1.Substring(0, Mathf.Clamp(Mathf.RoundToInt(text1.Length * amount0), 0, text1.Length));
		subtitles[1].text = text2.Substring(0, Mathf.Clamp(Mathf.RoundToInt(text2.Length * amount1), 0, text2.Length));
	}

	public void GoToMainMenu()
	{
		SceneManager.LoadSceneAsync("MainMenu");
		// The load takes some frames; Update stops here so that it is asked for only once.
		enabled = false;
	}
}
