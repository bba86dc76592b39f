/*
 * Drives the minimap, the five-slot main menu wheel, the masked sprite and the game-time timers
 * through the test engine, then asserts what each leaves in the scene. Each test opens with
 * Engine.Reset so objects, log and exceptions from earlier tests do not carry over. The minimap
 * objects are made inside Engine.Build and only placed afterwards, so the asserted positions are
 * those after frames have run on the placed objects. The wheel helper lays out its own slots, and
 * the timer test sets Time.timeScale directly.
 */
using UnityEngine;
using Xunit;

// Minimap, main menu wheel, masked sprite, and the timer rules they rest on.
public class MenuMapTests
{
	/// <summary>
	/// Makes a named object under parent when one is given; a null parent leaves it at the scene
	/// root.
	/// </summary>
	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		return go;
	}

	[Fact]
	public void MiniMapFollowsTheTargetAndPinsFarAnswersToTheRadarEdge()
	{
		Engine.Reset();
		MiniMap map = null;
		GameObject car = null, other = null, answer = null;
		Engine.Build(() =>
		{
			GameObject ui = Child(Child(null, "MapRoot"), "MinimapUI");
			map = Child(null, "MiniMap").AddComponent<MiniMap>();
			map.m_MinimapCamera = Child(null, "MapCamera").AddComponent<Camera>();
			map.m_MinimapUI = ui;
			map.m_Target = car = Child(null, "Car");
			other = Child(null, "Rival");
			answer = Child(null, "Gate");
		});
		car.transform.position = new Vector3(10, 0, 4);
		car.transform.rotation = Quaternion.Euler(0, 30, 0);
		other.transform.position = new Vector3(-2, 0, 6);
		answer.transform.position = new Vector3(1000, 0, 4);
		// The rival and answer are added between two steps, so the second frame runs with both
		// markers registered.
		Engine.Step();
		map.AddOtherCar(other);
		map.AddCurrectAnswer(answer);
		Engine.Step();

		// The expected position is the car's world x and z scaled by 2.5: 10 gives 25 and 4 gives
		// 10; the rival's (-2, 6) gives (-5, 15) in the same way.
		Assert.Equal(new Vector3(25, 10, 0), map.transform.position);
		// A yaw of 30 degrees shows as a z roll of 330, the map turned the other way from the car.
		Assert.Equal(330f, map.transform.rotation.eulerAngles.z, 2);
		Assert.Equal(new Vector3(-5, 15, 0), ((GameObject)map.m_OtherTextures[0]).transform.position);
		// The answer lies far to the right: its marker stands where the line to it leaves the radar
		// square, 90 units (at 800 pixels high) from the centre along the turned map's axes.
		Vector3 marker = ((GameObject)map.m_AnswerTextures[0]).transform.position;
		Assert.Equal(10f, marker.y, 2);
		// With the map turned 30 degrees, the horizontal line meets the square's edge at 90 / cos
		// 30° ≈ 103.92 from the centre, so x ≈ 128.92; only one decimal place is compared.
		Assert.Equal(25f + 90f / (float)System.Math.Cos(System.Math.PI / 6), marker.x, 1);
		Assert.Empty(Engine.Exceptions);

		map.SetActiveAnswer(answer, false);
		Assert.False(((GameObject)map.m_AnswerTextures[0]).active);
		GameObject texture = (GameObject)map.m_AnswerTextures[0];
		map.ClearAnswer();
		// Unity's overloaded == reports a destroyed object as null, so this checks that
		// ClearAnswer destroyed the marker and did not only drop it from the list.
		Assert.True(texture == null);
		Assert.Empty(map.m_Answers);
	}

	[Fact]
	public void LineIntersectionMovesTheObjectOnlyWhenTheSegmentsCross()
	{
		Engine.Reset();
		GameObject marker = new GameObject("Marker");
		// The segment along y 10 and the one along x 5 cross at (5, 10), which becomes the
		// marker's position with z 0.
		Assert.True(MiniMap.LineIntersection(new Vector2(0, 10), new Vector2(10, 10), new Vector2(5, 0), new Vector2(5, 20), marker));
		Assert.Equal(new Vector3(5, 10, 0), marker.transform.position);
		// This vertical segment ends at y 8, short of y 10, and the next pair is parallel, so both
		// return false and the marker keeps (5, 10).
		Assert.False(MiniMap.LineIntersection(new Vector2(0, 10), new Vector2(10, 10), new Vector2(5, 0), new Vector2(5, 8), marker));
		Assert.False(MiniMap.LineIntersection(new Vector2(0, 10), new Vector2(10, 10), new Vector2(0, 12), new Vector2(10, 12), marker));
		Assert.Equal(new Vector3(5, 10, 0), marker.transform.position);
	}

	/// <summary>
	/// Builds five slots, each with a button whose Face child holds the Button and an unlit
	/// highlight sprite; the caller's array receives those Button components.
	/// </summary>
	static MainButtons Wheel(Button[] buttons)
	{
		MainButtons wheel = new GameObject("MainButtons").AddComponent<MainButtons>();
		wheel.m_Buttons = new GameObject[5];
		wheel.m_ButtonPos = new GameObject[5];
		for (int i = 0; i < 5; i++)
		{
			wheel.m_ButtonPos[i] = Child(null, "Pos" + i);
			// Slot heights are 116, 58, 0, -58 and -116, so slot 2 is the centre and the slots are
			// 58 apart.
			wheel.m_ButtonPos[i].transform.position = new Vector3(0, 116 - 58 * i, 0);
			wheel.m_Buttons[i] = Child(null, "Button" + i);
			buttons[i] = Child(wheel.m_Buttons[i], "Face").AddComponent<Button>();
			buttons[i].m_Highlight = Child(buttons[i].gameObject, "Light");
			buttons[i].m_Highlight.AddComponent<UISprite>().enabled = false;
		}
		wheel.ShowAllButtons();
		return wheel;
	}

	[Fact]
	public void MainWheelSlidesThenRotatesAndLightsTheCentreButton()
	{
		Engine.Reset();
		Button[] buttons = new Button[5];
		MainButtons wheel = Wheel(buttons);

		// A move of 29, half a slot, lifts each button: button 1 from 58 to 87 and button 4 from
		// -116 to -87, while button 0, which would stand at 145, is inactive.
		wheel.Move(29);
		Assert.Equal(87f, wheel.m_Buttons[1].transform.position.y, 3);
		Assert.Equal(-87f, wheel.m_Buttons[4].transform.position.y, 3);
		Assert.False(wheel.m_Buttons[0].active);

		// A further 60 makes 89, more than one slot: the array turns so the first button's object
		// becomes the last entry and is shown again, and button 3 takes the centre at y 0 as the
		// only lit one.
		wheel.Move(60);
		Assert.Same(buttons[3].gameObject, wheel.GetMainSelectedBtn());
		Assert.True(buttons[3].m_IsOn);
		Assert.Single(buttons, b => b.m_Highlight.active && b.m_Highlight.GetComponent<UISprite>().enabled);
		Assert.Same(buttons[0].transform.parent.gameObject, wheel.m_Buttons[4]);
		Assert.True(wheel.m_Buttons[4].active);
		Assert.Equal(0f, wheel.m_Buttons[2].transform.position.y, 3);

		// Moving back 60 puts button 2 in the centre again and switches button 3 off.
		wheel.Move(-60);
		Assert.Same(buttons[2].gameObject, wheel.GetMainSelectedBtn());
		Assert.True(buttons[2].m_IsOn);
		Assert.False(buttons[3].m_IsOn);
	}

	[Fact]
	public void MaskedObjectStacksItsLayersAndKeepsUnnamedSprites()
	{
		Engine.Reset();
		MaskedObject masked = null;
		UISprite[] sprites = new UISprite[3];
		Engine.Build(() =>
		{
			masked = new GameObject("Masked").AddComponent<MaskedObject>();
			GameObject[] layers = new GameObject[3];
			for (int i = 0; i < 3; i++)
			{
				layers[i] = Child(masked.gameObject, "Layer" + i);
				sprites[i] = layers[i].AddComponent<UISprite>();
				sprites[i].spriteName = "prefab" + i;
			}
			layers[0].transform.localPosition = new Vector3(1, 2, 3);
			masked.m_GameObject = layers[0];
			masked.m_EffectObject = layers[1];
			masked.m_MaskObject = layers[2];
			masked.m_GameObjectName = "car";
			masked.m_MaskObjectName = "mask";
		});
		Engine.Step();
		// The effect layer is set 5 and the mask 10 below the game layer's z of 3, keeping its x
		// and y.
		Assert.Equal(new Vector3(1, 2, -2), masked.m_EffectObject.transform.localPosition);
		Assert.Equal(new Vector3(1, 2, -7), masked.m_MaskObject.transform.localPosition);
		// No name is set for the effect layer, so its sprite keeps prefab1 while the other two
		// take car and mask.
		Assert.Equal(new[] { "car", "prefab1", "mask" }, new[] { sprites[0].spriteName, sprites[1].spriteName, sprites[2].spriteName });
	}

	/// <summary>
	/// Records each message it receives, in order, so the check can see which callback fired, with
	/// what argument and how often.
	/// </summary>
	public class Receiver : MonoBehaviour
	{
		public System.Collections.Generic.List<object> m_Calls = new System.Collections.Generic.List<object>();
		public void Fire(object param) { m_Calls.Add(param); }
		public void Ping() { m_Calls.Add("ping"); }
	}

	[Fact]
	public void TimersFireOnceAfterTheirDelayInGameTime()
	{
		Engine.Reset();
		Receiver receiver = new GameObject("Receiver").AddComponent<Receiver>();
		// Fire is due after 1 second with 7 as its argument, Ping after 0.5 seconds with no
		// argument.
		SMTimer timer = SMUtil.MakeTimer(receiver.gameObject, 1.0f, "Fire", 7);
		SMUtil.Callback(receiver.gameObject, 0.5f, "Ping");
		Engine.Run(0.45f);
		Assert.Empty(receiver.m_Calls);
		// With timeScale 0, two seconds pass with no game time, so neither callback fires.
		Time.timeScale = 0;
		Engine.Run(2);
		Assert.Empty(receiver.m_Calls);
		Time.timeScale = 1;
		// 0.45 + 0.6 = 1.05 game seconds passes both delays, and Ping, due first, is recorded
		// first.
		Engine.Run(0.6f);
		Assert.Equal(new object[] { "ping", 7 }, receiver.m_Calls);
		// The timer compares equal to null once it fires, so it has been destroyed, and two more
		// seconds add no further calls.
		Assert.True(timer == null);
		Engine.Run(2);
		Assert.Equal(2, receiver.m_Calls.Count);

		// A zero delay to a method the receiver lacks fires on the next step and logs the error.
		SMUtil.Callback(receiver.gameObject, 0, "Missing");
		Engine.Step();
		Assert.Contains("Error: SendMessage Missing has no receiver!", Engine.Log);
	}
}
