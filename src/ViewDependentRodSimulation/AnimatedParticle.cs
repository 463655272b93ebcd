using UnityEngine;
using System.Collections.Generic;

namespace ViewDependentRodSimulation {

/// <summary>
/// The registered poses of one particle, relative to its rod, and their blend by the rod's weights.
/// </summary>
public class AnimatedParticle : MonoBehaviour {
    /// <summary>
    /// How strongly the particle is pulled onto its blended pose, 0 to 1.
    /// </summary>
    public float effect;
    public List<Vector3> positions;
    public List<Quaternion> rotations;
    private SuppressedRodObject rod;

    public void InitializeEditor() {
        positions = new List<Vector3>();
        rotations = new List<Quaternion>();
    }

    /// <summary>
    /// Registers the current local pose.
    /// </summary>
    public void AddPoseEditor() {
        positions.Add(transform.localPosition);
        rotations.Add(transform.localRotation);
    }

    public void DeletePoseEditor() {
        positions.RemoveAt(positions.Count - 1);
        rotations.RemoveAt(rotations.Count - 1);
    }

    public void Initialize() {
        rod = transform.parent.GetComponent<SuppressedRodObject>();
    }

    public Vector3 GetAnimatedPosition() {
        float[] weights = GetWeights();
        Vector3 position = Vector3.zero;
        for (int i = 0; i < positions.Count; ++i) {
            position += weights[i] * positions[i];
        }
        return rod.transform.TransformPoint(position);
    }

    /// <summary>
    /// The weighted sum of the registered orientations, brought into one hemisphere and normalised.
    /// </summary>
    public QuaternionEx GetAnimatedOrientation() {
        float[] weights = GetWeights();
        QuaternionEx first = QuaternionEx.Convert(rotations[0]);
        QuaternionEx sum = new QuaternionEx();
        for (int i = 0; i < rotations.Count; ++i) {
            QuaternionEx q = QuaternionEx.Convert(rotations[i]);
            if (QuaternionEx.DotProduct(first, q) < 0) {
                q = -1 * q;
            }
            sum = sum + weights[i] * q;
        }
        return QuaternionEx.Convert(rod.transform.rotation) * sum.normalize;
    }

    private float[] GetWeights() {
        return rod.suppression ? rod.weightsForVelocity : rod.weights;
    }
}


}
