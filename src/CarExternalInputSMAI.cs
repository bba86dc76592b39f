using UnityEngine;

[System.Serializable]
public class CarExternalInputSMAI : MonoBehaviour {

	public virtual void PassNodeSM(int nodeNo, int nodeType)
	{
	}

	public virtual void PassNodeSM2(int nodeNo, int nodeType, int[] fromNode, int[] toNode)
	{
	}
}
