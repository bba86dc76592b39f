/*
 * Drives the garage's upgrade and tuning screens through their button handlers and checks the
 * database rows, K-point labels and car model that result. MainUI logs in with a car id and builds
 * the main screen by hand, with the stage, the car's parts and its K-point label. Upgrade and
 * Tuning attach a sub-screen to that screen inside Engine.Build and then step one frame. Upgrade
 * also loads the screen's data and draws its bars and buttons before any click. Each test runs in
 * English so labels compare against English text, and Dispose sets Korean again because the
 * language is static.
 */
using System;
using System.Collections;
using UnityEngine;
using Xunit;

public class GarageTests : IDisposable
{
	kRacingDB db;
	KLounge_MainUI main;

	public GarageTests()
	{
		Engine.Reset();
		ChangeLanguagePack.language = Language.ENG;
	}

	public void Dispose() { ChangeLanguagePack.language = Language.KOR; }

	static GameObject Make(string name, GameObject parent = null)
	{
		GameObject go = new GameObject(name);
		// A Unity object tests false when it is null, so passing no parent leaves the object at
		// the root.
		if (parent) go.transform.parent = parent.transform;
		return go;
	}
	static T Add<T>(string name, GameObject parent) where T : Component { return Make(name, parent).AddComponent<T>(); }

	/// <summary>
	/// Car and Kpoint read fresh rows every time, so an assertion sees what the last handler saved,
	/// not a cached copy.
	/// </summary>
	Hashtable Car() { return (Hashtable)db.GetSelectedCarInfo(main.m_CurSelectedCar, Session.UserId)[0]; }
	int Kpoint() { return (int)((Hashtable)db.GetUserInfo(Session.UserId)[0])["kpoint"]; }

	// The garage main screen: the car on the stage (aside while a sub-screen is open), the status bar.
	void MainUI(int carId)
	{
		// The car id passed in becomes the selected car: 5 for upgrades and 0 for tuning.
		db = Session.LogIn(carId).GetComponent<kRacingDB>();
		main = Make("MainUI").AddComponent<KLounge_MainUI>();
		GameObject stage = Make("Stage");
		main.m_Stage = stage.transform;
		// The stage starts at the aside position because a sub-screen is open. After the back
		// button it is expected at the origin.
		stage.transform.localPosition = main.m_StageAsidePos = new Vector3(5, 0, 0);
		main.m_CurParts = Add<CarParts>("Car", stage);
		GameObject body = Make("Body", main.m_CurParts.gameObject);
		// The tag lets the decal test find this DecalRenderer with FindWithTag.
		body.tag = "CarBody";
		body.AddComponent<DecalRenderer>().setDecal("none", new Texture());
		main.m_KpointLabel = Add<UILabel>("Kpoint", main.gameObject);
		// The mode starts at 1, and the upgrade back button is expected to bring it to 0.
		main.m_UIModeNum = 1;
	}

	KLounge_UpgradeUI Upgrade()
	{
		KLounge_UpgradeUI up = null;
		// The whole tree is wired inside Engine.Build, and one Engine.Step follows before the
		// screen's load calls run.
		Engine.Build(() =>
		{
			MainUI(5);
			up = Make("Upgrade").AddComponent<KLounge_UpgradeUI>();
			up.m_MainUI = main.gameObject;
			up.m_MainUIScript = main;
			up.m_UpgradeBtns = new GameObject[4];
			up.m_UpgradeBwSliders = new UISlider[4];
			up.m_UpgradeFwSliders = new UISlider[4];
			for (int i = 0; i < 4; i++)
			{
				GameObject b = up.m_UpgradeBtns[i] = Make("Btn" + i, up.gameObject);
				// Each button needs children with these exact names, because Next finds UpgradeNum
				// by name.
				Add<UISprite>("UpgradeNum", b); Add<UILabel>("Label", b); Make("SelectSprite", b); Make("CoinSprite", b);
				up.m_UpgradeBwSliders[i] = Add<UISlider>("Bw", b);
				up.m_UpgradeFwSliders[i] = Add<UISlider>("Fw", b);
			}
			up.m_TotalKpointLabel = Add<UILabel>("Total", up.gameObject);
			up.m_BarKpoint = Add<UILabel>("Bar", up.gameObject);
			up.m_CoinSprite = Add<UISprite>("Coin", up.gameObject);
			up.m_CompleteBtn = Make("Complete", up.gameObject);
			up.m_CancelBtn = Make("Cancel", up.gameObject);
			up.m_PopupBox = Make("Popup");
			Add<UILabel>("Label", up.m_PopupBox);
			// The popup starts hidden so the low-K-point test can see it appear.
			up.m_PopupBox.SetActiveRecursively(false);
		});
		Engine.Step();
		up.LoadInfoFromDB();
		up.SetUpgradeBars();
		up.SetUpgradeBtns();
		return up;
	}

	/// <summary>
	/// The sprite name carries the on or off state and a level number, for example
	/// "upgrade_number_off_1" before any click.
	/// </summary>
	static string Next(KLounge_UpgradeUI up, int i) { return up.m_UpgradeBtns[i].transform.Find("UpgradeNum").GetComponent<UISprite>().spriteName; }

	[Fact]
	public void UpgradeTwiceThenComplete()
	{
		KLounge_UpgradeUI up = Upgrade();
		Assert.Equal("upgrade_number_off_1", Next(up, 0));
		up.OnUpgradeBtnClick(0);
		up.OnUpgradeBtnClick(0);
		// Two speed steps on car 5 cost 1800 in total, and the button then shows level 3 as "on".
		Assert.Equal("1800", up.m_TotalKpointLabel.text);
		Assert.Equal("upgrade_number_on_3", Next(up, 0));
		Assert.True(up.m_CompleteBtn.active);
		up.OnCompleteBtnClick();
		Hashtable car = Car();
		// Speed rises to level 2 and 110, while handling stays at level 0 and 24.
		Assert.Equal(new object[] { 2, 110, 0, 24 }, new[] { car["upSpeedLevel"], car["speed"], car["upHandlingLevel"], car["handling"] });
		// Car 5 starts with 5000 K-points, and 5000 - 1800 leaves 3200.
		Assert.Equal(3200, Kpoint());
		Assert.Equal("3200", main.m_KpointLabel.text);
		// After completing, the pending mark turns back to "off", still at level 3.
		Assert.Equal("upgrade_number_off_3", Next(up, 0));
		Assert.False(up.m_CompleteBtn.active);
		up.OnBackBtnClick();
		// The back transition is animated, so half a second of game time lets the stage slide home
		// and the car turn.
		Engine.Run(0.5f);
		Assert.Equal(0, main.m_UIModeNum);
		Assert.Equal(Vector3.zero, main.m_Stage.localPosition);
		// The final argument 2 compares to two decimal places.
		Assert.Equal(270, main.m_CurParts.transform.localEulerAngles.y, 2);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void CancelDropsUpgradesAndTooFewKpointPopsUp()
	{
		KLounge_UpgradeUI up = Upgrade();
		up.OnUpgradeBtnClick(1);
		up.OnCancelBtnClick();
		Assert.Equal("upgrade_number_off_1", Next(up, 1));
		Assert.False(up.m_CompleteBtn.active);
		// Cancelling drops the pending handling step before anything is saved, so the level stays
		// 0 and the K-points stay 5000.
		Assert.Equal(new object[] { 0, 5000 }, new[] { Car()["upHandlingLevel"], Kpoint() });
		// With only 500 K-points the next handling step is refused. A popup shows and the button
		// stays at off_1.
		db.UpdateKPoint(Session.UserId, 500);
		up.OnCancelBtnClick();
		up.OnUpgradeBtnClick(1);
		Assert.True(up.m_PopupBox.active);
		Assert.Equal("Not enough K-points", up.m_PopupBox.transform.Find("Label").GetComponent<UILabel>().text);
		Assert.Equal("upgrade_number_off_1", Next(up, 1));
		Assert.Empty(Engine.Exceptions);
	}

	KLounge_TunningUI Tuning()
	{
		KLounge_TunningUI tu = null;
		Engine.Build(() =>
		{
			MainUI(0);
			tu = Make("Tunning").AddComponent<KLounge_TunningUI>();
			tu.m_MainUI = main.gameObject;
			tu.m_MainUIScript = main;
			tu.m_AvoidEventBox = Make("AvoidEventBox", tu.gameObject);
			tu.m_AvoidEventBox.active = false;
			tu.m_PartsLabel = new UILabel[4];
			for (int i = 0; i < 4; i++) tu.m_PartsLabel[i] = Add<UILabel>("Label", tu.gameObject);
			GameObject menu = Make("TopMenu", tu.gameObject);
			// The tab names must match the public field names exactly, because reflection sets
			// them. Their order gives the root indexes: 0 bumper, 1 wheel, 2 muffler, 3 spoiler, 4
			// colour, 5 decal.
			string[] tabs = "m_BumperBtn m_WheelBtn m_MufflerBtn m_SpoilerBtn m_ColorBtn m_DecalBtn".Split(' ');
			tu.m_ItemSlotRoots = new ItemSlotRoot[6];
			for (int t = 0; t < 6; t++)
			{
				GameObject tab = Make(tabs[t], menu);
				tab.AddComponent<TabButton>().m_ActiveMark = Make("On", tab);
				// GetField returns null when no public field has that name, so a renamed field
				// would throw here.
				typeof(KLounge_TunningUI).GetField(tabs[t]).SetValue(tu, tab);
				ItemSlotRoot root = tu.m_ItemSlotRoots[t] = Add<ItemSlotRoot>("Root", tu.gameObject);
				root.m_TunningUI = tu;
				root.m_CustomColorBtn = Make("SetColor", root.gameObject);
				ItemSlot slot = Add<ItemSlot>("Slot", root.gameObject);
				slot.m_Root = root;
				slot.m_NameLabel = Add<UILabel>("Name", slot.gameObject);
				slot.m_ClickedMark = Make("Clicked", slot.gameObject);
				slot.m_OwnedMark = Make("Owned", slot.gameObject);
				slot.m_EquippedMark = Make("Equipped", slot.gameObject);
				// With one slot per root, each page shows one item and each arrow moves by one
				// item.
				root.m_ItemSlots = new[] { slot };
				root.m_ItemSlotMaxNum = 1;
			}
		});
		Engine.Step();
		return tu;
	}

	[Fact]
	public void BuyEquipUnequipPagesAndDefaultDecal()
	{
		KLounge_TunningUI tu = Tuning();
		tu.OnBumperBtnClick();
		ItemSlot slot = tu.m_ItemSlotRoots[0].m_ItemSlots[0];
		Assert.True(tu.m_BumperBtn.transform.Find("On").gameObject.active);
		Assert.Equal(new[] { "Ranger", "" }, new[] { slot.m_NameLabel.text, tu.m_PartsLabel[0].text });
		tu.OnRightArrowBtnClick();
		// The avoid-event box blocks input while the page changes, and one frame later it is off
		// again.
		Assert.True(tu.m_AvoidEventBox.active);
		Engine.Step();
		Assert.Equal("Jasper", slot.m_NameLabel.text);
		Assert.False(tu.m_AvoidEventBox.active);
		tu.OnLeftArrowBtnClick();
		Engine.Step();
		Assert.Equal("Ranger", slot.m_NameLabel.text);
		// Pressing left on the first page stays on Ranger.
		tu.OnLeftArrowBtnClick();
		Engine.Step();
		Assert.Equal("Ranger", slot.m_NameLabel.text);
		slot.OnClick();
		// An item that is selected but not owned shows as "name : price". Once bought, the label
		// changes to "Bumper: Ranger".
		Assert.Equal("Ranger : 300", tu.m_PartsLabel[0].text);
		// Not owned yet: no equip.
		tu.OnEquipItemBtnClick();
		Assert.Equal(-1, Car()["p_bumperID"]);
		tu.OnBuyItemBtnClick();
		// Car 0 starts with 5000 K-points, and the 300 bumper leaves 4700.
		Assert.Equal(4700, Kpoint());
		Assert.Equal("4700", main.m_KpointLabel.text);
		Assert.Equal("Bumper: Ranger", tu.m_PartsLabel[0].text);
		Assert.True(slot.m_OwnedMark.active);
		tu.OnEquipItemBtnClick();
		// Equipping writes id 101 both to the database row and to slot 0 of the car model.
		Assert.Equal(new object[] { 101, 101 }, new[] { Car()["p_bumperID"], main.m_CurParts.m_Parts[0] });
		Assert.True(slot.m_EquippedMark.active);
		tu.OnUnEquipItemBtnClick();
		Assert.Equal(new object[] { -1, -1 }, new[] { Car()["p_bumperID"], main.m_CurParts.m_Parts[0] });
		Assert.Equal("", tu.m_PartsLabel[0].text);
		Assert.False(slot.m_EquippedMark.active);
		// A clicked part is tried on the car; the next category puts the saved parts back.
		slot.OnClick();
		// Clicking a slot puts the part on the model without saving it. Switching category then
		// restores the saved -1.
		Assert.Equal(101, main.m_CurParts.m_Parts[0]);
		tu.OnDecalBtnClick();
		Assert.Equal(-1, main.m_CurParts.m_Parts[0]);
		Assert.False(tu.m_BumperBtn.transform.Find("On").gameObject.active);
		ItemSlot decal = tu.m_ItemSlotRoots[5].m_ItemSlots[0];
		Assert.Equal("Champions", decal.m_NameLabel.text);
		decal.OnClick();
		tu.OnBuyItemBtnClick();
		tu.OnEquipItemBtnClick();
		// The decal costs 800, and 4700 - 800 leaves 3900.
		Assert.Equal(new object[] { 501, 3900 }, new[] { Car()["p_decalID"], Kpoint() });
		tu.OnDefaultDecalBtnClick();
		DecalRenderer renderer = GameObject.FindWithTag("CarBody").GetComponent<DecalRenderer>();
		// The default decal clears the renderer's name and texture, the saved decal id and the
		// part label.
		Assert.Equal(new object[] { "", null, -1, "" }, new object[] { renderer.m_DecalName, renderer.m_DecalTexture, Car()["p_decalID"], tu.m_PartsLabel[0].text });
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TooFewKpointBuysNothing()
	{
		KLounge_TunningUI tu = Tuning();
		// With 100 K-points the first wheel cannot be bought. The refusal shows in the PopupInfo
		// dialog, and id 21 stays unowned.
		db.UpdateKPoint(Session.UserId, 100);
		tu.OnWheelBtnClick();
		tu.m_ItemSlotRoots[1].m_ItemSlots[0].OnClick();
		tu.OnBuyItemBtnClick();
		Assert.Equal("Not enough K-points", GameObject.Find("PopupInfo").GetComponent<PopupUIYN>().m_Label1.text);
		Assert.False(db.HasPart(Session.UserId, 21));
		Assert.Equal(100, Kpoint());
	}

	[Fact]
	public void CustomAndDefaultColour()
	{
		KLounge_TunningUI tu = Tuning();
		ItemSlotRoot color = tu.m_ItemSlotRoots[4];
		tu.OnColorBtnClick();
		// The mode is set to 2 by hand, and after the back button during mixing it is expected to
		// stay 2.
		main.m_UIModeNum = 2;
		// Hue 0 with full saturation and brightness gives red, "1 0 0". Hue 0.5 gives cyan, "0 1
		// 1".
		tu.OnHSBSliderDrag(0, 1, 1);
		Assert.Equal("1 0 0", main.m_CurParts.m_CustomColor);
		Assert.True(color.m_CustomColorBtn.active);
		tu.OnSetCustomColorBtnClick();
		Assert.Equal("1 0 0", Car()["carColor"]);
		Assert.False(color.m_CustomColorBtn.active);
		// Back while mixing drops the mix and stays on the screen.
		tu.OnHSBSliderDrag(0.5f, 1, 1);
		Assert.Equal("0 1 1", main.m_CurParts.m_CustomColor);
		tu.OnBackBtnClick();
		// The mix reverts to the saved red and the set-colour button hides. The part label reads
		// the default colour's name.
		Assert.Equal(new object[] { "1 0 0", false, 2, "Default colour" }, new object[] { main.m_CurParts.m_CustomColor, color.m_CustomColorBtn.active, main.m_UIModeNum, tu.m_PartsLabel[0].text });
		tu.OnDefaultCustomColorBtnClick();
		// The default custom colour is white, "1 1 1".
		Assert.Equal("1 1 1", main.m_CurParts.m_CustomColor);
		color.m_ItemSlots[0].OnClick();
		tu.OnBuyItemBtnClick();
		tu.OnEquipItemBtnClick();
		Assert.Equal(401, Car()["p_colorID"]);
		tu.OnDefaultColorBtnClick();
		// The default colour clears the part id and writes white as the car colour.
		Assert.Equal(new object[] { -1, "1 1 1" }, new[] { Car()["p_colorID"], Car()["carColor"] });
		Assert.Empty(Engine.Exceptions);
	}
}
