/*
 * Fades its sprite in as soon as it starts: alpha is set to 0, then an iTween value tween drives
 * changeAlpha from 0 to 1 over 0.25 s. Each update reads the color struct, changes alpha and
 * writes it back. animationComplete destroys the whole object when it is called.
 */
using UnityEngine;

[System.Serializable]
public class Block : MonoBehaviour
{
	public Block ()
	{
	}

	public virtual void Start ()
	{
		Color color = ((SpriteRenderer)this.gameObject.GetComponent (typeof(SpriteRenderer))).color;
		color.a = 0.0f;
		((SpriteRenderer)this.gameObject.GetComponent (typeof(SpriteRenderer))).color = color;
		iTween.ValueTo (this.gameObject, iTween.Hash (new object[]
		{
			"from",
			0f,
			"to",
			1f,
			"onupdate",
			"changeAlpha",
			"time",
			0.25f
		}));
	}

	public virtual void Update ()
	{
	}

	public virtual void changeAlpha (float i)
	{
		Color color = ((SpriteRenderer)this.gameObject.GetComponent (typeof(SpriteRenderer))).color;
		color.a = i;
		((SpriteRenderer)this.gameObject.GetComponent (typeof(SpriteRenderer))).color = color;
	}

	public virtual void animationComplete ()
	{
		Object.Destroy (this.gameObject);
	}
}
