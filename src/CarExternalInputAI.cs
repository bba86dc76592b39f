using UnityEngine;

/// <summary>
/// Drives a car by the track's nodes: m_TargetNode is the node it heads for, m_Drive whether it
/// drives at all.
/// </summary>
[System.Serializable]
public class CarExternalInputAI : MonoBehaviour {

	public GameObject m_AICarObj;
	public SpeedGameMain speedGameMain;
	public Transform[] Nodes;
	public int m_TargetNode;
	public bool m_Drive;
	public bool m_FreeRun;

	public virtual void SetNodes(Transform[] nodes)
	{
		Nodes = nodes;
	}

	public virtual void GameStart()
	{
		m_TargetNode = 0;
		m_Drive = true;
	}

	// After the finish the car keeps going: an end node sends it round the nodes again.
	public virtual void StartFreeRun(Transform[] nodes)
	{
		SetNodes(nodes);
		m_FreeRun = true;
		m_Drive = true;
	}

	// The node's links: straight on where the road goes on, else left, else right.
	public virtual void PassNode(int leftNode, int thruNode, int rightNode)
	{
		if(thruNode >= 0)
			m_TargetNode = thruNode;
		else if(leftNode >= 0)
			m_TargetNode = leftNode;
		else if(rightNode >= 0)
			m_TargetNode = rightNode;
	}

	public virtual void Arrived()
	{
		if(m_FreeRun)
			m_TargetNode = 0;
		else
			m_Drive = false;
	}
}
