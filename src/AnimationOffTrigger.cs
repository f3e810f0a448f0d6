/*
 * Turns off animation on the MTR_Control at the bone root of any child MTR_BoneControl under the
 * entering collider's parent.
 */
using UnityEngine;

public class AnimationOffTrigger : MonoBehaviour 
{
	void OnTriggerEnter(Collider  collider)
	{
		Transform  parent = collider.transform.parent;
		if(parent)
		{
			MTR_BoneControl[] bones =  parent.gameObject.GetComponentsInChildren<MTR_BoneControl>();
			if(bones != null && bones.Length != 0)
			{
				MTR_Control control = bones[0].Root.GetComponent<MTR_Control>();
				if(control)
				{
					control.Animate = false;
				}
			}
		}
	}
}
