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
						// Taps in the top 15% of the screen are ignored, keeping the pause button
						// from also flapping.
						if (Input.GetTouch (i).position.y < Screen.height * 0.85f) {
							// When falling, the upward force grows by 50 per unit of fall speed to
							// cancel it, e.g. falling at 2 gives 500 instead of 400.
							if (((Component)this).gameObject.rigidbody2D.velocity.y < 0) {
								((Component)this).gameObject.rigidbody2D.AddForce (new Vector2 ((float)0, (float)1) * (400 + -1 * ((Component)this).gameObject.rigidbody2D.velocity.y * 50));
							} else {
								((Component)this).gameObject.rigidbody2D.AddForce (new Vector2 ((float)0, (float)1) * (float)400);
							}
							((Component)this).audio.Play ();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Any collision with a "Block" ends the game; other tags only log.
	/// </summary>
	public virtual void OnCollisionEnter2D (Collision2D other)
	{
		Debug.Log (((Component)other.collider).gameObject.tag);
		if (((Component)other.collider).gameObject.tag == "Block") {
			((Component)this).audio.PlayOneShot (dieAudio);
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
