/*
 * Checks how the ear blends its poses by view direction. Orbiting the camera moves the pose
 * weights, suppression ties the velocity weights to the rod's motion, and the SWITCH button turns
 * view dependence off and on. ViewDependenceManager's weight formula is also tested on its own.
 */
using Example;
using UnityEngine;
using UnityStandIn;
using ViewDependentRodSimulation;
using Xunit;

namespace Tests {

public class ViewTests {
    /// <summary>
    /// Measures the animated tip against a stored pose, taken into world space through the ear's
    /// transform; the smaller distance tells which pose the tip is nearer.
    /// </summary>
    private static float DistanceToPose(Scene scene, int pose) {
        var tip = scene.ear.animParticles[Scene.ParticleCount - 1];
        return (tip.transform.position - scene.ear.transform.TransformPoint(tip.positions[pose])).magnitude;
    }

    [Fact]
    public void OrbitingToTheSideBlendsInTheSidePoseAndBackTheFrontOne() {
        var scene = Scene.Build();
        scene.EditorPart();
        // With suppression off, the pose weights act directly, so the tip follows the view at
        // once.
        scene.ear.suppression = false;
        scene.Drag(1, 15);
        Host.Play(200);
        Assert.True(scene.ear.weights[1] > 0.95f);
        Assert.True(DistanceToPose(scene, 1) < DistanceToPose(scene, 0));
        scene.Drag(-1, 15);
        Host.Play(200);
        Assert.True(scene.ear.weights[0] > 0.95f);
        Assert.True(DistanceToPose(scene, 0) < DistanceToPose(scene, 1));
    }

    [Fact]
    public void WithSuppressionTheBlendFollowsTheViewOnlyWhileTheRodMoves() {
        var scene = Scene.Build();
        var head = scene.bunny.GetComponent<BigBuckBunnyBehavior>();
        head.amplitude = 0;
        scene.EditorPart();
        scene.Drag(1, 15);
        Host.Play(100);
        Assert.True(scene.ear.weights[1] > 0.95f);
        // With the head still, the velocity weights stay on pose 0 even though the view weight has
        // moved to pose 1.
        Assert.True(scene.ear.weightsForVelocity[1] < 0.05f);
        head.amplitude = 15;
        Host.Play(10);
        // Once the head swings, the velocity weight starts to follow: partway after 10 frames,
        // above 0.95 after 300 more.
        Assert.InRange(scene.ear.weightsForVelocity[1], 0.01f, 0.5f);
        Host.Play(300);
        Assert.True(scene.ear.weightsForVelocity[1] > 0.95f);
    }

    [Fact]
    public void SwitchTurnsViewDependenceOffAndOn() {
        var scene = Scene.Build();
        scene.EditorPart();
        scene.ear.suppression = false;
        scene.Drag(1, 15);
        Host.Play(100);
        Host.clicked = "SWITCH";
        Host.Play(2);
        Assert.Contains("View-Dependent Control: OFF", Host.lastScreen);
        Assert.Equal(new float[] { 1, 0 }, scene.ear.weights);
        Assert.Equal(new float[] { 1, 0 }, scene.ear.weightsForVelocity);
        Host.Play(200);
        Assert.True(DistanceToPose(scene, 0) < DistanceToPose(scene, 1));
        Host.clicked = "SWITCH";
        Host.Play(2);
        Assert.Contains("View-Dependent Control: ON", Host.lastScreen);
        Assert.True(scene.ear.weights[1] > 0.95f);
    }

    [Fact]
    public void WeightsGoAsScaleOverSquaredAngleAndAKeyViewTakesAll() {
        var manager = new ViewDependenceManager();
        manager.AddKeyDirection(new Vector3(1, 0, 0), 1);
        manager.AddKeyDirection(new Vector3(0, 2, 0), 2);
        // (3, 0, 0) lies along the first key, so that key takes all the weight whatever the view
        // vector's length.
        Assert.Equal(new float[] { 1, 0 }, manager.GetWeights(new Vector3(3, 0, 0)));
        // The view is 30° from x and 60° from y: 1/(π/6)² = 36/π² and 2/(π/3)² = 18/π², which
        // normalise to 2/3 and 1/3.
        var w = manager.GetWeights(new Vector3(Mathf.Cos(Mathf.PI / 6), Mathf.Sin(Mathf.PI / 6), 0));
        Assert.Equal(2 / 3f, w[0], 4);
        Assert.Equal(1 / 3f, w[1], 4);
    }
}

}
