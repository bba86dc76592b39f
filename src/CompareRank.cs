using UnityEngine;

/// <summary>
/// A car and its progress in the race, for SpeedGameMain's race order.
/// </summary>
public class CompareRank {
	public GameObject car;
	public int lap;
	public float progress;
}
