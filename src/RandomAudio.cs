/*
 * Plays one random clip from blockAudio on its own AudioSource as soon as it starts, then destroys
 * its object after the clip's length in scaled time.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class RandomAudio : MonoBehaviour
{
	public AudioClip[] blockAudio;

	public RandomAudio ()
	{
	}

	public virtual void Start ()
	{
		audio.clip = blockAudio[Random.Range (0, blockAudio.Length)];
		audio.Play ();
		StartCoroutine (WaitAndDestroy ());
	}

	public virtual void Update ()
	{
	}

	public virtual IEnumerator WaitAndDestroy ()
	{
		yield return new WaitForSeconds (audio.clip.length);
		Object.Destroy (gameObject);
	}
}
