/*
 * A custom Unity inspector and Scene view editor for ViewDependentRodObject that lets the rod's
 * particle chain be reshaped by sketching over it. The inspector buttons pass Initialize, Delete
 * Pose and Set Pose requests to each selected object. In the Scene view, holding Shift records
 * mouse positions as a screen-space stroke in static state that persists between repaints. When
 * Shift is released, a stroke of more than five points is fitted by walking the particles from the
 * first one and laying each segment, at its original length, toward the stroke. The rotations used
 * to bend the segments are composed along the chain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEditor;

namespace ViewDependentRodSimulation
{
    [CustomEditor(typeof(ViewDependentRodObject))]
    [CanEditMultipleObjects]
    public class ViewDependentRodObjectEditor : Editor
    {
        //Sketch
        static bool drawing = false;
        /// <summary>
        /// Screen-space GUI points of the stroke being drawn, or null when there is no stroke;
        /// static, so it is shared by every editor instance.
        /// </summary>
        public static List<Vector2> drawnLine = null;
        /// <summary>
        /// Created lazily in OnSceneGUI and reused for every polyline drawn there.
        /// </summary>
        private static Texture2D tex;
        //Sketch

        public override void OnInspectorGUI()
        {
            DrawDefaultInspector();

            //Initialize
            if (GUILayout.Button("Initialize"))
            {
                // Every selected object receives the call, not just the one shown.
                foreach (var o in targets)
                {
                    var target = (ViewDependentRodObject)o;
                    target.InitializeEditor();
                } // end foreach
            }
            //Pose Delete
            if (GUILayout.Button("Delete Pose"))
            {
                foreach (var o in targets)
                {
                    var target = (ViewDependentRodObject)o;
                    target.DeletePoseEditor();
                } // end foreach
            }
            //Pose Set
            for (int i = 0; i < ((ViewDependentRodObject)target).nPosesEditor; i++)
            {
                if (GUILayout.Button("Set Pose " + i))
                {
                    foreach (var o in targets)
                    {
                        var target = (ViewDependentRodObject)o;
                        target.SetRegisteredPoseEditor(i);
                    } // end foreach
                }
            }

        }//OnInspectorGUI

        public void OnSceneGUI()
        {
            var targetObj = target as ViewDependentRodObject;
            if (targetObj == null)
            { Debug.Log("Something wrong"); return; }
            

            //Pose Add
            Handles.BeginGUI();
            EditorGUILayout.BeginHorizontal();
            GUILayout.Space(20);
            bool btnAddPose = GUILayout.Button("Add Pose");
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndHorizontal();
            Handles.EndGUI();
            // The pose is recorded together with the current Scene view camera position.
            if (btnAddPose)
            { targetObj.AddPoseWithCameraPositionEditor(Camera.current.transform.position); }


            // Set texture for the Handles
            if (tex == null)
            {
                // A 1x2 white texture whose two pixels have alpha 0.8 and 1.0, marked so that it
                // is not saved or shown in the hierarchy.
                tex = new Texture2D(1, 2);
                tex.hideFlags = HideFlags.HideInHierarchy | HideFlags.DontSaveInEditor | HideFlags.NotEditable;
                tex.SetPixel(0, 0, new Color(1f, 1f, 1f, 0.8f));
                tex.SetPixel(0, 1, new Color(1f, 1f, 1f, 1.0f));
                tex.Apply();
            }

            var drawEnd = false;
            // A stroke starts on the first event seen with Shift held and ends on the first event
            // without it; drawEnd is true only during that one call.
            if (!drawing)
            {
                Event e = Event.current;
                if (e.shift)
                {
                    drawing = true;
                    drawnLine = new List<Vector2>();
                }
            }
            else
            {
                Event e = Event.current;
                if (!e.shift)
                {
                    drawing = false;
                    drawEnd = true;
                }
            }//end if drawing

            if (drawing)
            {
                Event e = Event.current;
                if (e.isMouse && e.shift)
                {
                    var currPt = e.mousePosition;
                    // A new point is kept only if it lies more than 2 GUI units from the previous
                    // one, which thins out dense mouse samples.
                    if (drawnLine.Count != 0)
                    {
                        var prevPt = drawnLine[drawnLine.Count - 1];
                        if ((currPt - prevPt).magnitude > 2.0f)
                        { drawnLine.Add(currPt); }
                    }
                    else
                    { drawnLine.Add(currPt); }
                }//if shifted
            }//if drawing


            // Prepare the line
            Handles.color = Color.red;
            List<Vector3> line = new List<Vector3>();
            // The rod is drawn in red as a polyline through the particle positions in list order.
            foreach (var p in targetObj.particles)
            { line.Add(p.transform.position); }

            // Draw the line
            Handles.DrawAAPolyLine(tex, 4.0f, line.ToArray());

            //Draw Sketch
            if (drawnLine != null)
            {
                Handles.color = Color.green;
                var sketchedLine = new List<Vector3>();
                foreach (var pts in drawnLine)
                {
                    var wRay = HandleUtility.GUIPointToWorldRay(pts);
                    // Each stroke point is placed one unit from the camera along its view ray, so
                    // the green line appears under the cursor.
                    sketchedLine.Add(Camera.current.transform.position + wRay.direction);
                }
                Handles.DrawAAPolyLine(tex, 4.0f, sketchedLine.ToArray());
            }

            // Refresh the view (not 100% necessary)
            HandleUtility.Repaint();

            //Modify Stroke
            if (drawEnd)
            {
                // Shorter strokes are discarded without changing the rod.
                if (drawnLine.Count > 5)
                {
                    var segLengths = new List<float>();
                    // Segment lengths are taken before any particle moves, so each segment keeps
                    // its length after the fit.
                    for (var i = 0; i < targetObj.particles.Count - 1; i++)
                    {
                        var cur = targetObj.particles[i];
                        var next = targetObj.particles[i + 1];
                        var d = cur.transform.position - next.transform.position;
                        var lengthSegment = d.magnitude;
                        segLengths.Add(lengthSegment);
                    }

                    var camPos = Camera.current.transform.position;

                    var lowerBound = 0;
                    var currPos = targetObj.particles[0].transform.position;
                    var currAccRot = QuaternionEx.identity;
                    // Particle 0 stays fixed; each later particle is placed relative to its
                    // already moved predecessor.
                    for (var i = 1; i < targetObj.particles.Count; i++)
                    {
                        var curPrev = targetObj.particles[i - 1];
                        var curCurr = targetObj.particles[i];

                        var prevPos = curPrev.transform.position;

                        var toCamDist = (camPos - curCurr.transform.position).magnitude;
                        var targetLine = new List<Vector3>();
                        for (var j = 0; j < drawnLine.Count; j++)
                        {
                            var sketchPoint = drawnLine[j];
                            var sketchRay = HandleUtility.GUIPointToWorldRay(sketchPoint);
                            // The stroke is lifted to this particle's distance from the camera, so
                            // the fit depends on the view.
                            var target3DPt = camPos + sketchRay.direction * toCamDist;
                            targetLine.Add(target3DPt);
                        }

                        var currSeg = segLengths[i - 1];
                        var choosedIndex = -1;
                        var maxMatch = float.MaxValue;
                        // The chosen point is the one whose distance from the previous particle
                        // best matches the segment length; for a length of 1.0 and distances 0.4,
                        // 0.9 and 1.3 the mismatches are 0.6, 0.1 and 0.3, so the second point
                        // wins.
                        for (var j = lowerBound; j < targetLine.Count; j++)
                        {
                            var pt3d = targetLine[j];
                            var dist = prevPos - pt3d;
                            var distValue = dist.magnitude;
                            var match = Mathf.Abs(distValue - currSeg);

                            if (match < maxMatch)
                            {
                                choosedIndex = j;
                                maxMatch = match;
                            }
                        }
                        // Later particles search only from this index onward, so they advance
                        // along the stroke; the same point can be chosen again.
                        lowerBound = choosedIndex;

                        // When no point is chosen, the stroke is dropped, and particles that were
                        // already moved keep their new positions.
                        if (choosedIndex < 0)
                        {
                            Debug.Log("Invalid Sketch.");
                            drawing = false;
                            drawnLine = null;
                            return;
                        }

                        // currPos holds the previous particle's pre-move position, so deltaPos is
                        // the original segment direction, which is then rotated by the rotation
                        // accumulated so far.
                        var deltaPos = (curCurr.transform.position - currPos);
                        var prevProj = currAccRot.RotateVector(deltaPos.normalized);

                        var targetProj = (targetLine[choosedIndex] - prevPos).normalized;

                        // The rotation that turns the current segment direction onto the stroke
                        // direction is composed into the running rotation for the rest of the
                        // chain.
                        var deltaQuat = QuaternionEx.QuaternionFromVectors(prevProj, targetProj);
                        currAccRot = (deltaQuat * currAccRot);
                        currPos = curCurr.transform.position;

                        // The particle's orientation gets the full accumulated rotation, while its
                        // predecessor gets only this step's rotation on top of its current one.
                        var currRot = currAccRot * QuaternionEx.Convert(curCurr.transform.rotation);
                        var prevRot = deltaQuat * QuaternionEx.Convert(curPrev.transform.rotation);

                        var newLoc = prevPos + currSeg * targetProj;
                        curCurr.transform.position = newLoc;
                        curCurr.transform.rotation = currRot.convert;

                        curPrev.transform.rotation = prevRot.convert;

                    }
                }
                // The stroke is cleared whether or not the rod was changed.
                drawing = false;
                drawnLine = null;
            }//modify

        }//OnSceneGUI

    }//class
}
