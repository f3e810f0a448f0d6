/*
 * Makes this transform follow a target with a dead zone, and can shake the main camera. Each
 * physics step, an axis moves toward followObject only when the gap exceeds that axis's margin, by
 * a Lerp fraction of smooth * deltaTime. The result is then clamped to the min and max bounds.
 * Setting shake true starts one coroutine that jitters Camera.main around its local position until
 * the timer runs out, then restores it and clears shake.
 */
using System.Collections;
using UnityEngine;

public class CameraTools : MonoBehaviour {

	public Transform followObject;

	public float xMargin = 1f;
	public float yMargin = 1f;
	public float xSmooth = 8f;
	public float ySmooth = 8f;
	public Vector2 maxXAndY;
	public Vector2 minXAndY;
	
	public float shakeDuration = 0f;
	public float shakeAmount = 0.7f;
	public float decreaseFactor = 1f;
	[HideInInspector]
	public bool shake = false;

	private float shakeDurationTime = 0f;
	private Vector3 originalPos;
	private bool isShaking = false;
	
	
	private void Awake() {
		shakeDurationTime = shakeDuration;
	}

	
	private void FixedUpdate() {
		TrackObject();
		if (shake && isShaking == false) {
			StartCoroutine(ShakeCamera());
		}
	}

	
	private bool CheckXMargin() {
		return Mathf.Abs(transform.position.x - followObject.position.x) > xMargin;
	}

	
	private bool CheckYMargin() {
		return Mathf.Abs(transform.position.y - followObject.position.y) > yMargin;
	}

	
	private void TrackObject() {
		float targetX = transform.position.x;
		float targetY = transform.position.y;

		if (CheckXMargin()) {
			// Example: xSmooth 8 and a 0.02 s step close 16% of the remaining gap per step, so the
			// camera eases in instead of snapping.
			targetX = Mathf.Lerp(transform.position.x, followObject.position.x, xSmooth * Time.deltaTime);
		}

		if (CheckYMargin()) {
			targetY = Mathf.Lerp(transform.position.y, followObject.position.y, ySmooth * Time.deltaTime);
		}

		targetX = Mathf.Clamp(targetX, minXAndY.x, maxXAndY.x);
		targetY = Mathf.Clamp(targetY, minXAndY.y, maxXAndY.y);
		transform.position = new Vector3(targetX, targetY, transform.position.z);
	}

	
	private IEnumerator ShakeCamera() {
		isShaking = true;
		shakeDurationTime = shakeDuration;
		originalPos = transform.localPosition;
        
		while (shakeDurationTime > 0) {
			Camera.main.transform.localPosition = originalPos + Random.insideUnitSphere * shakeAmount;
			// decreaseFactor speeds up the countdown: a duration of 0.5 lasts about 0.5 s at
			// factor 1 and 0.25 s at factor 2.
			shakeDurationTime -= Time.deltaTime * decreaseFactor;
			yield return null;
		}
		// The position saved at the start is put back so the jitter leaves no offset, and the
		// timer is refilled for the next shake.
		Camera.main.transform.localPosition = originalPos;
		shakeDurationTime = shakeDuration;
		isShaking = false;
		shake = false;
	}
}
