/*
 * Plays the game through Host.Do and Engine.Frame on the scene that GameScene.Load builds, then
 * checks the GUI controls drawn, the printed sounds and service calls, and PlayerPrefs. Each test
 * starts from the base class's fresh scene and its own prefs file. Said() empties the captured
 * output, so each assertion sees only what the latest steps printed. Tap coordinates count from
 * the top left, as GUI rects do.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>The game's jobs, played through the host's commands on the scene that it loads.</summary>
public class GameTests : GameTest
{
	static Sprite SpriteOf (GameObject o) => ((SpriteRenderer)o.GetComponent (typeof(SpriteRenderer))).sprite;

	static float Volume (GameObject o) => ((AudioSource)o.GetComponent (typeof(AudioSource))).volume;

	[Fact]
	public void StartScreenShowsAThemeAndOnlyTheBeginButton ()
	{
		Host.Do ("wait 0.2");
		Assert.Equal (new[] { "center", "outer_ring", "skybox_material" }, new[] { manager.centerBlock, manager.outerCircle, manager.background }.Select (o => SpriteOf (o).name));
		Assert.True (manager.playerGameObject.rigidbody2D.isKinematic);
		Host.Do ("tap 540 1000");
		Assert.DoesNotContain ("flap", Said ());
		Assert.Equal (new[] { "Tap here\nto Begin" }, Drawn);
		// 1344 is 0.7 of the 1920-pixel height on the default 9:16 screen.
		Assert.Equal (1344f, GUI.drawn[0].rect.y);
		// Squarer screens move it up: 4:3, then 3:2.
		foreach (var (width, top) in new[] { (1440, 0.675f), (1280, 0.6875f) }) {
			// Load resets the screen to 1080×1920, so the width has to be set after it.
			GameScene.Load ();
			Screen.width = width;
			Host.Do ("wait 0.1");
			Assert.Equal (1920 * top, GUI.drawn[0].rect.y, 1);
		}
	}

	[Fact]
	public void BeginTapStartsTheRound ()
	{
		// Set before Begin so that the round shows it as "BEST 7".
		PlayerPrefs.SetInt ("HighScore", 7);
		Transform player = manager.playerGameObject.transform;
		// The begin tap is 1400 from the top, just below the button's top edge at 1344.
		Begin ();
		Assert.False (manager.whiteBG.activeSelf);
		Assert.Equal (0f, Volume (manager.gameMusic1));
		Assert.Equal (0.5f, Volume (manager.gameMusic2));
		Assert.Equal (6f, Camera.main.orthographicSize);
		float y = player.position.y;
		Host.Do ("wait 0.2");
		Assert.Equal (new[] { "0", "Pause", "BEST 7" }, Drawn);
		Assert.Equal (5.5f, Camera.main.orthographicSize);
		Assert.True (player.position.y < y);
		Said ();
		Host.Do ("tap 540 1000");
		Assert.Contains ("sound: flap", Said ());
	}

	[Fact]
	public void EachQuarterTurnAddsABlockAndFromTheThirdAPoint ()
	{
		Begin ();
		Said ();
		Transform center = manager.centerBlock.transform;
		float angle = center.localEulerAngles.z, turned = 0;
		string said = "";
		// The 6000-frame cap makes a stalled game fail instead of hang. Speed is degrees per
		// second for each score band, so at 60 frames per second 80 gives 1.333° a frame.
		for (int score = 0, frame = 0; score < 82 && frame < 6000; frame++) {
			float speed = score >= 50 ? 100 : score >= 35 ? 95 : score >= 25 ? 90 : score >= 15 ? 85 : 80;
			Engine.Frame ();
			// Taken modulo 360 so a wrap counts as a small step: 359.5 then 0.8 gives 1.3.
			float step = (center.localEulerAngles.z - angle + 360) % 360;
			angle = center.localEulerAngles.z;
			turned += step;
			Assert.Equal (speed / 60, step, 3);
			score = int.Parse (GUI.drawn[0].text);
			// The first two blocks score nothing: three children make 1 point.
			Assert.Equal (Math.Max (0, center.childCount - 2), score);
			said += Said ();
			if (score == 9) {
				Assert.DoesNotContain ("ACHIEVEMENT_ID_10", said);
			}
		}
		// A block on every quarter, on across each lap: the 84th comes just past 83 quarter turns.
		Assert.InRange (turned, 83 * 90, 83 * 90 + 2);
		// The last block's sound starts on the next frame.
		Engine.Frame ();
		said += Said ();
		Assert.Equal (84, Regex.Matches (said, "sound: block").Count);
		List<GameObject> clones = Enumerable.Range (0, center.childCount).Select (i => center.GetChild (i).gameObject).ToList ();
		Assert.Contains (clones, c => c.name == "wall(Clone)");
		Assert.Contains (clones, c => c.transform.childCount > 0);
		foreach (GameObject clone in clones) {
			// spike_bottom's name ends in no digit, so it has no triangle children and its own
			// sprite is checked.
			var drawn = clone.transform.childCount > 0 ? Enumerable.Range (0, clone.transform.childCount).Select (i => clone.transform.GetChild (i).gameObject) : new[] { clone };
			Assert.All (drawn, o => Assert.Equal (clone.name.StartsWith ("spike") ? "triangle" : null, SpriteOf (o)?.name));
		}
		// Parsed with the invariant culture because AudioSource prints the pitch that way.
		List<float> pitches = Regex.Matches (said, @"sound: score at pitch ([\d.]+)").Select (m => float.Parse (m.Groups[1].Value, CultureInfo.InvariantCulture)).ToList ();
		Assert.Equal (82, pitches.Count);
		// Each point raises the pitch by 0.05.
		Assert.Equal (new[] { 1f, 1.05f, 1.1f }, pitches.Take (3));
		// Searching from index 1 skips the first 1 and finds where the pitch falls back.
		int wrap = pitches.IndexOf (1f, 1);
		Assert.InRange (pitches[wrap - 1], 4.95f, 5f);
		// Every tenth point unlocks all thresholds reached: ten of them by 80 points.
		Assert.Equal (8, Regex.Matches (said, "unlocked ACHIEVEMENT_ID_10\n").Count);
		Assert.Contains ("unlocked ACHIEVEMENT_ID_80", said);
		Assert.DoesNotContain ("ACHIEVEMENT_ID_90", said);
	}

	[Fact]
	public void TapBelowTheTopFlapsHarderWhileFalling ()
	{
		Rigidbody2D body = manager.playerGameObject.rigidbody2D;
		Begin ();
		Host.Do ("wait 0.5");
		float falling = body.velocity.y;
		Said ();
		Host.Do ("tap 540 1000");
		float rising = body.velocity.y;
		// (400 + 50 × fall speed) / 60 up, less a frame of gravity.
		Assert.InRange (rising - falling, 10.5f, 11f);
		Host.Do ("tap 540 1000");
		// While rising, a tap adds only the base: 400/60 − 9.81/60 ≈ 6.50.
		Assert.InRange (body.velocity.y - rising, 6.4f, 6.6f);
		Assert.Equal (2, Regex.Matches (Said (), "sound: flap").Count);
		rising = body.velocity.y;
		// 200 from the top is above the flap area, so gravity keeps acting.
		Host.Do ("tap 540 200");
		Assert.DoesNotContain ("flap", Said ());
		Assert.True (body.velocity.y < rising);
	}

	[Fact]
	public void HittingABlockEndsTheRound ()
	{
		Transform player = manager.playerGameObject.transform, center = manager.centerBlock.transform;
		Begin ();
		Host.Do ("wait 14");
		Assert.Equal ("11", Drawn[0]);
		Said ();
		// The center is untagged: the round goes on and the Pause button stays.
		Host.Do ("touch player centerBlock");
		Assert.Contains ("log: Untagged", Said ());
		Assert.Contains ("Pause", Drawn);
		// Host.Find matches by tag, so this is the first clone tagged Block.
		Host.Do ("touch player Block");
		string said = Said ();
		Assert.Contains ("log: Block\nsound: die", said);
		Assert.Equal (2, Regex.Matches (said, "score 11 submitted to LEADERBOARD_ID").Count);
		Assert.Contains ("unlocked ACHIEVEMENT_ID_10", said);
		Assert.Equal (11, PlayerPrefs.GetInt ("LastScore"));
		Assert.Equal (11, PlayerPrefs.GetInt ("HighScore"));
		Assert.Empty (GameObject.FindGameObjectsWithTag ("Block"));
		Assert.Equal (0, center.childCount);
		Assert.Equal (0f, center.localEulerAngles.z);
		Assert.Equal (1.751944f, player.position.y);
		// GUI alpha is low right after the hit and is back to 1 by 0.8 s.
		Assert.True (GUI.color.a < 0.5f);
		Host.Do ("wait 0.8");
		Assert.Equal (1f, GUI.color.a);
		Assert.Equal (6f, Camera.main.orthographicSize);
		Assert.Equal (new[] { "Last Score 11", "Best Score 11", "", "", "" }, Drawn);
		Host.Do ("wait 0.3");
		Assert.Equal ("Tap here\nto Begin", Drawn[0]);
		// A round without points keeps 0 as the last score, and the best.
		Begin ();
		Host.Do ("wait 0.2");
		Host.Do ("touch player Block");
		// A round with no points submits once, against twice for 11 points.
		Assert.Single (Regex.Matches (Said (), "submitted"));
		Assert.Equal (0, PlayerPrefs.GetInt ("LastScore"));
		Assert.Equal (11, PlayerPrefs.GetInt ("HighScore"));
	}

	[Fact]
	public void PauseButtonBackKeyAndBackgroundEachPauseAndBackQuits ()
	{
		Transform center = manager.centerBlock.transform;
		Begin ();
		// Three routes to pausing: the button near the top, the back key, and the
		// OnApplicationPause broadcast.
		foreach (string pause in new[] { "tap 540 50", "back", "background" }) {
			Host.Do ("wait 0.2");
			Assert.Contains ("Pause", Drawn);
			Host.Do (pause);
			float angle = center.localEulerAngles.z;
			Host.Do ("wait 0.5");
			Assert.Equal (angle, center.localEulerAngles.z);
			Assert.Equal ("Tap here\nto resume", Drawn.Last ());
			Assert.DoesNotContain ("Pause", Drawn);
			Said ();
			// While paused, a tap at 1000 doesn't flap; the one at 1400 resumes.
			Host.Do ("tap 540 1000");
			Assert.DoesNotContain ("flap", Said ());
			Host.Do ("tap 540 1400");
		}
		Host.Do ("wait 0.2");
		// A back key held for half a second pauses, and only pauses.
		for (int frame = 0; frame < 30; frame++) {
			Input.keys.Add (KeyCode.Escape);
			Engine.Frame ();
		}
		Assert.False (Application.quitRequested);
		Assert.Equal ("Tap here\nto resume", Drawn.Last ());
		Host.Do ("tap 540 1400");
		Host.Do ("wait 0.2");
		Host.Do ("back");
		Host.Do ("wait 0.02");
		// A back 0.02 s after pausing doesn't quit; one after a further 0.1 s does.
		Host.Do ("back");
		Assert.False (Application.quitRequested);
		Host.Do ("wait 0.1");
		Host.Do ("back");
		Assert.True (Application.quitRequested);
		// Engine.Reset clears quitRequested, so this assert tests the start screen alone.
		GameScene.Load ();
		Host.Do ("wait 0.2");
		Host.Do ("back");
		Assert.True (Application.quitRequested);
	}

	[Fact]
	public void MenuAfterARoundShowsTheLeaderboardSharesAndRatesOnce ()
	{
		// This round scores 0, so the 12 in the shared text comes from this best score.
		PlayerPrefs.SetInt ("HighScore", 12);
		Begin ();
		Host.Do ("wait 0.2");
		Host.Do ("touch player Block");
		Host.Do ("wait 1.1");
		Said ();
		Host.Do ("tap 540 1700");
		Assert.Contains ("Play Games: leaderboard LEADERBOARD_ID", Said ());
		Host.Do ("tap 864 1700");
		Assert.Matches (@"open https://twitter\.com/intent/tweet\?text=I\+earned\+a\+score\+of\+12\+in\+%23\w+\+by\+%40ExampleStudio\+%40ExampleGame\.\+\S+&url=http://app\.example/\w+\n", Said ());
		Host.Do ("tap 216 1700");
		Assert.Contains ("open market://details?id=com.example.", Said ());
		// The second tap on the same spot opens achievements, not the store.
		Host.Do ("tap 216 1700");
		string said = Said ();
		Assert.Contains ("Play Games: achievements", said);
		Assert.DoesNotContain ("market://", said);
	}
}
