// The start: builds the scene, does the user's editor work, then plays 12 seconds, orbiting the main
// camera to the ear's side and back and clicking SWITCH once; it prints the state every second.
using System;
using UnityEngine;
using UnityStandIn;

namespace Example {

public static class Program {
    public static void Main() {
        var scene = Scene.Build();
        scene.EditorPart();
        Console.WriteLine("Playing.");
        for (int second = 1; second <= 12; ++second) {
            int frames = 50;
            if (second == 3) {
                Console.WriteLine("Drag: the main camera orbits to the ear's side.");
                scene.Drag(1, 15);
                frames -= 15;
            }
            else if (second == 7) {
                Console.WriteLine("Click: SWITCH.");
                Host.clicked = "SWITCH";
            }
            else if (second == 9) {
                Console.WriteLine("Drag: the main camera orbits back to the front.");
                scene.Drag(-1, 15);
                frames -= 15;
            }
            Host.Play(frames);
            var tip = scene.ear.particles[Scene.ParticleCount - 1];
            float[] weights = scene.ear.suppression ? scene.ear.weightsForVelocity : scene.ear.weights;
            Console.WriteLine(string.Format("t={0:F2}s tip={1} weights=[{2}] {3}", Time.time, tip.x,
                string.Join(", ", Array.ConvertAll(weights, w => w.ToString("F3"))), string.Join(" ", Host.lastScreen)));
        }
    }
}

}
