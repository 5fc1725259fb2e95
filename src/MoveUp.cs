/*
 * Moves its object 0.465 units per second along its own local down axis.
 */
using UnityEngine;

[System.Serializable]
public class MoveUp : MonoBehaviour
{
	public MoveUp ()
	{
	}

	public virtual void Start ()
	{
	}

	public virtual void Update ()
	{
		transform.Translate (Vector3.down * 0.465f * Time.deltaTime);
	}
}
