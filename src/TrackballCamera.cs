/*
 * Orbits the camera around follow. Left-drag steers yaw and pitch, the arrow keys change the
 * height offset and distance, and the shift keys change the field of view. The pose then eases
 * toward the computed target every frame.
 */
using UnityEngine;

public class TrackballCamera : MonoBehaviour {

	public Transform follow;
	public float distanceAway = 3.0f;
	public float xSpeed = 300.0f;
	public float ySpeed = 300.0f;

	public float yMinLimit = -25.0f;
	public float yMaxLimit = 80.0f;
	
	public float smooth = 2.0f;
	
	private float x = 0.0f;
	private float y = 0.0f;
	
	public Vector3 offset;
	private Vector3 targetPosition;
	private Quaternion targetRotation;
	

	// Use this for initialization
	void Start () {
		if (follow == null) {
			follow = GameObject.FindWithTag("Player").transform;
		}
	}
	
	void LateUpdate ()
	{
		if (follow) {
			if (Input.GetKey( KeyCode.UpArrow )) {
				offset.y += 0.03f;
			}
			if (Input.GetKey( KeyCode.DownArrow )) {
				offset.y -= 0.03f;
			}
			if (Input.GetKey( KeyCode.LeftArrow )) {
				distanceAway += 0.03f;
			}
			if (Input.GetKey( KeyCode.RightArrow )) {
				distanceAway -= 0.03f;
			}
			
			if (Input.GetKey( KeyCode.LeftShift )) {
				camera.fov += 0.2f;
			}
			if (Input.GetKey( KeyCode.RightShift )) {
				camera.fov -= 0.2f;
			}

			if (Input.GetMouseButton(0))
			{
				x += Input.GetAxis("Mouse X") * xSpeed * 0.02f;
				// The 0.02 factor scales the mouse deltas. Yaw x is unbounded, while pitch y is
				// clamped next.
				y -= Input.GetAxis("Mouse Y") * ySpeed * 0.02f;
			}	
			
			y = ClampAngle(y, yMinLimit, yMaxLimit);

			// Yaw is offset by 180 degrees, so at x = 0 the rotated (0,0,-d) becomes (0,0,d) and
			// the camera sits on the target's +Z side.
			Quaternion rotation = Quaternion.Euler(y, x+180.0f, 0);

			Vector3 position = rotation * new Vector3(0.0f, 0.0f, -distanceAway) + follow.position + offset;
			
			

			targetPosition = position;
			targetRotation = rotation;

			// This is the fraction of the remaining gap closed per frame: smooth 2 at 0.02 s
			// closes 4 percent, and Lerp clamps any value above 1.
			float tmpSmooth =  smooth * Time.deltaTime;

			transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, tmpSmooth);
			transform.position = Vector3.Lerp(transform.position, targetPosition, tmpSmooth);

		}
		
	}

	/// <summary>
	/// Wraps by one turn only, then clamps: with the defaults, -400 becomes -40, which clamps to
	/// -25.
	/// </summary>
	static float ClampAngle (float angle, float min, float max) {
		if (angle < -360) {
			angle += 360;
		}
		else if (angle > 360) {
			angle -= 360;
		}
		return Mathf.Clamp (angle, min, max);
	}
}
