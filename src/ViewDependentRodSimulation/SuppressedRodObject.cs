using UnityEngine;

namespace ViewDependentRodSimulation {

/// <summary>
/// A rod whose target shape blends registered poses by weights, one a pose.
/// With suppression on, the blend may change only as fast as the rod itself moves.
/// </summary>
public abstract class SuppressedRodObject : RodObject {
    public bool suppression = true;
    /// <summary>
    /// The number of registered poses.
    /// </summary>
    [SerializeField]
    protected int nPoses;
    public float[] weights;
    public float[] minWeights;
    public float[] maxWeights;
    /// <summary>
    /// The weights in use with suppression on.
    /// </summary>
    public float[] weightsForVelocity;

    private float restLength;

    public int nPosesEditor {
        get { return nPoses; }
    }

    public override void InitializeEditor() {
        base.InitializeEditor();
        nPoses = 0;
        AddPoseEditor();
    }

    public virtual void AddPoseEditor() {
        ++nPoses;
    }

    public virtual void DeletePoseEditor() {
        --nPoses;
    }

    /// <summary>
    /// Puts the particles at pose i.
    /// </summary>
    public void SetRegisteredPoseEditor(int i) {
        foreach (var ap in animParticles) {
            ap.transform.localPosition = ap.positions[i];
            ap.transform.localRotation = ap.rotations[i];
        }
    }

    protected override void Initialize() {
        base.Initialize();
        weights = new float[nPoses];
        minWeights = new float[nPoses];
        maxWeights = new float[nPoses];
        weightsForVelocity = new float[nPoses];
        weights[0] = minWeights[0] = maxWeights[0] = weightsForVelocity[0] = 1;
        restLength = 0;
        for (int i = 0; i < particles.Count - 1; ++i) {
            restLength += (particles[i + 1].x0 - particles[i].x0).magnitude;
        }
    }

    public override void CalculateForces(float dt) {
        UpdateWeights();
        base.CalculateForces(dt);
    }

    /// <summary>
    /// ウェイトを更新する
    /// </summary>
    protected abstract void UpdateWeights();

    protected void UpdateMinWeights() {
        float s = GetSuppressionRange();
        for (int i = 0; i < nPoses; ++i) {
            minWeights[i] = weightsForVelocity[i] - s;
        }
    }

    protected void UpdateMaxWeights() {
        float s = GetSuppressionRange();
        for (int i = 0; i < nPoses; ++i) {
            maxWeights[i] = weightsForVelocity[i] + s;
        }
    }

    protected void UpdateWeightsForVelocity() {
        float sum = 0;
        for (int i = 0; i < nPoses; ++i) {
            weightsForVelocity[i] = Mathf.Clamp(weights[i], minWeights[i], maxWeights[i]);
            sum += weightsForVelocity[i];
        }
        for (int i = 0; i < nPoses; ++i) {
            weightsForVelocity[i] /= sum;
        }
    }

    /// <summary>
    /// How far a weight may move in one step: the particles' mean speed times the step, over the rest length.
    /// </summary>
    private float GetSuppressionRange() {
        float speed = 0;
        foreach (var p in particles) {
            speed += p.v.magnitude;
        }
        return speed / particles.Count * Time.fixedDeltaTime / restLength;
    }
}


}
