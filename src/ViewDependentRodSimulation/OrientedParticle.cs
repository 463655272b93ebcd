using UnityEngine;
using System;
using System.Collections.Generic;

namespace ViewDependentRodSimulation {

/// <summary>
/// A particle with a position and an orientation, one link of a rod.
/// Rods order their particles by the names of their GameObjects.
/// </summary>
public class OrientedParticle : MonoBehaviour, IComparable<OrientedParticle> {
    public float m = 1; // mass
    public float radius = 0.05f;

    public Vector3 x; // position
    public Vector3 v; // velocity
    public Vector3 f; // force
    public Vector3 xp; // estimated position
    public Vector3 x0; // rest position
    public Vector3 w; // angular velocity [rad/s]
    public QuaternionEx q; // orientation
    public QuaternionEx qp; // estimated orientation
    public QuaternionEx q0; // rest orientation

    /// <summary>
    /// Goal positions, one for each cluster that holds the particle.
    /// </summary>
    public List<Vector3> xgs = new List<Vector3>();
    public int mainClusterIndex;

    public Matrix3x3 Ae; // moment of the particle's own body
    public Matrix3x3 Mxx0t; // m * xp * x0^T

    private bool touchedFloor;

    public int CompareTo(OrientedParticle other) {
        return string.CompareOrdinal(name, other.name);
    }

    public void Initialize() {
        x = xp = x0 = transform.position;
        q = qp = q0 = QuaternionEx.Convert(transform.rotation);
        v = Vector3.zero;
        w = Vector3.zero;
    }

    public void CalculateVelocity(float dt) {
        v += dt * f / m;
    }

    public void CalculateEstimatedPosition(float dt) {
        touchedFloor = false;
        xp = x + dt * v;
        float angle = w.magnitude * dt;
        Vector3 axis = w.normalized * Mathf.Sin(angle / 2);
        var turn = new QuaternionEx(axis.x, axis.y, axis.z, Mathf.Cos(angle / 2));
        qp = (turn * q).normalize;
    }

    /// <summary>
    /// The floor y = 0: the particle's sphere stays above it.
    /// </summary>
    public void ProjectCollisionConstraints(float dt) {
        if (xp.y < radius) {
            xp.y = radius;
            touchedFloor = true;
        }
    }

    /// <summary>
    /// A particle that touched the floor in this step keeps no downward velocity.
    /// </summary>
    public void CorrectVelocity(float dt) {
        if (touchedFloor && v.y < 0) {
            v.y = 0;
        }
    }

    public void FinalizeUpdate() {
        transform.position = x;
        transform.rotation = q.convert;
    }

    /// <summary>
    /// The moment of a solid sphere, 1/5 m r^2, turned with the particle.
    /// </summary>
    public void UpdateAe() {
        QuaternionEx dq = qp * q0.inverse;
        for (int c = 0; c < 3; ++c) {
            var axis = Vector3.zero;
            axis[c] = 1;
            Vector3 column = dq.RotateVector(axis);
            for (int r = 0; r < 3; ++r) {
                Ae[r + 3 * c] = 0.2f * m * radius * radius * column[r];
            }
        }
    }

    public void UpdateMxx0t() {
        for (int i = 0; i < 9; ++i) {
            Mxx0t[i] = m * xp[i % 3] * x0[i / 3];
        }
    }
}


}
