// Stand-in for outside code (a mouse-look script), written from the project's callers: EnableMouseLook switches its enabled.
using UnityEngine;

public class MouseLook : MonoBehaviour
{
	public float sensitivity = 5f;

	float yaw, pitch, roll;

	// The angles are read again on each enable, so turns made by others while off are kept.
	void OnEnable ()
	{
		Vector3 angles = transform.localEulerAngles;
		yaw = angles.y;
		pitch = angles.x > 180f ? angles.x - 360f : angles.x;
		roll = angles.z;
	}

	void Update ()
	{
		yaw += Input.GetAxis("Mouse X") * sensitivity;
		pitch = Mathf.Clamp(pitch - Input.GetAxis("Mouse Y") * sensitivity, -89f, 89f);
		transform.localRotation = Quaternion.Euler(pitch, yaw, roll);
	}
}
