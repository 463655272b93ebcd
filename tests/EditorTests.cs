/*
 * Drives the rod editor through a scene from Scene.Build, pressing inspector and scene-view
 * buttons by their labels, turning the scene camera to the side and sketching strokes of screen
 * points. It then checks particle names, pose counts, weights and positions. Every test presses
 * Initialize first, and only then do the ear's particle lists hold entries.
 */
using System;
using System.IO;
using Example;
using UnityEngine;
using UnityStandIn;
using ViewDependentRodSimulation;
using Xunit;

namespace Tests {

public class EditorTests {
    [Fact]
    public void InspectorInitializesDeletesAndSetsPoses() {
        var scene = Scene.Build();
        scene.Inspector("Initialize");
        Assert.Equal(Scene.ParticleCount, scene.ear.particles.Count);
        Assert.Equal("Particle5", scene.ear.particles[5].name);
        Assert.Equal(1, scene.ear.nPosesEditor);
        var tip = scene.ear.animParticles[5];
        var rest = tip.transform.position;
        // Moving the tip 0.1 along z before Add Pose makes pose 1 differ from pose 0, so Set Pose
        // 0 and Set Pose 1 can be told apart by where the tip lands.
        tip.transform.position = rest + new Vector3(0, 0, 0.1f);
        scene.SceneView("Add Pose");
        scene.Inspector("Set Pose 0");
        Assert.True((tip.transform.position - rest).magnitude < 1e-5f);
        scene.Inspector("Set Pose 1");
        Assert.True((tip.transform.position - rest - new Vector3(0, 0, 0.1f)).magnitude < 1e-5f);

        var stdout = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        scene.Inspector("Delete Pose");
        Assert.Equal(1, scene.ear.nPosesEditor);
        Assert.Single(tip.positions);
        Assert.DoesNotContain("Nothing to do.", log.ToString());
        // The manager dropped its key too, so the last pose stays.
        scene.Inspector("Delete Pose");
        Console.SetOut(stdout);
        Assert.Contains("Nothing to do.", log.ToString());
        Assert.Equal(1, scene.ear.nPosesEditor);
    }

    [Fact]
    public void AddPoseKeysTheNewPoseToTheSceneCamerasDirection() {
        var scene = Scene.Build();
        scene.Inspector("Initialize");
        scene.LookFromSide();
        scene.SceneView("Add Pose");
        Assert.Equal(2, scene.ear.nPosesEditor);
        // Putting the main camera where the scene camera stood gives play mode the side direction
        // keyed for pose 1, so that pose takes the whole weight.
        scene.mainCamera.transform.position = scene.sceneCamera.transform.position;
        Host.Play(1);
        Assert.Equal(new float[] { 0, 1 }, scene.ear.weights);
    }

    [Fact]
    public void ASketchBendsTheRodOntoTheStrokeAsTheSceneCameraSeesIt() {
        var scene = Scene.Build();
        scene.Inspector("Initialize");
        scene.LookFromSide();
        var stroke = scene.Stroke(24);
        scene.Sketch(stroke);
        PhysicsTests.AssertSegmentsKept(scene.ear, 1e-4f);
        // The tip must end more than 0.2 off its rest plane z = 0, so the rod truly bent toward
        // the stroke.
        Assert.True(scene.ear.particles[5].transform.position.z > 0.2f);
        foreach (var p in scene.ear.particles) {
            float nearest = float.MaxValue;
            foreach (var point in stroke) {
                var ray = UnityEditor.HandleUtility.GUIPointToWorldRay(point);
                var r = p.transform.position - ray.origin;
                // A particle's distance to a ray is the part of r at right angles to the ray's
                // unit direction; nearest keeps the smallest over all 24 rays.
                nearest = Math.Min(nearest, (r - Vector3.Dot(r, ray.direction) * ray.direction).magnitude);
            }
            Assert.True(nearest < 0.015f, p.name + " is " + nearest + " off the stroke");
        }
    }

    [Fact]
    public void AStrokeOfFivePointsMovesNothingAndIsCleared() {
        var scene = Scene.Build();
        scene.Inspector("Initialize");
        scene.LookFromSide();
        scene.Sketch(scene.Stroke(5));
        Assert.Null(ViewDependentRodObjectEditor.drawnLine);
        for (int i = 0; i < Scene.ParticleCount; ++i) {
            // A five-point stroke must leave every particle at rest, for example particle 2 at y =
            // 2 × Spacing + 1.3 and z = 0, to five decimals.
            Assert.Equal(Scene.Spacing * i + 1.3f, scene.ear.particles[i].transform.position.y, 5);
            Assert.Equal(0, scene.ear.particles[i].transform.position.z, 5);
        }
    }
}

}
