/*
 * Moves its object 0.6 units per second along its own local up axis.
 */
using UnityEngine;

[System.Serializable]
public class MoveDown : MonoBehaviour
{
	public MoveDown ()
	{
	}

	public virtual void Start ()
	{
	}

	public virtual void Update ()
	{
		transform.Translate (Vector3.up * 0.6f * Time.deltaTime);
	}
}
