// Stand-in for outside code (a ragdoll asset), written from the project's callers: AnimationOnOff and AnimationOffTrigger set Animate.
using UnityEngine;

public class MTR_Control : MonoBehaviour
{
	bool animate = true;

	/// <summary>False makes a ragdoll: the animator stops and every bone's body falls free. True puts it back.</summary>
	public bool Animate
	{
		get { return animate; }
		set
		{
			animate = value;
			Animator animator = GetComponentInChildren<Animator>(true);
			if (animator != null) animator.enabled = value;
			foreach (MTR_BoneControl bone in GetComponentsInChildren<MTR_BoneControl>(true))
			{
				Rigidbody body = bone.GetComponent<Rigidbody>();
				if (body != null) body.isKinematic = value;
			}
		}
	}

	void Awake ()
	{
		foreach (MTR_BoneControl bone in GetComponentsInChildren<MTR_BoneControl>(true))
			if (bone.Root == null) bone.Root = gameObject;
	}

	void Start ()
	{
		Animate = animate;
	}
}

/// <summary>On each bone; Root is the object that holds the MTR_Control.</summary>
public class MTR_BoneControl : MonoBehaviour
{
	public GameObject Root;
}
