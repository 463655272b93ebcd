using UnityEngine;

namespace ViewDependentRodSimulation {

/// <summary>
/// The Engine steps each BaseObject on its direct children, one phase on all objects at a time.
/// </summary>
public abstract class BaseObject : MonoBehaviour {
    /// <summary>
    /// The Engine on the parent object.
    /// </summary>
    protected Engine engine;
    public bool useGravity = true;

    protected virtual void Start() {
        engine = transform.parent.GetComponent<Engine>();
    }

    public abstract void CalculateForces(float dt);
    public abstract void CalculateVelocities(float dt);
    public abstract void DampVelocities(float dt);
    public abstract void CalculateEstimatedPositions(float dt);
    public abstract void ProjectConstraints(float dt, int stiffness);
    public abstract void ApplyEstimatedPositions(float dt);
    public abstract void CorrectVelocities(float dt);
    public abstract void FinalizeUpdate();
}


}
