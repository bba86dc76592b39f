/*
 * Checks the track triggers against a bare car that Car() builds: a root with CarGameLogic of a
 * given type and CarControl, and a "Player"-tagged collider under Body. The constructor resets the
 * engine and adds a main camera with CameraControl, which the mirror zone switches. SMAIProbe
 * records when each PassNodeSM call arrives before passing it on, so the junction test can check
 * repeat timing.
 */
using System.Collections;
using UnityEngine;
using Xunit;

// Counts the node passes that NodePointSM sends, with the time of each.
public class SMAIProbe : CarExternalInputSMAI
{
	public ArrayList m_Passes = new ArrayList();
	/// <summary>
	/// Time.time is logged before the base call, so each entry is the moment the node reported the
	/// pass.
	/// </summary>
	public override void PassNodeSM(int nodeNo, int nodeType) { m_Passes.Add(Time.time); base.PassNodeSM(nodeNo, nodeType); }
}

public class TriggerTests
{
	CameraControl cam;

	public TriggerTests()
	{
		Engine.Reset();
		GameObject go = new GameObject("Main Camera") { tag = "MainCamera" };
		go.AddComponent<Camera>();
		cam = go.AddComponent<CameraControl>();
	}

	// A car as the track sees it: the tagged collider two levels below the car root.
	static Collider Car(int type, out GameObject car)
	{
		car = new GameObject("Car");
		// Type 0 makes the player's car and type 2 an AI car.
		car.AddComponent<CarGameLogic>().m_Type = type;
		car.AddComponent<CarControl>();
		GameObject body = new GameObject("Body"), col = new GameObject("Collider") { tag = "Player" };
		body.transform.parent = car.transform;
		col.transform.parent = body.transform;
		return col.AddComponent<Collider>();
	}

	[Theory]
	[InlineData(0, 2)]
	[InlineData(2, 0)]
	public void MirrorZoneTurnsThePlayersMirrorOnForThreeSeconds(int carType, int mode)
	{
		MirrorZone zone = new GameObject("Mirror").AddComponent<MirrorZone>();
		zone.mirrorType = 2;
		GameObject car;
		Collider col = Car(carType, out car);
		car.GetComponent<CarControl>().RotaterAniStarted = true;
		// The player's car (type 0) gets the zone's mirrorType 2 for three seconds. An AI car
		// (type 2) leaves the camera at 0. Exit stops the rotater animation.
		zone.SendMessage("OnTriggerEnter", col);
		Engine.Run(2.9f);
		Assert.Equal(mode, cam.m_MirrorMode);
		Engine.Run(0.2f);
		Assert.Equal(0, cam.m_MirrorMode);
		zone.SendMessage("OnTriggerExit", col);
		Assert.False(car.GetComponent<CarControl>().RotaterAniStarted);
		Assert.Empty(Engine.Exceptions);
	}

	[Theory]
	[InlineData(2, false, false, 4, true)]
	[InlineData(2, true, false, 4, false)]
	[InlineData(2, true, true, 0, true)]
	[InlineData(0, true, false, 7, true)]
	public void NodePointLeadsAnAICar(int carType, bool endNode, bool freeRun, int target, bool driving)
	{
		NodePoint node = new GameObject("Node").AddComponent<NodePoint>();
		node.leftNode = 9; node.thruNode = 4; node.isEndNode = endNode;
		GameObject car;
		Collider col = Car(carType, out car);
		CarExternalInputAI ai = car.AddComponent<CarExternalInputAI>();
		// GameStart sets the car driving, and target 7 shows whether the node changed it.
		ai.GameStart();
		ai.m_TargetNode = 7;
		if (freeRun) ai.StartFreeRun(null);
		// An AI car at a normal node heads for thruNode 4 and drives on. At an end node it stops.
		// In free run at an end node it gets target 0 and keeps driving. The player's car keeps
		// target 7.
		node.SendMessage("OnTriggerEnter", col);
		Assert.Equal(target, ai.m_TargetNode);
		Assert.Equal(driving, ai.m_Drive);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void NodePointSMPassesJunctionsRepeatsAStayAndSetsTheFlipPosition()
	{
		GameObject car, player;
		Collider col = Car(2, out car), playerCol = Car(0, out player);
		SMAIProbe ai = car.AddComponent<SMAIProbe>();
		NodePointSM node = new GameObject("Node3").AddComponent<NodePointSM>();
		// An empty fromNode list means any arrival counts. Node 3 leads the car to node 4.
		node.nodeNo = 3; node.fromNode = new int[0];
		NodePointSM junction = new GameObject("Node4").AddComponent<NodePointSM>();
		// A car arriving from node 3, the second fromNode, is sent to the second toNode, 20.
		junction.nodeNo = 4; junction.fromNode = new[] { 2, 3 }; junction.toNode = new[] { 10, 20 };
		junction.transform.position = new Vector3(5, 0, 1);
		Engine.Step();
		node.SendMessage("OnTriggerEnter", col);
		Assert.Equal(4, ai.m_TargetNode);
		junction.SendMessage("OnTriggerEnter", col);
		Assert.Equal(20, ai.m_TargetNode);
		// Every car passing the junction takes its position as the flip position.
		junction.SendMessage("OnTriggerEnter", playerCol);
		Assert.Equal(new Vector3(5, 0, 1), player.GetComponent<CarControl>().m_FlipCarPosition);
		Assert.Equal(new Vector3(5, 0, 1), car.GetComponent<CarControl>().m_FlipCarPosition);
		// Staying inside: the first repeat 2 s after entering, then one a second.
		float entered = Time.time;
		for (int i = 0; i < 200; i++) { Engine.Step(); junction.SendMessage("OnTriggerStay", col); junction.SendMessage("OnTriggerStay", playerCol); }
		// Two passes come from the entries. Staying adds one 2 s after entering and one a second
		// later, and the player's stays add none to the AI car.
		Assert.Equal(4, ai.m_Passes.Count);
		Assert.InRange((float)ai.m_Passes[2] - entered, 2f, 2.05f);
		Assert.InRange((float)ai.m_Passes[3] - (float)ai.m_Passes[2], 1f, 1.05f);
		Assert.Equal(20, ai.m_TargetNode);
		Assert.Empty(Engine.Exceptions);
	}
}
