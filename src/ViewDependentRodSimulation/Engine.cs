/*
 * Steps a position-based simulation of the BaseObject components on this object's direct children,
 * running one step per physics tick, and draws a button that toggles switchOff. Each step runs one
 * phase on all objects before the next phase starts. The order in SimulateStep therefore fixes
 * when forces, velocities, predicted positions and constraints are seen.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ViewDependentRodSimulation {
	public class Engine : MonoBehaviour {
		private float deltaTime;
		public float gravity = -2;
		public int stiffness = 4;
		
		private List<BaseObject> objects;
		
		 
		public bool switchOff = false;
		public virtual void OnGUI () {
			GUIStyle guiStyle = new GUIStyle();
			guiStyle.fontSize = 20;
			guiStyle.padding = new RectOffset(0,0,0,0);
			// The area is placed in screen pixels at a fixed spot, so the toggle does not move
			// with the window size.
			GUILayout.BeginArea (new Rect(10f, 30f, 700.0f, 300.0f),guiStyle);
			
			if(switchOff){
			GUILayout.Label ("View-Dependent Control: OFF",guiStyle);
			if(GUILayout.Button("SWITCH", GUILayout.Width(120))){
				switchOff=false;
				
			}
			
			}
			else{
				GUILayout.Label ("View-Dependent Control: ON",guiStyle);
				if(GUILayout.Button("SWITCH", GUILayout.Width(120))){
				switchOff=true;
				
			 }
			}
			
			
			
			
			GUILayout.EndArea ();
		}

		void Start(){
			// The step length is read once at Start, so later changes to the fixed timestep never
			// reach the objects.
			deltaTime = Time.fixedDeltaTime;
			objects = new List<BaseObject>();
			
			// Only direct children are scanned, in sibling order, and children without a
			// BaseObject are skipped.
			int C = transform.GetChildCount();
			for( int i = 0 ; i < C ; i++)
			{
				Transform child = transform.GetChild(i);
				var component = child.GetComponent<BaseObject>();
				if( component != null ){
					objects.Add(component);
				}
				
			}
			
		}
		
		void FixedUpdate(){
			SimulateStep(deltaTime);
			// FinalizeUpdate runs once per tick, after the whole step and never inside it.
			FinalizeUpdate();
		}
	

		void SimulateStep( float dt ){
			
			CalculateForces(dt);
			CalculateVelocities(dt);
			DampVelocities(dt);
			CalculateEstimatedPositions(dt);
			GenerateCollisionConstraints(dt);
			// The stiffness field is passed unchanged to every object's projection.
			ProjectConstraints(dt,stiffness);
			ApplyEstimatedPositions(dt);
			CorrectVelocities(dt);
			
		}
		void CalculateForces( float dt ){
			foreach( BaseObject ob in objects ){
				ob.CalculateForces( dt );
			}
			
		}
		void CalculateVelocities( float dt ){
			foreach( BaseObject ob in objects ){
				ob.CalculateVelocities( dt );
			}
			
		}	
		void DampVelocities( float dt ){
			foreach( BaseObject ob in objects ){
				ob.DampVelocities( dt );
			}
			
		}	
		void CalculateEstimatedPositions( float dt ){
			foreach( BaseObject ob in objects ){
				ob.CalculateEstimatedPositions( dt );
			}
			
		}	
		void GenerateCollisionConstraints( float dt ){

		}
		
		void ProjectConstraints( float dt, int stiffness ){
			foreach( BaseObject ob in objects ){
				ob.ProjectConstraints( dt, stiffness );
			}
			
		}
		
		void ApplyEstimatedPositions( float dt ){
			foreach( BaseObject ob in objects ){
				ob.ApplyEstimatedPositions( dt );
			}
			
		}
		void CorrectVelocities( float dt ){
			foreach( BaseObject ob in objects ){
				ob.CorrectVelocities( dt );
			}
			
		}
		void FinalizeUpdate( ){
			foreach( BaseObject ob in objects ){
				ob.FinalizeUpdate( );
			}
			
		}		
	}
}
