/*
 * Swings the object about the world X axis, amplitude degrees either side of its Start rotation,
 * at speed radians per second.
 */
using UnityEngine;

public class BigBuckBunnyBehavior : MonoBehaviour {

	Quaternion initialRotation;
	public float speed = 2;
	public float amplitude = 15;
	// Use this for initialization
	void Start () {
		initialRotation = transform.rotation;
	}
	
	// Update is called once per frame
	void Update () {
		float angleInDegree = amplitude * Mathf.Sin(speed * Time.time);
		Vector3 axis = Vector3.right;
		
		Quaternion rotationOffset = Quaternion.AngleAxis(angleInDegree, axis);
		// Left-multiplying applies the swing in world space.
		transform.rotation = rotationOffset * initialRotation;
	}
}
