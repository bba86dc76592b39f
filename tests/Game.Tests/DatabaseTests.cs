/*
 * Checks the racing database component against the data it starts with: the mission progress
 * strings, the mission table's field formats, the exp thresholds for levelling up, car upgrades
 * and part purchases, logout, and text lookup by id and language. xUnit builds a new instance for
 * each test, so the constructor resets the engine and attaches a fresh database before every test.
 * The User helper re-reads player1's row, so each assertion sees what the call before it wrote.
 */
using System.Collections;
using UnityEngine;
using Xunit;

public class DatabaseTests
{
	kRacingDB db;

	public DatabaseTests()
	{
		Engine.Reset();
		// The database rides on an object named SharedData, the same root name that the other test
		// files look up.
		db = new GameObject("SharedData").AddComponent<kRacingDB>();
	}

	/// <summary>
	/// GetUserInfo returns a list of Hashtable rows, and player1 has exactly one.
	/// </summary>
	Hashtable User() { return (Hashtable)db.GetUserInfo("player1")[0]; }

	[Fact]
	public void MissionFieldFollowsPassAndFail()
	{
		// A new player's mission field holds just the mission number, here "1".
		Assert.Equal("1", db.GetCurrentMission("player1"));
		// Failing mission 1 appends the number again, so the field becomes "1 1". Passing it then
		// replaces the whole field with the next mission, "2".
		db.MissionFailed("player1", 1);
		Assert.Equal("1 1", db.GetCurrentMission("player1"));
		db.MissionPassed("player1", 1);
		Assert.Equal("2", db.GetCurrentMission("player1"));
		// A replayed mission moves nothing.
		db.MissionPassed("player1", 1);
		// The mission field is now "2", so passing or failing mission 1 again must leave it as it
		// is.
		db.MissionFailed("player1", 1);
		Assert.Equal("2", (string)User()["mission"]);
	}

	[Fact]
	public void MissionsReadAsTheRaceMainsSplitThem()
	{
		ArrayList list = db.GetMissionList();
		// The table is expected to hold exactly 20 missions. The first criteria token decides
		// which kinds are allowed: MSpeed missions use play, rank or win, and every other scene
		// uses the coin, hit and steel kinds.
		Assert.Equal(20, list.Count);
		foreach (Hashtable m in list) {
			string[] criteria = ((string)m["criteria"]).Split('/');
			string kinds = (string)m["scene"] == "MSpeed" ? " play rank win " : " coin coinEnd rank hit hitEnd steel steelEnd ";
			Assert.Contains(" " + criteria[0] + " ", kinds);
			// Every number in "a:b/c:d" reward pairs must parse. int.Parse throws on a
			// non-integer, so this loop is itself the check.
			foreach (string pair in ((string)m["reward"]).Split('/'))
				foreach (string n in pair.Split(':')) int.Parse(n);
			Assert.Equal(2, ((string)m["comment"]).Split(':').Length);
			// An empty tip is allowed, because a leading or trailing '|' splits into empty pieces.
			// Any other tip needs a '^' followed by exactly one ':' pair.
			foreach (string tip in ((string)m["mis_type"]).Split('|'))
				Assert.True(tip.Length == 0 || tip.Split('^')[1].Split(':').Length == 2);
			// Win and hit missions name a rider that the users table holds.
			if (criteria[0] == "win") Assert.Single(db.GetUserInfo(criteria[1]));
			// For hit missions the rider is the first ':' field of joinAI, and it must match
			// exactly one users row.
			if (criteria[0].StartsWith("hit")) Assert.Single(db.GetUserInfo(((string)m["joinAI"]).Split(':')[0]));
		}
	}

	[Theory]
	[InlineData(99, false, 1)]
	[InlineData(100, true, 2)]
	[InlineData(650, true, 4)]
	public void LevelGoesUpAtTheExpThreshold(int exp, bool up, int level)
	{
		// Level 1 needs 100 exp. So 99 exp stays at level 1, 100 exp reaches level 2, and 650 exp
		// reaches level 4.
		Assert.Equal(100, db.arrayLevelExp[1]);
		// The return value says whether the level rose. K-points and exp are stored as given, and
		// level is stored as derived.
		Assert.Equal(up, db.UpdateKPointExp("player1", 7000, exp));
		Hashtable user = User();
		Assert.Equal(new object[] { 7000, exp, level }, new object[] { (int)user["kpoint"], (int)user["exp"], (int)user["level"] });
	}

	[Fact]
	public void GarageWritesUpgradesPointsAndParts()
	{
		Hashtable top = (Hashtable)db.GetUpgradeTableForCar(0)[0];
		Assert.Equal(new object[] { 3, 105 }, new object[] { top["maxSpeedLevel"], top["speed"] });
		// Car 0's upgrade table has no level-4 row, which matches the top row's maxSpeedLevel of
		// 3.
		Assert.Empty(db.GetUpgradeTableForCarByLevel(0, 4));
		db.UpdateKPoint("player1", 4500);
		// The assertion below shows where the arguments land: the first goes to upSpeedLevel, the
		// third to upAccelLevel, the fifth to speed and the seventh to accel.
		db.UpdateCarInfoLV(1, 0, 2, 0, 95, 20, 10, 800, "player1", 0);
		Hashtable car = (Hashtable)db.GetSelectedCarInfo(0, "player1")[0];
		Assert.Equal(new object[] { 1, 2, 95, 10 }, new object[] { car["upSpeedLevel"], car["upAccelLevel"], car["speed"], car["accel"] });

		Hashtable part = (Hashtable)db.GetParts(1, 0)[0];
		Assert.False(db.HasPart("player1", (int)part["id"]));
		db.BuyPart("player1", (int)part["id"], (int)part["price"]);
		db.SetCarPart("player1", 0, 1, (int)part["id"]);
		Assert.True(db.HasPart("player1", (int)part["id"]));
		// BuyPart takes the price off the 4500 K-points that were set above.
		Assert.Equal(4500 - (int)part["price"], (int)User()["kpoint"]);
		// Slot 1 of SetCarPart is the wheel slot, so the part id shows up in p_wheelID.
		Assert.Equal(part["id"], ((Hashtable)db.GetSelectedCarInfo(0, "player1")[0])["p_wheelID"]);

		db.SetLogoutUser("player1");
		// Logging out sets the login field to 0.
		Assert.Equal(0, User()["login"]);
	}

	[Fact]
	public void TextsComeByIdInTheLanguage()
	{
		Assert.Equal("Next", TextList.GetText(47, Language.ENG));
		Assert.Equal("다음", TextList.GetText(47, Language.KOR));
		Assert.Equal("시작", ChangeLanguagePack.GetText(TextType.TIP_START));
		// LEVEL_TEXT is a format string that takes the level number and the level's name.
		Assert.Equal("Lv.3 초보", string.Format(ChangeLanguagePack.GetText(TextType.LEVEL_TEXT), 3, ChangeLanguagePack.GetLevelString(3)));
		// Part labels and default-item names go in part order, one id after another.
		Assert.Equal("데칼: x", string.Format(ChangeLanguagePack.GetText(TextType.PART_LABEL + 5), "x"));
		Assert.Equal("기본 휠", ChangeLanguagePack.GetText(TextType.ITEM + 1));
	}
}
