/*
 * Turns each new touch into an upward push on the player's 2D body and ends the round on contact
 * with a Block. GameManager toggles touch through DisableTouch and EnableTouch by SendMessage, and
 * a collision sends it FinishGame.
 */
using UnityEngine;

[System.Serializable]
public class Player : MonoBehaviour
{
	public GameObject gameManager;
	public AudioClip dieAudio;
	private bool touchEnabled;

	public Player ()
	{
	}

	public virtual void Start ()
	{
		touchEnabled = true;
	}

	public virtual void Update ()
	{
		if (touchEnabled) {
			if (Input.touchCount > 0) {
				for (int i = 0; i < Input.touchCount; i++) {
					if (Input.GetTouch (i).phase == TouchPhase.Began) {
						// Touch y counts from the bottom, so touches in the top 15% of the screen
						// are ignored.
						if (Input.GetTouch (i).position.y < Screen.height * 0.85f) {
							if (gameObject.rigidbody2D.velocity.y < 0) {
								// A falling player gets extra force: at a velocity of -4 the push
								// is 400 + 200 = 600.
								gameObject.rigidbody2D.AddForce (Vector2.up * (400 - gameObject.rigidbody2D.velocity.y * 50));
							} else {
								gameObject.rigidbody2D.AddForce (Vector2.up * 400);
							}
							audio.Play ();
						}
					}
				}
			}
		}
	}

	public virtual void OnCollisionEnter2D (Collision2D other)
	{
		Debug.Log (other.collider.gameObject.tag);
		if (other.collider.gameObject.tag == "Block") {
			audio.PlayOneShot (dieAudio);
			this.gameManager.SendMessage ("FinishGame");
		}
	}

	public virtual void EnableTouch ()
	{
		touchEnabled = true;
	}

	public virtual void DisableTouch ()
	{
		touchEnabled = false;
	}
}
