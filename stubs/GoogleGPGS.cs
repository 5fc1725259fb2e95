// Stand-in for the Play Games Services client (sign-in, leaderboard, achievements), a sign-in service
// that is not rebuilt here: a local player signs in at once, each board's best score and the unlocked
// achievements are kept in memory, and each call prints one line.
using System;
using System.Collections.Generic;

public class GoogleGPGS
{
	static GoogleGPGS instance;
	bool loggedIn;
	Dictionary<string, long> best = new Dictionary<string, long> ();
	HashSet<string> unlocked = new HashSet<string> ();

	public static GoogleGPGS Instance () => instance ??= new GoogleGPGS ();

	public void Login ()
	{
		loggedIn = true;
		Print ("signed in the local player");
	}

	public bool IsUserLoggedIn ()
	{
		Print ("signed in: " + loggedIn);
		return loggedIn;
	}

	public void SubmitScore (string board, long score)
	{
		best[board] = Math.Max (score, best.GetValueOrDefault (board));
		Print ("score " + score + " submitted to " + board);
	}

	public void UnlockAchievement (string id)
	{
		unlocked.Add (id);
		Print ("unlocked " + id);
	}

	public void ShowLeaderboard (string board) => Print ("leaderboard " + board + ": best " + best.GetValueOrDefault (board));

	public void ShowAchievements () => Print ("achievements: " + string.Join (", ", unlocked));

	static void Print (string line) => Console.WriteLine ("Play Games: " + line);
}
