using UnityEngine;

[System.Serializable]
public class CarExternalInputAI : MonoBehaviour {

	public GameObject m_AICarObj;
	public SpeedGameMain speedGameMain;
	public Transform[] Nodes;

	public virtual void SetNodes(Transform[] nodes)
	{
		Nodes = nodes;
	}

	public virtual void GameStart()
	{
	}

	public virtual void StartFreeRun(Transform[] nodes)
	{
	}

	public virtual void PassNode(int leftNode, int thruNode, int rightNode)
	{
	}

	public virtual void Arrived()
	{
	}
}
