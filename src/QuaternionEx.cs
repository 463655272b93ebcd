/*
 * A quaternion x, y, z, w with the operations the rod simulation needs. a * b is the Hamilton
 * product in Unity's order: it turns by b, then by a. Angles are in radians.
 */
using System;
using UnityEngine;

[Serializable]
public struct QuaternionEx {
	public float x;
	public float y;
	public float z;
	public float w;

	public QuaternionEx(float x, float y, float z, float w) {
		this.x = x;
		this.y = y;
		this.z = z;
		this.w = w;
	}

	public static QuaternionEx identity {
		get { return new QuaternionEx(0, 0, 0, 1); }
	}

	public static QuaternionEx Convert(Quaternion q) {
		return new QuaternionEx(q.x, q.y, q.z, q.w);
	}

	public Quaternion convert {
		get { return new Quaternion(x, y, z, w); }
	}

	public static QuaternionEx operator *(QuaternionEx a, QuaternionEx b) {
		return Convert(a.convert * b.convert);
	}

	public static QuaternionEx operator *(float s, QuaternionEx q) {
		return new QuaternionEx(s * q.x, s * q.y, s * q.z, s * q.w);
	}

	public static QuaternionEx operator +(QuaternionEx a, QuaternionEx b) {
		return new QuaternionEx(a.x + b.x, a.y + b.y, a.z + b.z, a.w + b.w);
	}

	public float norm {
		get { return Mathf.Sqrt(DotProduct(this, this)); }
	}

	public QuaternionEx inverse {
		get { return (1 / DotProduct(this, this)) * new QuaternionEx(-x, -y, -z, w); }
	}

	public QuaternionEx normalize {
		get { return (1 / norm) * this; }
	}

	/// <summary>
	/// The angle of the rotation, 0 to 2 pi.
	/// </summary>
	public float angle {
		get { return 2 * Mathf.Acos(Mathf.Clamp(w / norm, -1, 1)); }
	}

	/// <summary>
	/// The unit axis of the rotation; zero for no rotation.
	/// </summary>
	public Vector3 axis {
		get { return new Vector3(x, y, z).normalized; }
	}

	public Vector3 RotateVector(Vector3 v) {
		QuaternionEx r = this * new QuaternionEx(v.x, v.y, v.z, 0) * inverse;
		return new Vector3(r.x, r.y, r.z);
	}

	public static float DotProduct(QuaternionEx a, QuaternionEx b) {
		return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
	}

	/// <summary>
	/// The shortest turn of direction a onto direction b.
	/// </summary>
	public static QuaternionEx QuaternionFromVectors(Vector3 a, Vector3 b) {
		a = a.normalized;
		b = b.normalized;
		float d = Vector3.Dot(a, b);
		if (d < -0.999999f) {
			// Opposite directions: half a turn about any axis perpendicular to a.
			Vector3 perp = Vector3.Cross(new Vector3(1, 0, 0), a);
			if (perp.magnitude < 0.001f)
				perp = Vector3.Cross(new Vector3(0, 1, 0), a);
			perp = perp.normalized;
			return new QuaternionEx(perp.x, perp.y, perp.z, 0);
		}
		Vector3 c = Vector3.Cross(a, b);
		return new QuaternionEx(c.x, c.y, c.z, 1 + d).normalize;
	}

	/// <summary>
	/// The unit quaternion of a rotation matrix, taken from its largest diagonal term for accuracy.
	/// </summary>
	public static QuaternionEx QuaternionFromMatrix(Matrix3x3 R) {
		float trace = R.m00 + R.m11 + R.m22;
		QuaternionEx q;
		if (trace > 0) {
			float s = 2 * Mathf.Sqrt(trace + 1);
			q = new QuaternionEx((R.m21 - R.m12) / s, (R.m02 - R.m20) / s, (R.m10 - R.m01) / s, s / 4);
		}
		else if (R.m00 > R.m11 && R.m00 > R.m22) {
			float s = 2 * Mathf.Sqrt(1 + R.m00 - R.m11 - R.m22);
			q = new QuaternionEx(s / 4, (R.m01 + R.m10) / s, (R.m02 + R.m20) / s, (R.m21 - R.m12) / s);
		}
		else if (R.m11 > R.m22) {
			float s = 2 * Mathf.Sqrt(1 + R.m11 - R.m00 - R.m22);
			q = new QuaternionEx((R.m01 + R.m10) / s, s / 4, (R.m12 + R.m21) / s, (R.m02 - R.m20) / s);
		}
		else {
			float s = 2 * Mathf.Sqrt(1 + R.m22 - R.m00 - R.m11);
			q = new QuaternionEx((R.m02 + R.m20) / s, (R.m12 + R.m21) / s, s / 4, (R.m10 - R.m01) / s);
		}
		return q.normalize;
	}

	/// <summary>
	/// Spherical interpolation from a (t = 0) to b (t = 1) along the arc between them.
	/// </summary>
	public static QuaternionEx Slerp(QuaternionEx a, QuaternionEx b, float t) {
		float d = Mathf.Clamp(DotProduct(a.normalize, b.normalize), -1, 1);
		float theta = Mathf.Acos(d);
		if (Mathf.Sin(theta) < 0.0001f)
			return Lerp(a, b, t).normalize;
		float s = Mathf.Sin(theta);
		return (Mathf.Sin((1 - t) * theta) / s) * a + (Mathf.Sin(t * theta) / s) * b;
	}

	/// <summary>
	/// Component-wise, and not normalised.
	/// </summary>
	public static QuaternionEx Lerp(QuaternionEx a, QuaternionEx b, float t) {
		return (1 - t) * a + t * b;
	}
}
