/*
 * Runs the round loop for a one-button game. A center sprite turns at gameSpeed degrees per
 * second, and each quarter turn it passes spawns a random block parented to it, raises the score
 * and plays a rising-pitch tick. Start resets all round state and picks one of five color themes.
 * FinishGame calls Start again when the player hits a block, so every round begins from the same
 * state. OnGUI draws the menu, score and pause screens and is where a round starts or resumes; the
 * back key and backgrounding the app pause it. Scores and achievements go to PlayerPrefs and a
 * GoogleGPGS service.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class GameManager : MonoBehaviour
{
	public GameObject playerGameObject;
	public GameObject[] blocks;
	public GameObject randomAudio;
	public GameObject whiteBG;
	public GameObject centerBlock;
	public GameObject outerCircle;
	public GameObject background;
	/// <summary>
	/// Each round starts at -2, so the crossings past 0 and 90 degrees only bring it to 0; the
	/// first real point comes when the center passes 180.
	/// </summary>
	private int score;
	/// <summary>
	/// Total angle in degrees, summed over all turns, that the center must pass next; it grows by
	/// 90 on each crossing.
	/// </summary>
	private int nextAngleToCheck;
	/// <summary>
	/// Degrees of full turns already finished, always a multiple of 360, added to the wrapped euler
	/// angle to get the total rotation.
	/// </summary>
	private int previousAngle;
	/// <summary>
	/// Quarter-turn steps taken in the current turn: 0, 90, 180 or 270, and reset to 0 when it
	/// reaches 360.
	/// </summary>
	private int localAngleIncrement;
	private int highScore;
	private bool isPaused;
	private bool isStarted;
	/// <summary>
	/// GUI opacity as a percent from 0 to 100; OnGUI divides it by 100.
	/// </summary>
	private int alpha;
	public GUIStyle labelStyle;
	public GUIStyle labelStyleRightAligned;
	public GUIStyle labelStyleCenterAligned;
	public GUIStyle labelStyleLeftAligned;
	public GUIStyle labelStylePauseMsg;
	public GUIStyle twitterButtonStyle;
	public GUIStyle leaderboardButtonStyle;
	public GUIStyle achievementsButtonStyle;
	public GUIStyle likeButtonStyle;
	public GameObject gameMusic1;
	public GameObject gameMusic2;
	private AudioSource music1AudioSource;
	private AudioSource music2AudioSource;
	/// <summary>
	/// Pitch of the next score tick; it rises by 0.05 per point.
	/// </summary>
	private float pitchValue;
	private string[] theme;
	private int currentThemeIndex;
	/// <summary>
	/// Rotation speed of the center in degrees per second.
	/// </summary>
	private float gameSpeed;
	private float backButtonPressStartTime;
	private float screenRatio;
	/// <summary>
	/// Offset that moves the on-screen buttons up on wider screens; it is set in Start.
	/// </summary>
	private float pixelAdjustment;
	private bool showBeginMessage;

	public GameManager ()
	{
		alpha = 100;
	}

	public virtual void Awake ()
	{
		// Each score submit and achievement unlock below checks IsUserLoggedIn first, so nothing
		// waits on this login.
		GoogleGPGS.Instance ().Login ();
		// Folder names under Resources; each theme needs center, outer_ring, skybox_material and
		// triangle sprites.
		theme = new string[]
		{
			"Blue",
			"Purple",
			"Pink",
			"Moss",
			"Green"
		};
		Application.targetFrameRate = 60;
		// Cleared when a round begins and set again one second after a round ends.
		showBeginMessage = true;
	}

	public virtual void Start ()
	{
		// Height over width. A 1080x1920 portrait screen gives 1.78 and no adjustment, while
		// 768x1024 gives 1.33 and an adjustment of 10, which moves the begin button from 70% to
		// 67.5% of the height and the menu buttons from 85% to 83%.
		screenRatio = (float)Screen.height / Screen.width;
		if (screenRatio > 1.5f) {
			pixelAdjustment = 0;
		} else if (screenRatio > 1.35f) {
			pixelAdjustment = 5;
		} else {
			pixelAdjustment = 10;
		}
		// Picks a new random theme each round, because FinishGame calls Start again.
		currentThemeIndex = Random.Range (0, theme.Length);
		// Resetting these four together re-arms the quarter-turn tracking in Update from the
		// center's current rotation.
		score = -2;
		nextAngleToCheck = 0;
		previousAngle = 0;
		localAngleIncrement = 0;
		pitchValue = 1;
		// At 80 degrees per second a quarter turn takes about 1.1 s, until
		// PlayScoreSoundAndCheckScore speeds things up.
		gameSpeed = 80;
		// Font sizes follow the screen width using integer division; a 1080-wide screen gives 216
		// for the score and 108 for the side labels.
		labelStyle.fontSize = Screen.width / 5;
		labelStylePauseMsg.fontSize = (int)(Screen.width / 7.5f);
		labelStyleRightAligned.fontSize = Screen.width / 10;
		labelStyleLeftAligned.fontSize = Screen.width / 10;
		labelStyleCenterAligned.fontSize = Screen.width / 10;
		highScore = PlayerPrefs.GetInt ("HighScore", 0);
		// The player stays kinematic until the begin button is tapped, so it does not fall while
		// the menu shows; touch is off for the same span.
		playerGameObject.rigidbody2D.isKinematic = true;
		playerGameObject.SendMessage ("DisableTouch");
		isStarted = false;
		music1AudioSource = (AudioSource)gameMusic1.GetComponent (typeof(AudioSource));
		music2AudioSource = (AudioSource)gameMusic2.GetComponent (typeof(AudioSource));
		// Track 1 is the menu music and track 2 the play music; switching between them is done
		// only by setting volumes.
		music1AudioSource.volume = 1;
		music2AudioSource.volume = 0;
		((SpriteRenderer)centerBlock.GetComponent (typeof(SpriteRenderer))).sprite = (Sprite)Resources.Load (theme[currentThemeIndex] + "/center", typeof(Sprite));
		((SpriteRenderer)outerCircle.GetComponent (typeof(SpriteRenderer))).sprite = (Sprite)Resources.Load (theme[currentThemeIndex] + "/outer_ring", typeof(Sprite));
		((SpriteRenderer)background.GetComponent (typeof(SpriteRenderer))).sprite = (Sprite)Resources.Load (theme[currentThemeIndex] + "/skybox_material", typeof(Sprite));
	}

	public virtual void Update ()
	{
		if (Input.GetKeyDown (KeyCode.Escape)) {
			// Only a new press counts, so a held back key doesn't go on to quit; ignoring presses
			// within 0.1 s keeps a quick double press from pausing and then quitting.
			if (Time.realtimeSinceStartup - backButtonPressStartTime < 0.1f) {
				return;
			}
			backButtonPressStartTime = Time.realtimeSinceStartup;
			if (isPaused) {
				Application.Quit ();
			}
			if (!isStarted) {
				Application.Quit ();
			}
			if (isStarted && !isPaused) {
				Pause ();
			}
		}
		// Time.deltaTime is 0 while timeScale is 0, so a pause also stops the rotation.
		if (isStarted) {
			centerBlock.transform.Rotate (Vector3.forward * gameSpeed * Time.deltaTime);
		}
		// localEulerAngles.z wraps within 0 to 360, so total progress is tracked as previousAngle
		// plus z, compared against nextAngleToCheck. Trace: z passes 0 (target becomes 90), then
		// 90, then 180, then 270 (target 360). At that point the step count reaches 360, resets to
		// 0 and previousAngle becomes 360. After z wraps, this branch fires again once z is
		// between 0 and 90, which sets the target to 450.
		if (localAngleIncrement == 0) {
			if (centerBlock.transform.localEulerAngles.z > 0) {
				// This branch needs z strictly above 0, so nothing is scored while the center sits
				// at 0 before a round starts.
				if (centerBlock.transform.localEulerAngles.z < 90) {
					GenerateNewBlock ();
					nextAngleToCheck += 90;
					localAngleIncrement += 90;
					score++;
					PlayScoreSoundAndCheckScore ();
				}
			}
		} else {
			if (centerBlock.transform.localEulerAngles.z + previousAngle > nextAngleToCheck) {
				GenerateNewBlock ();
				nextAngleToCheck += 90;
				localAngleIncrement += 90;
				score++;
				PlayScoreSoundAndCheckScore ();
				if (localAngleIncrement == 360) {
					localAngleIncrement = 0;
					previousAngle += 360;
				}
			}
		}
	}

	/// <summary>
	/// Only scores from 1 upward make a sound, so the two warm-up crossings stay silent. Every
	/// tenth point reports achievements, and points 15, 25, 35 and 50 each raise the speed by 5
	/// degrees per second.
	/// </summary>
	public virtual void PlayScoreSoundAndCheckScore ()
	{
		if (score > 0) {
			PlayScoreIncrementSound ();
			if (score % 10 == 0) {
				ReportAchievementScore (score);
			}
			if (15 == score) {
				gameSpeed = 85;
			}
			if (25 == score) {
				gameSpeed = 90;
			}
			if (35 == score) {
				gameSpeed = 95;
			}
			if (50 == score) {
				gameSpeed = 100;
			}
		}
	}

	/// <summary>
	/// Backgrounding the app mid-round pauses it the same way the back key does.
	/// </summary>
	public virtual void OnApplicationPause (bool movedToBackground)
	{
		if (movedToBackground) {
			if (isStarted) {
				if (!isPaused) {
					Pause ();
				}
			}
		}
	}

	/// <summary>
	/// Uses this object's AudioSource. The pitch wraps from above 5 back to 1, so after roughly
	/// eighty points the tick starts low again.
	/// </summary>
	public virtual void PlayScoreIncrementSound ()
	{
		audio.pitch = pitchValue;
		audio.Play ();
		pitchValue += 0.05f;
		if (pitchValue > 5) {
			pitchValue = 1;
		}
	}

	public virtual void OnGUI ()
	{
		string shareUrl;
		string shareMessage;
		// All GUI below is drawn at this opacity, so FinishGame's 0-to-100 tween fades the menu
		// in.
		Color color = GUI.color;
		color.a = alpha / 100f;
		GUI.color = color;
		if (!isStarted) {
			if (showBeginMessage) {
				if (GUI.Button (new Rect (0, Screen.height * (0.7f - pixelAdjustment * 0.0025f), Screen.width, labelStyle.fontSize), "Tap here\nto Begin", labelStylePauseMsg)) {
					// Starting a round: time runs again, the white overlay hides, gravity acts on
					// the player, the camera zooms from 6 to 5.5 and the play music takes over.
					isStarted = true;
					showBeginMessage = false;
					Time.timeScale = 1;
					whiteBG.SetActive (false);
					playerGameObject.rigidbody2D.isKinematic = false;
					iTween.ValueTo (this.gameObject, iTween.Hash (new object[]
					{
						"from",
						6f,
						"to",
						5.5f,
						"onupdate",
						"changeCameraSize",
						"time",
						0.15f
					}));
					playerGameObject.SendMessage ("EnableTouch");
					music1AudioSource.volume = 0;
					music2AudioSource.volume = 0.5f;
				}
			}
			// The score labels and the leaderboard, share and rate buttons appear only once
			// FinishGame has written LastScore.
			if (PlayerPrefs.HasKey ("LastScore")) {
				GUI.Label (new Rect (0, Screen.height / 20, Screen.width, labelStyle.fontSize), "Last Score " + PlayerPrefs.GetInt ("LastScore"), labelStylePauseMsg);
				GUI.Label (new Rect (0, Screen.height / 100, Screen.width, labelStyleRightAligned.fontSize), "Best Score " + highScore, labelStyleCenterAligned);
				// Screen.width / 4 / 2 uses integer math. On a 1080-wide screen the 270-pixel
				// square button sits at x 405, centered; the share and rate buttons center on 80%
				// and 20% of the width.
				if (GUI.Button (new Rect (Screen.width / 2 - Screen.width / 4 / 2, Screen.height * (0.85f - pixelAdjustment * 0.002f), Screen.width / 4, Screen.width / 4), string.Empty, leaderboardButtonStyle)) {
					GoogleGPGS.Instance ().ShowLeaderboard ("LEADERBOARD_ID");
				}
				if (GUI.Button (new Rect (Screen.width * 0.8f - Screen.width / 4 / 2, Screen.height * (0.85f - pixelAdjustment * 0.002f), Screen.width / 4, Screen.width / 4), string.Empty, twitterButtonStyle)) {
					shareUrl = "http://app.example/savemypixel";
					shareMessage = "I earned a score of " + highScore + " in #SaveMyPixel by @ExampleStudio @ExampleGame. ";
					string[] tweetString = new string[]
					{
						"This game is super!",
						"I’m loving this game!",
						"This game is awesome!",
						"This game simply rocks!",
						"I love this game!",
						"Best game ever made!",
						"This game is way better than Flappy Bird.",
						"Simple game but so addictive!",
						"This one-button game is great!",
						"Love this one-button game",
						"Retro game with retro graphics and super-addictive!",
						"Best arcade game I've ever played",
						"Great game!",
						"Everyone must check this out.",
						"I can spend hours playing this simple game.",
						"I love to play this!",
						"I keep playing this always!",
						"Can't stop playing this game!",
						"Incredible game!",
						"Simple graphics but so addictive.",
						"Love love love... this game!"
					};
					// The message and a random phrase are URL-escaped together; shareUrl is
					// appended as it is.
					string twitterURL = "https://twitter.com/intent/tweet?text=" + WWW.EscapeURL (shareMessage + tweetString[Random.Range (0, tweetString.Length)]) + "&url=" + shareUrl;
					Application.OpenURL (twitterURL);
				}
				// The rating button shows until it is tapped once; after that, the same slot opens
				// achievements.
				if (PlayerPrefs.GetInt ("RatingDone", 0) == 0) {
					if (GUI.Button (new Rect (Screen.width * 0.2f - Screen.width / 4 / 2, Screen.height * (0.85f - pixelAdjustment * 0.002f), Screen.width / 4, Screen.width / 4), string.Empty, likeButtonStyle)) {
						Application.OpenURL ("market://details?id=com.example.savemypixel");
						PlayerPrefs.SetInt ("RatingDone", 1);
					}
				} else {
					if (GUI.Button (new Rect (Screen.width * 0.2f - Screen.width / 4 / 2, Screen.height * (0.85f - pixelAdjustment * 0.002f), Screen.width / 4, Screen.width / 4), string.Empty, achievementsButtonStyle)) {
						GoogleGPGS.Instance ().ShowAchievements ();
					}
				}
			}
		}
		if (isStarted) {
			// Shows 0 while the score is still negative during the warm-up.
			if (score > 0) {
				GUI.Label (new Rect (0, Screen.height / 100, Screen.width, labelStyle.fontSize), score.ToString (), labelStyle);
			} else {
				GUI.Label (new Rect (0, Screen.height / 100, Screen.width, labelStyle.fontSize), "0", labelStyle);
			}
			if (!isPaused) {
				// The Pause button is drawn only while the game is running; when paused, the
				// resume button below is shown instead.
				if (GUI.Button (new Rect (Screen.width / 20, Screen.height / 200, Screen.width - Screen.width / 10, labelStyleLeftAligned.fontSize), "Pause", labelStyleLeftAligned)) {
					Pause ();
				}
			}
			GUI.Label (new Rect (Screen.width / 20, Screen.height / 200, Screen.width - Screen.width / 10, labelStyleRightAligned.fontSize), "BEST " + highScore, labelStyleRightAligned);
		}
		if (isPaused) {
			// Resuming undoes Pause: time runs again, touch comes back and the play music is
			// restored.
			if (GUI.Button (new Rect (0, Screen.height * (0.7f - pixelAdjustment * 0.0025f), Screen.width, labelStyle.fontSize), "Tap here\nto resume", labelStylePauseMsg)) {
				isPaused = false;
				Time.timeScale = 1;
				whiteBG.SetActive (false);
				playerGameObject.SendMessage ("EnableTouch");
				music1AudioSource.volume = 0;
				music2AudioSource.volume = 0.5f;
			}
		}
	}

	public virtual void Pause ()
	{
		// timeScale 0 freezes physics, rotation and scaled-time waits. OnGUI keeps running, so the
		// resume button still works.
		Time.timeScale = 0;
		isPaused = true;
		playerGameObject.SendMessage ("DisableTouch");
	}

	public virtual void GenerateNewBlock ()
	{
		// blocks must not be empty, or indexing element 0 fails.
		GameObject block = (GameObject)Object.Instantiate (blocks[Random.Range (0, blocks.Length)]);
		// Parenting keeps the block's world position, and from then on the block turns with the
		// center.
		block.transform.parent = this.centerBlock.transform;
		// Clones are named after their prefab plus "(Clone)". Only these spike prefabs get the
		// theme's triangle sprite, set on every child if there are any and otherwise on the block
		// itself.
		if (block.name == "spike_bottom(Clone)" || block.name == "spikes_bottom_2(Clone)" || block.name == "spikes_bottom_3(Clone)" || block.name == "spikes_upper_3(Clone)" || block.name == "spikes_upper_4(Clone)" || block.name == "spikes_upper_5(Clone)" || block.name == "spikes_upper_6(Clone)") {
			if (block.transform.childCount > 0) {
				for (int i = 0; i < block.transform.childCount; i++) {
					Transform child = block.transform.GetChild (i);
					((SpriteRenderer)child.gameObject.GetComponent (typeof(SpriteRenderer))).sprite = (Sprite)Resources.Load (theme[currentThemeIndex] + "/triangle", typeof(Sprite));
				}
			} else {
				((SpriteRenderer)block.GetComponent (typeof(SpriteRenderer))).sprite = (Sprite)Resources.Load (theme[currentThemeIndex] + "/triangle", typeof(Sprite));
			}
		}
		// Spawns the randomAudio prefab once per block.
		Object.Instantiate (randomAudio);
	}

	public virtual void FinishGame ()
	{
		// The steps run in this order: re-arm the begin button, freeze the player, fade the menu
		// in, zoom out, save and submit scores, clear blocks, reset positions, and finally let
		// Start reset the round state.
		StartCoroutine (ShowBeginMessageAfterASecond ());
		playerGameObject.rigidbody2D.isKinematic = true;
		whiteBG.SetActive (true);
		alpha = 0;
		iTween.ValueTo (this.gameObject, iTween.Hash (new object[]
		{
			"from",
			0,
			"to",
			100,
			"onupdate",
			"changeAlpha",
			"time",
			0.15f
		}));
		iTween.ValueTo (this.gameObject, iTween.Hash (new object[]
		{
			"from",
			5.5f,
			"to",
			6f,
			"onupdate",
			"changeCameraSize",
			"time",
			0.15f
		}));
		// Warm-up scores of -2 or -1 are saved as 0.
		if (score > 0) {
			PlayerPrefs.SetInt ("LastScore", score);
			// The round score and then the best score are submitted separately, and each is sent
			// only for a logged-in user.
			if (GoogleGPGS.Instance ().IsUserLoggedIn ()) {
				GoogleGPGS.Instance ().SubmitScore ("LEADERBOARD_ID", score);
			}
		} else {
			PlayerPrefs.SetInt ("LastScore", 0);
		}
		if (score > highScore) {
			PlayerPrefs.SetInt ("HighScore", score);
			highScore = score;
		}
		if (GoogleGPGS.Instance ().IsUserLoggedIn ()) {
			GoogleGPGS.Instance ().SubmitScore ("LEADERBOARD_ID", highScore);
		}
		// Achievements follow the stored best, so every threshold it has reached is unlocked
		// again.
		ReportAchievementScore (highScore);
		// Removes every Block-tagged object, including all spawned blocks.
		GameObject[] array = GameObject.FindGameObjectsWithTag ("Block");
		for (int j = 0; j < array.Length; j++) {
			Object.Destroy (array[j]);
		}
		playerGameObject.transform.position = new Vector3 (0, 1.751944f, 0);
		// Zeroes the z part of the rotation quaternion; Start then resets the angle counters, so
		// tracking begins from this rotation.
		Quaternion quaternion = centerBlock.transform.rotation;
		quaternion.z = 0;
		centerBlock.transform.rotation = quaternion;
		// Calling Start again re-rolls the theme, resets speed, pitch and counters, sets isStarted
		// to false and turns player touch off.
		this.Start ();
	}

	/// <summary>
	/// Re-shows the begin button one second after game over, so a dying tap cannot restart at once.
	/// </summary>
	public virtual IEnumerator ShowBeginMessageAfterASecond ()
	{
		yield return new WaitForSeconds (1);
		showBeginMessage = true;
	}

	/// <summary>
	/// Unlocks every threshold that val has reached, from 10 up to 1000. For example, 35 unlocks
	/// 10, 20 and 30, and earlier unlocks repeat on each call.
	/// </summary>
	public virtual void ReportAchievementScore (int val)
	{
		if (GoogleGPGS.Instance ().IsUserLoggedIn ()) {
			if (val >= 10) {
				GoogleGPGS.Instance ().UnlockAchievement ("ACHIEVEMENT_ID_10");
			}
			if (val >= 20) {
				GoogleGPGS.Instance ().UnlockAchievement ("ACHIEVEMENT_ID_20");
			}
			if (val >= 30) {
				GoogleGPGS.Instance ().UnlockAchievement ("ACHIEVEMENT_ID_30");
			}
			if (val >= 40) {
				GoogleGPGS.Instance ().UnlockAchievement ("ACHIEVEMENT_ID_40");
			}
			if (val >= 50) {
				GoogleGPGS.Instance ().UnlockAchievement ("ACHIEVEMENT_ID_50");
			}
			if (val >= 60) {
				GoogleGPGS.Instance ().UnlockAchievement ("ACHIEVEMENT_ID_60");
			}
			if (val >= 70) {
				GoogleGPGS.Instance ().UnlockAchievement ("ACHIEVEMENT_ID_70");
			}
			if (val >= 80) {
				GoogleGPGS.Instance ().UnlockAchievement ("ACHIEVEMENT_ID_80");
			}
			if (val >= 90) {
				GoogleGPGS.Instance ().UnlockAchievement ("ACHIEVEMENT_ID_90");
			}
			if (val >= 100) {
				GoogleGPGS.Instance ().UnlockAchievement ("ACHIEVEMENT_ID_100");
			}
			if (val >= 200) {
				GoogleGPGS.Instance ().UnlockAchievement ("ACHIEVEMENT_ID_200");
			}
			if (val >= 300) {
				GoogleGPGS.Instance ().UnlockAchievement ("ACHIEVEMENT_ID_300");
			}
			if (val >= 400) {
				GoogleGPGS.Instance ().UnlockAchievement ("ACHIEVEMENT_ID_400");
			}
			if (val >= 500) {
				GoogleGPGS.Instance ().UnlockAchievement ("ACHIEVEMENT_ID_500");
			}
			if (val >= 600) {
				GoogleGPGS.Instance ().UnlockAchievement ("ACHIEVEMENT_ID_600");
			}
			if (val >= 700) {
				GoogleGPGS.Instance ().UnlockAchievement ("ACHIEVEMENT_ID_700");
			}
			if (val >= 800) {
				GoogleGPGS.Instance ().UnlockAchievement ("ACHIEVEMENT_ID_800");
			}
			if (val >= 900) {
				GoogleGPGS.Instance ().UnlockAchievement ("ACHIEVEMENT_ID_900");
			}
			if (val >= 1000) {
				GoogleGPGS.Instance ().UnlockAchievement ("ACHIEVEMENT_ID_1000");
			}
		}
	}

	/// <summary>
	/// Receives the iTween updates from FinishGame's fade.
	/// </summary>
	public virtual void changeAlpha (int i)
	{
		alpha = i;
	}

	/// <summary>
	/// Receives the iTween updates for the camera zoom: size 6 on the menu and 5.5 in play.
	/// </summary>
	public virtual void changeCameraSize (float i)
	{
		Camera.main.orthographicSize = i;
	}
}
