using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>Each test plays a fresh scene as the host loads it, with PlayerPrefs in a file of its own.</summary>
public abstract class GameTest
{
	readonly StringWriter output = new StringWriter ();
	protected readonly GameManager manager;

	protected GameTest ()
	{
		Console.SetOut (output);
		PlayerPrefs.path = Path.GetTempFileName ();
		manager = GameScene.Load ();
	}

	/// <summary>The texts of the GUI controls drawn in the last frame.</summary>
	protected static string[] Drawn => GUI.drawn.Select (c => c.text).ToArray ();

	/// <summary>What was printed since the last call.</summary>
	protected string Said ()
	{
		string text = output.ToString ();
		output.GetStringBuilder ().Clear ();
		return text;
	}

	protected static GameObject Named (string name) => Engine.Scene.First (o => o.name == name);

	protected static void Begin ()
	{
		Host.Do ("wait 0.2");
		Host.Do ("tap 540 1400");
	}
}
