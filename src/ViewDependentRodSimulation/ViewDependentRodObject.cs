/*
 * Extends the suppressed rod so that blending between poses depends on where the camera sits. Each
 * registered pose is stored with the direction from rootTransform to the camera, expressed in the
 * root's local frame. At runtime, the manager turns the current local view direction into one
 * weight per pose.
 */
using UnityEngine;

namespace ViewDependentRodSimulation {
public class ViewDependentRodObject : SuppressedRodObject {
    [SerializeField]
    private ViewDependenceManager manager;

    public Camera targetCamera;
    public Transform rootTransform;

    #region Init
    public override void InitializeEditor() {
        // Creating a new manager discards any earlier key directions before the base editor setup
        // runs.
        targetCamera = GameObject.FindWithTag("MainCamera").camera;
        manager = new ViewDependenceManager();
        base.InitializeEditor();
    }
    #endregion
    #region Bulid(For Editor)
    /// <summary>
    /// 現在の姿勢を登録する
    /// </summary>
    public override void AddPoseEditor() {
        base.AddPoseEditor();

        foreach (var ap in animParticles) {
            ap.AddPoseEditor();
        }

        Vector3 v = (targetCamera.transform.position - rootTransform.position).normalized;

        // Removing the root's rotation makes the key direction relative to the rod, so turning the
        // whole object together with the camera gives the same weights.
        QuaternionEx horinv = QuaternionEx.Convert(rootTransform.rotation).inverse;
        Vector3 v0 = horinv.RotateVector(v);

        manager.AddKeyDirection(v0, 1.0f);
    }

    /// <summary>
    /// Same as AddPoseEditor, but uses the given position instead of the target camera.
    /// </summary>
    public void AddPoseWithCameraPositionEditor(Vector3 position) {
        base.AddPoseEditor();

        foreach (var ap in animParticles) {
            ap.AddPoseEditor();
        }

        Vector3 v = (position - rootTransform.position).normalized;

        QuaternionEx horinv = QuaternionEx.Convert(rootTransform.rotation).inverse;
        Vector3 v0 = horinv.RotateVector(v);

        manager.AddKeyDirection(v0, 1.0f);
    }

    public override void DeletePoseEditor() {
        // At least one key direction is always kept. Poses, animated-particle poses and key
        // directions are deleted together so their counts stay in step.
        if (manager.nKeyDirections <= 1) {
            Debug.Log("Nothing to do.");
            return;
        }

        base.DeletePoseEditor();

        foreach (var ap in animParticles) {
            ap.DeletePoseEditor();
        }

        manager.DeleteKeyDirection();
    }

    protected override void Initialize() {
        base.Initialize();
    }

    /// <summary>
    /// ウェイトを更新する
    /// </summary>
    protected override void UpdateWeights() {
        if (nPoses == 1) {
            weights[0] = 1.0f;
            minWeights[0] = 1.0f;
            maxWeights[0] = 1.0f;
            weightsForVelocity[0] = 1.0f;

            return;
        }

        // With switchOff, only the first pose counts: it gets weight 1 and every other pose gets
        // 0.
        if (engine.switchOff) {
            weights[0] = 1.0f;
            minWeights[0] = 1.0f;
            maxWeights[0] = 1.0f;
            weightsForVelocity[0] = 1.0f;

            for (int i = 1; i < nPoses; ++i) {
                weights[i] = 0.0f;
                minWeights[i] = 0.0f;
                maxWeights[i] = 0.0f;
                weightsForVelocity[i] = 0.0f;
            }

            return;
        }
        var v = this.GetCurrentViewRotation();
        // The weights array is replaced by the manager's result. The min, max and velocity weights
        // are refreshed only when suppression is on.
        weights = manager.GetWeights(v);
        if (suppression) {
            UpdateMinWeights();
            UpdateMaxWeights();
            UpdateWeightsForVelocity();
        }
    }

    private Vector3 GetCurrentViewRotation() {
        Vector3 v = (targetCamera.transform.position - rootTransform.position).normalized;
        QuaternionEx horinv = QuaternionEx.Convert(rootTransform.rotation).inverse;

        return horinv.RotateVector(v);
    }
    #endregion
}


}
