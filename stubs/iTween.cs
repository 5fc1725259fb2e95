// Stand-in for the iTween plug-in, which can't be had here: only Hash and ValueTo, the calls the scripts
// make. ValueTo adds a tween to the target object that, each frame for "time" seconds of scaled time,
// sends the "onupdate" message with the value between "from" and "to" (an int when they are ints),
// ending on "to" exactly.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	Hashtable args;
	float elapsed;

	public static Hashtable Hash (params object[] args)
	{
		Hashtable table = new Hashtable ();
		for (int i = 0; i < args.Length; i += 2) {
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	public static void ValueTo (GameObject target, Hashtable args) => target.AddComponent<iTween> ().args = args;

	public void Update ()
	{
		elapsed += Time.deltaTime;
		float done = Math.Min (elapsed / Convert.ToSingle (args["time"]), 1);
		object from = args["from"], to = args["to"], value;
		if (done >= 1) {
			value = to;
		} else if (from is int start) {
			value = (int)(start + ((int)to - start) * done);
		} else {
			value = (float)from + ((float)to - (float)from) * done;
		}
		gameObject.SendMessage ((string)args["onupdate"], value);
		if (done >= 1) {
			Destroy (this);
		}
	}
}
