/*
 * Destroys any object tagged "Block" that enters this object's 2D trigger; objects with other tags
 * pass through untouched.
 */
using UnityEngine;

[System.Serializable]
public class Destroyer : MonoBehaviour
{
	public Destroyer ()
	{
	}

	public virtual void Start ()
	{
	}

	public virtual void Update ()
	{
	}

	public virtual void OnTriggerEnter2D (Collider2D other)
	{
		if (other.collider2D.gameObject.tag == "Block") {
			Object.Destroy (other.collider2D.gameObject);
		}
	}
}
