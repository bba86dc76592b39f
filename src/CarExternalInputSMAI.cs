using UnityEngine;

/// <summary>
/// Drives a car of the smart mode by node numbers: on to the next number, or at a junction to the
/// link listed for the node it came from.
/// </summary>
[System.Serializable]
public class CarExternalInputSMAI : MonoBehaviour {

	public int m_NodeNo = -1;
	public int m_PrevNode = -1;
	public int m_NodeType;
	public int m_TargetNode = -1;

	// Sent again while the car stays on the node; only a new node moves the target on.
	public virtual void PassNodeSM(int nodeNo, int nodeType)
	{
		m_NodeType = nodeType;
		if(nodeNo == m_NodeNo)
			return;
		m_PrevNode = m_NodeNo;
		m_NodeNo = nodeNo;
		m_TargetNode = nodeNo + 1;
	}

	public virtual void PassNodeSM2(int nodeNo, int nodeType, int[] fromNode, int[] toNode)
	{
		for(int i = 0; i < fromNode.Length; i++)
			if(fromNode[i] == m_PrevNode)
				m_TargetNode = toNode[i];
	}
}
