using UnityEngine;
using System;
using System.Collections.Generic;

namespace ViewDependentRodSimulation {

/// <summary>
/// A neighbourhood of particles in a rod, matched as one rigid shape.
/// </summary>
[Serializable]
public class Cluster {
    [SerializeField]
    private RodObject rod;
    public List<int> particleIndices = new List<int>();
    public Vector3 c; // current centre of mass
    public Vector3 c0; // rest centre of mass
    public Matrix3x3 R; // rotation of the best rigid fit
    /// <summary>
    /// Eigenvectors of the last polar decomposition, where the next Jacobi starts.
    /// </summary>
    public Matrix3x3 Eigen;

    public Cluster(RodObject rod) {
        this.rod = rod;
    }

    public void Initialize() {
        c0 = MeanPosition(true);
        R = Matrix3x3.identity;
        Eigen = Matrix3x3.identity;
    }

    public void UpdateCurrentCenterPosition() {
        c = MeanPosition(false);
    }

    /// <summary>
    /// Sum of (Ae + m xp x0^T) over the particles, less M c c0^T.
    /// </summary>
    public Matrix3x3 GetMomentMatrix() {
        Matrix3x3 A = Matrix3x3.zero;
        float sum_m = 0;
        foreach (var i in particleIndices) {
            var p = rod.particles[i];
            A += p.Ae + p.Mxx0t;
            sum_m += p.m;
        }
        for (int i = 0; i < 9; ++i) {
            A[i] -= sum_m * c[i % 3] * c0[i / 3];
        }
        return A;
    }

    private Vector3 MeanPosition(bool rest) {
        Vector3 sum = Vector3.zero;
        float sum_m = 0;
        foreach (var i in particleIndices) {
            var p = rod.particles[i];
            sum += p.m * (rest ? p.x0 : p.xp);
            sum_m += p.m;
        }
        return sum / sum_m;
    }
}


}
