/*
 * Trigger waypoint for AI cars. When a collider tagged Player enters, it reads CarGameLogic from
 * the collider's grandparent. For cars whose m_Type is 2 it passes this node's left, through and
 * right neighbour indices to CarExternalInputAI. It also calls Arrived when the node is flagged as
 * an end node.
 */
using UnityEngine;
using System;

[Serializable]
public class NodePoint : MonoBehaviour {
	
	public int nodeNo = -1;
	public int leftNode = -1;
	public int thruNode = -1;
	public int rightNode = -1;
	public int preLNode = -1;
	public int preTNode = -1;
	public int preRNode = -1;
	
	public bool isEndNode;
	int maxNode = 200;
	
	// Use this for initialization
	public virtual   void Start() {
	}
	
	public virtual   void OnTriggerEnter( Collider other  ){	
	    
		if (other.CompareTag ("Player")) {
			
			CarGameLogic playerCar = other.transform.parent.transform.parent.gameObject.GetComponent(typeof(CarGameLogic)) as CarGameLogic;
			//AI	
			if(playerCar.m_Type==2){
				CarExternalInputAI carAI = other.transform.parent.transform.parent.gameObject.GetComponent(typeof(CarExternalInputAI)) as CarExternalInputAI;
				
				if(carAI != null) { 
				
					
					carAI.PassNode(leftNode, thruNode, rightNode);
					
					if(isEndNode) {
						carAI.Arrived();
					}
				
				}
				
			}
			
		}
	  
	}
	
	public virtual   void Main(){}
}
