// The example's scene and the user's hand in the editor: what a scene file would hold, built in code,
// and the clicks and strokes a user would make in the inspector and the scene view.
using System.Collections.Generic;
using UnityEngine;
using UnityStandIn;
using ViewDependentRodSimulation;

namespace Example {

public class Scene {
    public const int ParticleCount = 6;
    public const float Spacing = 0.1f;

    public GameObject bunny;
    public Engine engine;
    public ViewDependentRodObject ear;
    public Camera mainCamera;
    public Camera sceneCamera;
    public ViewDependentRodObjectEditor editor;

    /// <summary>
    /// Bunny (swinging) → Engine → Ear → Particle0…5 upward; a main camera orbiting the bunny, and the
    /// scene view's camera.
    /// </summary>
    public static Scene Build() {
        Host.Reset();
        var scene = new Scene();
        scene.bunny = new GameObject("Bunny");
        scene.bunny.tag = "Player";
        scene.bunny.AddComponent<BigBuckBunnyBehavior>();

        scene.bunny.transform.position = new Vector3(0, 1, 0);

        var engine = new GameObject("Engine");
        engine.transform.parent = scene.bunny.transform;
        scene.engine = engine.AddComponent<Engine>();

        var ear = new GameObject("Ear");
        ear.transform.parent = engine.transform;
        ear.transform.localPosition = new Vector3(0, 0.3f, 0);
        scene.ear = ear.AddComponent<ViewDependentRodObject>();
        scene.ear.rootTransform = scene.bunny.transform;
        for (int i = 0; i < ParticleCount; ++i) {
            var particle = new GameObject("Particle" + i);
            particle.transform.parent = ear.transform;
            particle.transform.localPosition = new Vector3(0, Spacing * i, 0);
            particle.AddComponent<OrientedParticle>();
            particle.AddComponent<AnimatedParticle>().effect = i == 0 ? 1 : 0.05f;
        }

        var main = new GameObject("Main Camera");
        main.tag = "MainCamera";
        main.transform.position = new Vector3(0, 1, 3);
        main.transform.rotation = Quaternion.Euler(0, 180, 0);
        scene.mainCamera = main.AddComponent<Camera>();
        main.AddComponent<TrackballCamera>().follow = scene.bunny.transform;

        scene.sceneCamera = new GameObject("Scene Camera").AddComponent<Camera>();
        Camera.current = scene.sceneCamera;
        scene.editor = new ViewDependentRodObjectEditor();
        scene.editor.target = scene.ear;
        scene.editor.targets = new UnityEngine.Object[] { scene.ear };
        return scene;
    }

    /// <summary>
    /// The user's editor work: Initialize, a bend sketched from the ear's side, Add Pose there, Set Pose 0.
    /// </summary>
    public void EditorPart() {
        Inspector("Initialize");
        LookFromSide();
        Sketch(Stroke(24));
        SceneView("Add Pose");
        Inspector("Set Pose 0");
    }

    /// <summary>
    /// Puts the scene view's camera 3 units to the +x side of the ear's root, looking at it.
    /// </summary>
    public void LookFromSide() {
        sceneCamera.transform.position = ear.transform.position + new Vector3(3, 0, 0);
        sceneCamera.transform.rotation = Quaternion.Euler(0, -90, 0);
    }

    public void Inspector(string button) {
        Host.clicked = button;
        editor.OnInspectorGUI();
    }

    public void SceneView(string button) {
        Event.current = new Event();
        Host.clicked = button;
        editor.OnSceneGUI();
    }

    /// <summary>
    /// Drags the stroke with shift held, then releases shift.
    /// </summary>
    public void Sketch(List<Vector2> stroke) {
        foreach (var point in stroke) {
            Event.current = new Event { shift = true, isMouse = true, mousePosition = point };
            editor.OnSceneGUI();
        }
        SceneView(null);
    }

    /// <summary>
    /// A quarter circle of radius 60 pixels from the middle of the view, up and bending to the right.
    /// </summary>
    public List<Vector2> Stroke(int points) {
        var stroke = new List<Vector2>();
        for (int i = 0; i < points; ++i) {
            float a = Mathf.PI / 2 * i / (points - 1);
            stroke.Add(new Vector2(sceneCamera.pixelWidth / 2f + 60 * (1 - Mathf.Cos(a)), sceneCamera.pixelHeight / 2f - 60 * Mathf.Sin(a)));
        }
        return stroke;
    }

    /// <summary>
    /// Holds the left button and moves the mouse sideways for the given frames.
    /// </summary>
    public void Drag(float mouseX, int frames) {
        Host.mouseButtons.Add(0);
        Host.axes["Mouse X"] = mouseX;
        Host.Play(frames);
        Host.mouseButtons.Clear();
        Host.axes.Clear();
    }
}

}
