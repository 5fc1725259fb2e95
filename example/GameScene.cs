// The scene that the engine would load from its scene file, built in code: the objects that the scripts
// use, with placeholder sounds (a name and a length). The host and the tests both load it from here.
using System.Linq;
using UnityEngine;

public static class GameScene
{
	/// <summary>Begins a fresh scene and returns its game manager, whose fields reach the rest.</summary>
	public static GameManager Load ()
	{
		Engine.Reset ();
		new GameObject ("camera").AddComponent<Camera> ().orthographicSize = 6;
		// The player comes first, so that its Start, which turns touch on, runs before the manager's
		// Start turns it off for the start screen.
		GameObject player = new GameObject ("player");
		Player pixel = player.AddComponent<Player> ();
		player.AddComponent<Rigidbody2D> ();
		player.AddComponent<Collider2D> ();
		Sound (player, "flap");
		pixel.dieAudio = Clip ("die");
		player.transform.position = new Vector3 (0, 1.751944f, 0);
		GameObject managerObject = new GameObject ("gameManager");
		GameManager manager = managerObject.AddComponent<GameManager> ();
		Sound (managerObject, "score");
		pixel.gameManager = managerObject;
		manager.playerGameObject = player;
		manager.centerBlock = Drawn ("centerBlock");
		// The pixel lands on the center, an untagged obstacle.
		manager.centerBlock.AddComponent<Collider2D> ();
		manager.outerCircle = Drawn ("outerCircle");
		manager.background = Drawn ("background");
		manager.whiteBG = Sound (new GameObject ("whiteBG"), "white").gameObject;
		manager.gameMusic1 = Sound (new GameObject ("gameMusic1"), "menu music").gameObject;
		manager.gameMusic2 = Sound (new GameObject ("gameMusic2"), "game music").gameObject;
		GameObject destroyer = new GameObject ("destroyer");
		destroyer.AddComponent<Destroyer> ();
		destroyer.AddComponent<Collider2D> ().isTrigger = true;
		new GameObject ("moveDown").AddComponent<MoveDown> ();
		new GameObject ("moveUp").AddComponent<MoveUp> ();
		string[] spikes = { "spike_bottom", "spikes_bottom_2", "spikes_bottom_3", "spikes_upper_3", "spikes_upper_4", "spikes_upper_5", "spikes_upper_6" };
		manager.blocks = spikes.Append ("wall").Select (BlockPrefab).ToArray ();
		manager.randomAudio = Engine.Prefab (new GameObject ("randomAudio"));
		manager.randomAudio.AddComponent<RandomAudio> ().blockAudio = new[] { Clip ("block 1"), Clip ("block 2"), Clip ("block 3") };
		manager.randomAudio.AddComponent<AudioSource> ();
		foreach (var field in typeof(GameManager).GetFields ().Where (f => f.FieldType == typeof(GUIStyle))) {
			field.SetValue (manager, new GUIStyle { name = field.Name });
		}
		return manager;
	}

	/// <summary>A block whose name ends in a number holds that many triangles.</summary>
	static GameObject BlockPrefab (string name)
	{
		GameObject block = Engine.Prefab (new GameObject (name) { tag = "Block" });
		block.AddComponent<Block> ();
		block.AddComponent<SpriteRenderer> ();
		block.AddComponent<Collider2D> ();
		for (int i = char.IsDigit (name[^1]) ? name[^1] - '0' : 0; i > 0; i--) {
			Drawn ("triangle").transform.parent = block.transform;
		}
		return block;
	}

	static GameObject Drawn (string name)
	{
		GameObject o = new GameObject (name);
		o.AddComponent<SpriteRenderer> ();
		return o;
	}

	static AudioSource Sound (GameObject o, string clip)
	{
		AudioSource source = o.AddComponent<AudioSource> ();
		source.clip = Clip (clip);
		return source;
	}

	static AudioClip Clip (string name) => new AudioClip { name = name, length = 0.5f };
}
