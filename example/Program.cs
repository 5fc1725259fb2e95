// The host: does the engine's part for the game's scripts. It loads the scene, runs frames at
// Application.targetFrameRate and reads one command a line from standard input, printing after each
// the GUI controls drawn in the last frame. Arguments: the screen's width and height (1080 1920).
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Host
{
	public static void Main (string[] args)
	{
		GameScene.Load ();
		if (args.Length == 2) {
			Screen.width = int.Parse (args[0]);
			Screen.height = int.Parse (args[1]);
		}
		Engine.Frame ();
		Print ();
		string line;
		while (!Application.quitRequested && (line = Console.ReadLine ()) != null) {
			Do (line);
		}
	}

	/// <summary>Carries out one command: wait S, tap X Y (from the top left), back, background, touch A B.</summary>
	public static void Do (string command)
	{
		string[] words = command.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		switch (words.FirstOrDefault ()) {
		case "wait":
			Engine.Run (float.Parse (words[1], CultureInfo.InvariantCulture));
			break;
		case "tap":
			Input.touches.Add (new Touch { phase = TouchPhase.Began, position = new Vector2 (float.Parse (words[1]), Screen.height - float.Parse (words[2])) });
			Engine.Frame ();
			break;
		case "back":
			Input.keys.Add (KeyCode.Escape);
			Engine.Frame ();
			break;
		case "background":
			Engine.Broadcast ("OnApplicationPause", true);
			Engine.Frame ();
			break;
		case "touch":
			Engine.Contact (Find (words[1]), Find (words[2]));
			Engine.Frame ();
			break;
		default:
			Console.WriteLine ("commands: wait S, tap X Y, back, background, touch A B");
			return;
		}
		Print ();
	}

	/// <summary>An object of the scene by its name or its tag.</summary>
	static GameObject Find (string nameOrTag) => Engine.Scene.First (o => o.name == nameOrTag || o.tag == nameOrTag);

	static void Print ()
	{
		foreach (var control in GUI.drawn) {
			Console.WriteLine (FormattableString.Invariant ($"  {control.kind} {control.style} \"{control.text.Replace ("\n", "\\n")}\" at ({control.rect.x}, {control.rect.y}, {control.rect.width}, {control.rect.height})"));
		}
	}
}
