/*
 * Waypoint trigger that reports AI cars passing it and stores its own position on any
 * Player-tagged car. On entry, cars with m_Type 2 get PassNodeSM, and junction nodes also get
 * PassNodeSM2 with the fromNode and toNode lists. The entering AI car is then remembered and a
 * two-second delay starts. While that same car stays inside, OnTriggerStay sends PassNodeSM again
 * at most once per second after the delay.
 */
using UnityEngine;
using System;

[Serializable]
public class NodePointSM : MonoBehaviour {
	
	public int nodeNo =-1;
	public int nodeType=1;
	public int[]    fromNode;
	public int[]    toNode;
	
	private  float stayTime;
	private  CarGameLogic gameLogic;
	private  bool stayFlag;
	private  bool junctionNodeFlag;
	
	// Use this for initialization
	public virtual   void Start() {
		// Only a non-empty fromNode makes this a junction. The flag is fixed here in Start, so
		// changing fromNode later has no effect on it.
		if(fromNode.Length > 0)
			junctionNodeFlag = true;
		
	
	}
	
	
	public virtual   void OnTriggerEnter( Collider other ){	
      	if (other.CompareTag ("Player")) {
		    CarGameLogic gameLogic = other.transform.parent.transform.parent.gameObject.GetComponent(typeof(CarGameLogic)) as CarGameLogic;
      		CarExternalInputSMAI carAI;			
	        //AI	
            if(gameLogic.m_Type==2){
                carAI = other.transform.parent.transform.parent.gameObject.GetComponent(typeof(CarExternalInputSMAI)) as CarExternalInputSMAI;
                if(carAI != null) { 
		           
		           carAI.PassNodeSM(nodeNo, nodeType);
		             
		            if(junctionNodeFlag ) {
					
					   carAI.PassNodeSM2(nodeNo, nodeType, fromNode,toNode);
					}
					
					// Only the most recent AI car to enter is tracked. A second AI car entering
					// replaces the first for stay reporting and restarts the delay.
					this.gameLogic = gameLogic;  // AI only 
					// Example: entering at Time.time 10.0 sets stayTime to 12.0. The first stay
					// report then comes after 12.0, and each report pushes the next one a second
					// later.
					stayTime = Time.time+2.0f;
					stayFlag = true;
			   }
			}
			
			// This runs for every Player-tagged car, AI or not. It writes this node's position
			// into the car's m_FlipCarPosition.
			CarControl   localControl = other.transform.parent.transform.parent.gameObject.GetComponent(typeof(CarControl)) as CarControl;
			localControl.m_FlipCarPosition =  gameObject.transform.position;
			
		} 
	  
	}
	
    public virtual   void OnTriggerStay( Collider other ){
   		
      	if (other.CompareTag ("Player")) {
		    CarGameLogic gameLogic = other.transform.parent.transform.parent.gameObject.GetComponent(typeof(CarGameLogic)) as CarGameLogic;
	        // Only the car remembered on entry passes this check, so other cars staying in the
	        // trigger are ignored.
	        if(this.gameLogic ==gameLogic) { //ai  	
		       if( stayTime < Time.time ) { 
				   stayTime = Time.time+1.0f;
	 	  		   CarExternalInputSMAI carAI = other.transform.parent.transform.parent.gameObject.GetComponent(typeof(CarExternalInputSMAI)) as CarExternalInputSMAI;
				   if(carAI != null) { 
				      carAI.PassNodeSM(nodeNo, nodeType);
			       }
			    }
			    
		    }
		} 
		
    }
	
	public virtual   void Main(){}
}
