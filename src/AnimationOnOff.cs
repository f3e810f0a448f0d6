/*
 * Draws one button that flips Animate and copies it to the MTR_Control on each non-null GameObject
 * in GO.
 */
using UnityEngine;

public class AnimationOnOff : MonoBehaviour 
{
	private bool Animate = true;
	public GameObject[] GO;

	// Update is called once per frame
	void Update () 
	{
	}

	void OnGUI()
	{
		// The label shows the current mode, "Animate" while Animate is true, otherwise "Ragdoll".
		string msg = "Ragdoll";
		if(Animate) msg = "Animate";
		if (GUI.Button( new Rect(10, 10 , 100, 25), msg) )
		{
			if(Animate)
				 Animate = false;
			else
				 Animate = true;

			foreach(GameObject g in GO)
			{
				if(g)
				{
					MTR_Control control = g.GetComponent<MTR_Control>();
					if(control)
					{
						control.Animate = Animate;
					}
				}
			}
		}
	}

}
