using UnityEngine;

/// <summary>
/// A car and its progress in the race, for SpeedGameMain's race order.
/// </summary>
public class CompareRank {
	public GameObject car;
	public int lap;
	public float progress;

	// Lap from the car's logic; progress is the node a car passed last plus the part of the way to
	// the next one (node 0 stands on the lap line, so a car before the line counts as lap's end).
	public virtual void UpdateProgress(Transform[] nodes)
	{
		lap = (car.GetComponent(typeof(CarGameLogic)) as CarGameLogic).lapcount;
		if(nodes.Length == 0)
			return;
		Vector3 pos = car.transform.position;
		int count = nodes.Length;
		int near = 0;
		for(int i = 1; i < count; i++)
			if(Vector3.Distance(pos, nodes[i].position) < Vector3.Distance(pos, nodes[near].position))
				near = i;
		int prev = (near + count - 1) % count;
		int from = Vector3.Distance(pos, nodes[prev].position) < Vector3.Distance(pos, nodes[(near + 1) % count].position) ? prev : near;
		float a = Vector3.Distance(pos, nodes[from].position);
		float b = Vector3.Distance(pos, nodes[(from + 1) % count].position);
		progress = from + a / (a + b);
	}

	// More laps first, then further on the lap; two cars past the last lap keep their order.
	public virtual bool IsAhead(CompareRank other, int maxLap)
	{
		if(lap != other.lap)
			return lap > other.lap;
		return lap < maxLap && progress > other.progress;
	}
}
