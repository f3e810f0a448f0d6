/*
 * Pins this object's world Z to the Z field every frame.
 */
using UnityEngine;

public class PositionCorection : MonoBehaviour 
{
	public float Z;
	void Update () 
	{

		this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, Z);
	}
}
