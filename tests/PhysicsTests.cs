/*
 * Runs the ear rod from Scene.Build frame by frame with Host.Play and checks that the chain stays
 * whole, sways within bounds, springs back and sags under gravity. It also tests the Jacobi eigen
 * solver, the QuaternionEx conversions, the head swing and the trackball camera on their own.
 * Host's keys, buttons and axes are static, and so is Time, so the assembly attribute runs the
 * tests one at a time and keeps one test's input out of another.
 */
using System;
using Example;
using UnityEngine;
using UnityStandIn;
using ViewDependentRodSimulation;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests {

public class PhysicsTests {
    /// <summary>
    /// Checks each pair of neighbouring particles is Spacing apart within tolerance; with 0.01
    /// every gap must lie in [Spacing - 0.01, Spacing + 0.01], and a list of fewer than two
    /// particles checks nothing.
    /// </summary>
    internal static void AssertSegmentsKept(ViewDependentRodObject ear, float tolerance) {
        for (int i = 0; i + 1 < ear.particles.Count; ++i) {
            float d = (ear.particles[i + 1].transform.position - ear.particles[i].transform.position).magnitude;
            Assert.InRange(d, Scene.Spacing - tolerance, Scene.Spacing + tolerance);
        }
    }

    [Fact]
    public void EngineStepsTheEarWhichSwaysWithTheHeadAndStaysWhole() {
        var scene = Scene.Build();
        scene.Inspector("Initialize");
        var tip = scene.ear.particles[Scene.ParticleCount - 1];
        float maxSway = 0;
        for (int frame = 0; frame < 150; ++frame) {
            Host.Play(1);
            // Sway is the tip's distance off the z = 0 plane; its largest value over the 150
            // frames must fall between 0.1 and 0.3.
            maxSway = Math.Max(maxSway, Math.Abs(tip.x.z));
            foreach (var p in scene.ear.particles) {
                // A NaN in any of the summed components makes the sum NaN, so one check covers all
                // four.
                Assert.False(float.IsNaN(p.x.x + p.x.y + p.x.z + p.q.w));
            }
            AssertSegmentsKept(scene.ear, 0.01f);
        }
        Assert.InRange(maxSway, 0.1f, 0.3f);
        // The root is held at its place on the swinging head.
        var root = scene.ear.particles[0];
        Assert.True((root.x - scene.ear.transform.TransformPoint(Vector3.zero)).magnitude < 0.01f);

        // Turned half round, the swaying ear spins no faster than the head swings.
        scene = Scene.Build();
        // The second scene is turned 180 degrees about y before Initialize, so the ear is built
        // already facing the other way.
        scene.bunny.transform.rotation = Quaternion.AngleAxis(180, new Vector3(0, 1, 0));
        scene.Inspector("Initialize");
        for (int frame = 0; frame < 50; ++frame) {
            Host.Play(1);
            foreach (var p in scene.ear.particles) {
                // Each particle's spin w must stay under 5 in magnitude on every one of the 50
                // frames.
                Assert.True(p.w.magnitude < 5, "spin " + p.w.magnitude);
            }
        }
    }

    [Fact]
    public void APushedEarSpringsBackByShapeMatchingAndItsTransformsFollow() {
        var scene = Scene.Build();
        scene.bunny.GetComponent<BigBuckBunnyBehavior>().amplitude = 0;
        scene.engine.gravity = 0;
        scene.Inspector("Initialize");
        // The loop starts at 1, so particle 0 keeps its effect and the root alone stays tied to
        // the animation.
        for (int i = 1; i < Scene.ParticleCount; ++i) {
            scene.ear.animParticles[i].effect = 0;
        }
        Host.Play(1);
        var tip = scene.ear.particles[Scene.ParticleCount - 1];
        // The push is a velocity of 2 along z on the tip alone; with gravity and head swing at
        // zero, only this moves the rod.
        tip.v = new Vector3(0, 0, 2);
        float maxBend = 0;
        for (int frame = 0; frame < 150; ++frame) {
            Host.Play(1);
            maxBend = Math.Max(maxBend, tip.transform.position.z);
            // Every frame the tip's transform must match its simulated position x within 1e-5.
            Assert.True((tip.x - tip.transform.position).magnitude < 1e-5f);
            // Held only by its root, the ear keeps standing.
            Assert.True(tip.x.y > 1.45f);
        }
        // The tip must bend forward past 0.3 and end past -0.1 on the far side of its rest plane,
        // showing it sprang back and overshot.
        Assert.True(maxBend > 0.3f);
        Assert.True(tip.x.z < -0.1f);
    }

    [Fact]
    public void GravityBendsAnEarStickingOutSidewaysUnlessItIsOff() {
        foreach (bool useGravity in new[] { true, false }) {
            var scene = Scene.Build();
            scene.bunny.GetComponent<BigBuckBunnyBehavior>().amplitude = 0;
            // A 90-degree turn about x maps y to z, so the ear, built along y, sticks out
            // horizontally and gravity acts across it.
            scene.bunny.transform.rotation = Quaternion.AngleAxis(90, new Vector3(1, 0, 0));
            scene.Inspector("Initialize");
            scene.ear.useGravity = useGravity;
            for (int i = 1; i < Scene.ParticleCount; ++i) {
                scene.ear.animParticles[i].effect = 0;
            }
            Host.Play(50);
            var tip = scene.ear.particles[Scene.ParticleCount - 1];
            // Drop is the rest height x0.y minus the current height; with gravity it must exceed
            // 0.05, without it stay under 0.001 either way.
            float drop = tip.x0.y - tip.x.y;
            Assert.True(useGravity ? drop > 0.05f : Math.Abs(drop) < 0.001f, "drop " + drop);
        }
    }

    [Fact]
    public void JacobiGivesEigenvaluesAndEigenvectorsOfASymmetricMatrix() {
        var a = Matrix3x3.zero;
        // The matrix is [[2, 1, 0.5], [1, 2, 0], [0.5, 0, 5]]; its trace is 9, which the three
        // eigenvalues must add up to.
        a.m00 = 2; a.m01 = 1; a.m10 = 1; a.m11 = 2; a.m22 = 5; a.m02 = a.m20 = 0.5f;
        var jacobi = new Jacobi();
        jacobi.matrix = a;
        // Eigenvectors start at identity, so after Do they hold the eigenvectors of the matrix in
        // their columns.
        jacobi.eigenVectors = Matrix3x3.identity;
        jacobi.Do();
        var values = new[] { jacobi.eigenValues.x, jacobi.eigenValues.y, jacobi.eigenValues.z };
        Assert.Equal(9, values[0] + values[1] + values[2], 3);
        for (int c = 0; c < 3; ++c) {
            // Column c of eigenVectors goes with component c of eigenValues; each column must be a
            // unit vector with A·v = λ·v within 1e-4.
            var v = new Vector3(jacobi.eigenVectors[0, c], jacobi.eigenVectors[1, c], jacobi.eigenVectors[2, c]);
            Assert.Equal(1, v.magnitude, 4);
            Assert.True((a * v - values[c] * v).magnitude < 1e-4f);
        }
    }

    [Fact]
    public void QuaternionExTurnsAsUnityDoesAndRoundTripsThroughMatrices() {
        var yaw = QuaternionEx.Convert(Quaternion.AngleAxis(90, new Vector3(0, 1, 0)));
        var pitch = QuaternionEx.Convert(Quaternion.AngleAxis(90, new Vector3(1, 0, 0)));
        var v = new Vector3(0, 0, 1);
        // yaw * pitch turns by pitch first: forward goes down, then stays down.
        Assert.True(((yaw * pitch).RotateVector(v) - new Vector3(0, -1, 0)).magnitude < 1e-5f);
        var q = QuaternionEx.Convert(Quaternion.Euler(30, 200, -70));
        // The matrix is built column by column from q's images of the x, y and z axes, so it is
        // q's rotation matrix.
        var r = Matrix3x3.zero;
        for (int c = 0; c < 3; ++c) {
            var axis = Vector3.zero;
            axis[c] = 1;
            var column = q.RotateVector(axis);
            for (int i = 0; i < 3; ++i) {
                r[i, c] = column[i];
            }
        }
        // q and -q give the same rotation, so the round trip is checked by the absolute dot
        // product being 1 rather than by equal components.
        Assert.Equal(1, Math.Abs(QuaternionEx.DotProduct(q, QuaternionEx.QuaternionFromMatrix(r))), 5);
        var turn = QuaternionEx.QuaternionFromVectors(v, new Vector3(1, 1, 0));
        Assert.True((turn.RotateVector(v) - new Vector3(1, 1, 0).normalized).magnitude < 1e-5f);
        // Forward (0, 0, 1) is at right angles to (1, 1, 0), so the turn between them is π/2.
        Assert.Equal(Mathf.PI / 2, turn.angle, 4);
    }

    [Fact]
    public void TheHeadSwingsAboutWorldXFromItsStartRotation() {
        var scene = Scene.Build();
        scene.Inspector("Initialize");
        var start = Quaternion.AngleAxis(40, new Vector3(0, 1, 0));
        scene.bunny.transform.rotation = start;
        Host.Play(40);
        // The swing of 15·sin(2t) degrees about world x goes on the left of start, so it is
        // applied after the start rotation; the absolute dot again allows either sign.
        var expected = Quaternion.AngleAxis(15 * Mathf.Sin(2 * Time.time), new Vector3(1, 0, 0)) * start;
        Assert.Equal(1, Math.Abs(QuaternionEx.DotProduct(QuaternionEx.Convert(expected), QuaternionEx.Convert(scene.bunny.transform.rotation))), 5);
    }

    [Fact]
    public void ADragOrbitsTheCameraAroundFollowAndItEasesThere() {
        var scene = Scene.Build();
        scene.Inspector("Initialize");
        scene.Drag(1, 15);
        Host.Play(300);
        var offset = scene.mainCamera.transform.position - scene.bunny.transform.position;
        // After the drag and 300 frames of easing, the camera must sit 3 along +x from the bunny
        // and look along -x toward it.
        Assert.True((offset - new Vector3(3, 0, 0)).magnitude < 0.01f);
        var forward = scene.mainCamera.transform.rotation * new Vector3(0, 0, 1);
        Assert.True((forward - new Vector3(-1, 0, 0)).magnitude < 0.01f);
    }

    [Fact]
    public void KeysChangeHeightDistanceAndFovAndPitchIsClamped() {
        var scene = Scene.Build();
        scene.Inspector("Initialize");
        var trackball = scene.mainCamera.GetComponent<TrackballCamera>();
        Host.mouseButtons.Add(0);
        Host.axes["Mouse Y"] = -10;
        Host.keys.UnionWith(new[] { KeyCode.UpArrow, KeyCode.LeftArrow, KeyCode.LeftShift });
        Host.Play(10);
        Host.mouseButtons.Clear();
        Host.keys.Clear();
        Assert.Equal(0.3f, trackball.offset.y, 4);
        Assert.Equal(3.3f, trackball.distanceAway, 4);
        Assert.Equal(62, scene.mainCamera.fov, 4);
        Host.Play(400);
        // Pitch 80 (the upper limit, not 10 x 600) puts the camera high above follow.
        var offset = scene.mainCamera.transform.position - scene.bunny.transform.position;
        // With pitch held at 80 degrees, the height is 3.3 × sin 80° + 0.3 ≈ 3.25 + 0.3 = 3.55,
        // checked to two decimals.
        Assert.Equal(3.3f * Mathf.Sin(80 * Mathf.Deg2Rad) + 0.3f, offset.y, 2);
    }
}

}
