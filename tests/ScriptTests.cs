/*
 * Tests create prefabs or look up scene objects, advance the game with Engine.Frame or Host.Do
 * commands, then check sprite alpha, scene membership, positions or the host's printed output.
 */
using UnityEngine;
using Xunit;

/// <summary>The component scripts, each through the frame loop on the scene's objects.</summary>
public class ScriptTests : GameTest
{
	[Fact]
	public void BlockFadesInOverAQuarterSecond ()
	{
		GameObject block = (GameObject)Object.Instantiate (manager.blocks[0]);
		SpriteRenderer renderer = (SpriteRenderer)block.GetComponent (typeof(SpriteRenderer));
		// After the first frame the block is fully transparent; the later checks show it reaching
		// full opacity by 0.3 seconds.
		Engine.Frame ();
		Assert.Equal (0f, renderer.color.a);
		Host.Do ("wait 0.1");
		Assert.InRange (renderer.color.a, 0.1f, 0.9f);
		Host.Do ("wait 0.2");
		Assert.Equal (1f, renderer.color.a);
	}

	[Fact]
	public void DestroyerRemovesBlocksOnly ()
	{
		GameObject block = (GameObject)Object.Instantiate (manager.blocks[1]);
		Host.Do ("touch destroyer Block");
		Host.Do ("touch destroyer player");
		Assert.DoesNotContain (block, Engine.Scene);
		Assert.DoesNotContain (Engine.Scene, o => o.name == "triangle");
		Assert.Contains (manager.playerGameObject, Engine.Scene);
	}

	[Fact]
	public void MoveDownRisesAndMoveUpSinksInScaledTime ()
	{
		Transform rising = Named ("moveDown").transform, sinking = Named ("moveUp").transform;
		Host.Do ("wait 1");
		Assert.Equal (0.6f, rising.position.y, 3);
		Assert.Equal (-0.465f, sinking.position.y, 3);
		// With time scale zero, a further second must leave both positions unchanged.
		Time.timeScale = 0;
		Host.Do ("wait 1");
		Assert.Equal (0.6f, rising.position.y, 3);
		Assert.Equal (-0.465f, sinking.position.y, 3);
	}

	[Fact]
	public void RandomAudioPlaysOneClipAndGoesWhenItEnds ()
	{
		GameObject sound = (GameObject)Object.Instantiate (manager.randomAudio);
		Engine.Frame ();
		// Multiline match for any output line starting with "sound: block " then 1, 2 or 3.
		Assert.Matches ("(?m)^sound: block [123] ", Said ());
		Host.Do ("wait 0.45");
		Assert.Contains (sound, Engine.Scene);
		// The object is still present at 0.45 seconds and gone by 0.55 seconds.
		Host.Do ("wait 0.1");
		Assert.DoesNotContain (sound, Engine.Scene);
	}
}
