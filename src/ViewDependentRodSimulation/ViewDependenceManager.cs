using UnityEngine;
using System;
using System.Collections.Generic;

namespace ViewDependentRodSimulation {

/// <summary>
/// Key view directions, one a pose, and the weights of the poses for a view direction.
/// </summary>
[Serializable]
public class ViewDependenceManager {
    [SerializeField]
    private List<Vector3> keyDirections = new List<Vector3>();
    [SerializeField]
    private List<float> keyScales = new List<float>();

    public int nKeyDirections {
        get { return keyDirections.Count; }
    }

    public void AddKeyDirection(Vector3 direction, float s) {
        keyDirections.Add(direction.normalized);
        keyScales.Add(s);
    }

    public void DeleteKeyDirection() {
        keyDirections.RemoveAt(keyDirections.Count - 1);
        keyScales.RemoveAt(keyScales.Count - 1);
    }

    /// <summary>
    /// Weights summing to 1, each the key's scale over its squared angle to v;
    /// a view on a key direction gives that key all the weight.
    /// </summary>
    public float[] GetWeights(Vector3 v) {
        int n = nKeyDirections;
        var weights = new float[n];
        float sum = 0;
        v = v.normalized;
        for (int i = 0; i < n; ++i) {
            float angle = Mathf.Acos(Mathf.Clamp(Vector3.Dot(v, keyDirections[i]), -1, 1));
            if (angle < 0.0001f) {
                weights = new float[n];
                weights[i] = 1;
                return weights;
            }
            weights[i] = keyScales[i] / (angle * angle);
            sum += weights[i];
        }
        for (int i = 0; i < n; ++i) {
            weights[i] /= sum;
        }
        return weights;
    }
}


}
