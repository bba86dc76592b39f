using System;
using System.Collections;
using System.IO;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

// Sits beside MultiMain and counts the web replies it gets, so a test knows when all came.
public class LobbyReplies : MonoBehaviour
{
	public int m_Count;
	public void GetRankArray(string s) { m_Count++; }
	public void GetRankNum(string s) { m_Count++; }
	public void GetRankByID(string s) { m_Count++; }
	public void GetRankByIndex(string s) { m_Count++; }
	public void ReloadRankArray(string s) { m_Count++; }
	public void GetAwardArray(string s) { m_Count++; }
	public void GetTodayEvent(string s) { m_Count++; }
	public void GetPingLimit(string s) { m_Count++; }
	public void GetChallengeOK(string s) { m_Count++; }
}

public class LobbyTests : IDisposable
{
	WebServer server;
	MultiMain lobby;
	LobbyReplies replies;

	public LobbyTests()
	{
		Engine.Reset();
		server = LoadingHost.StartServer();
		// Game time runs ahead of real time while a test waits for replies: a wide ping limit.
		server.Settings["pinglimit"] = "100000";
		Session.LogIn(0);
		PlayerPrefs.SetInt("LastPlayTime", DateTime.Now.DayOfYear);
		// The player reaches the lobby well after the game started (Start's 2 s auto-challenge).
		Engine.Run(3);
	}

	public void Dispose() { server.Stop(); }

	void Open()
	{
		lobby = LobbyScene.Build();
		replies = lobby.gameObject.AddComponent<LobbyReplies>();
		Wait(8);
	}

	void Wait(int count) { Assert.True(Engine.RunUntil(() => replies.m_Count >= count, 10)); }

	// The player shows one tab of the challenge panel and presses its button.
	void Click(GameObject button, GameObject tab)
	{
		foreach (GameObject p in new[] { lobby.m_ChallengeRankPanel, lobby.m_TotalRankPanel.gameObject, lobby.m_AwardPanel })
			p.SetActiveRecursively(p == tab);
		button.SendMessage("OnClick");
	}

	static MultiRankItem[] Rows(GameObject panel)
	{
		return panel.transform.Cast<Transform>().Select(t => t.GetComponent<MultiRankItem>()).Where(r => r).ToArray();
	}

	static string Rate(int percent) { return ChangeLanguagePack.GetText(TextType.RATING) + percent + "%"; }

	// Sixty ranked players, most wins first; the player at index mine (-1: unranked).
	void Ranks(int mine)
	{
		server.Ranks.Clear();
		for (int i = 0; i < 60; i++)
			server.Ranks.Add(i == mine ? new[] { "player1", "레이서", "0", "" + (500 - i), "0" } : new[] { "u" + i, "U" + i, "1", "" + (500 - i), "0" });
	}

	void AssertWindow(int top, int bottom, int mine)
	{
		MultiRankItem[] rows = Rows(lobby.m_TotalRankPanel.gameObject);
		Assert.Equal(Enumerable.Range(top + 1, bottom - top + 1), rows.Select(r => int.Parse(r.m_Rank.text)).OrderBy(r => r));
		Assert.Equal(mine >= top ? 1 : 0, rows.Count(r => r.m_MyMark.active));
	}

	[Fact]
	public void LobbyOpensAndFillsTheChallengePanel()
	{
		Open();
		Click(lobby.m_ChallengeBtn, lobby.m_ChallengeRankPanel);
		MultiRankItem[] rows = Rows(lobby.m_ChallengeRankPanel);
		Assert.Equal(new[] { "Speedy", "DriftKing", "Nitro", "레이서", "볼트", "Comet" }, rows.Select(r => r.m_UserName.text));
		Assert.Equal(new[] { false, false, false, true, false, false }, rows.Select(r => r.m_MyMark.active));
		// Games, wins and the win rate of the player's row (12 won, 9 lost).
		Assert.Equal(new[] { "21", "12", Rate(57), Rate(57) }, new[] { lobby.m_WinLabel.text, lobby.m_LoseLabel.text, lobby.m_RatingLabel.text, rows[3].m_UserRating.text });
		Assert.Equal(string.Format(ChangeLanguagePack.GetText(TextType.MESSAGE107), DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month) - DateTime.Now.Day + 1),
			lobby.m_InitializeDayLabel[0].text);
		Assert.Equal(new Vector3(0, 1, 8), GameObject.Find("/TempCar/레이서/Car").transform.position);
		Assert.True(lobby.m_ChallengeBtn.active);
		Assert.Empty(Engine.Exceptions);
	}

	[Theory]
	[InlineData(40, 30, 50, 3354)]
	[InlineData(3, 0, 20, 98)]  // near the top, the rows missing above are shown below
	[InlineData(57, 39, 59, 4850)]
	[InlineData(-1, 0, 20, 10)]  // unranked: the first rows
	public void TotalRankShowsAWindowAroundThePlayer(int mine, int top, int bottom, float panelY)
	{
		Ranks(mine);
		Open();
		Click(lobby.m_TotalRankBtn, lobby.m_TotalRankPanel.gameObject);
		AssertWindow(top, bottom, mine);
		Assert.Equal(panelY, lobby.m_TotalRankPanel.transform.localPosition.y);
	}

	[Fact]
	public void TotalRankOpenedWhileTheRanksLoadShowsThemWhenTheyCome()
	{
		Ranks(40);
		lobby = LobbyScene.Build();
		replies = lobby.gameObject.AddComponent<LobbyReplies>();
		// The player presses the tab again and again while the replies come in.
		Assert.True(Engine.RunUntil(() => { Click(lobby.m_TotalRankBtn, lobby.m_TotalRankPanel.gameObject); return replies.m_Count >= 8; }, 10));
		AssertWindow(30, 50, 40);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TotalRankPagesUpAndDown()
	{
		Ranks(40);
		Open();
		Click(lobby.m_TotalRankBtn, lobby.m_TotalRankPanel.gameObject);
		foreach (int[] step in new[] { new[] { -2900, 20, 40 }, new[] { -3000, 30, 50 } })
		{
			Vector4 clip = lobby.m_TotalRankPanel.clipRange;
			clip.y = step[0];
			lobby.m_TotalRankPanel.clipRange = clip;
			lobby.ReloadTotalRankPanel();
			AssertWindow(step[1], step[2], 40);
			Wait(replies.m_Count + 1);
		}
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AwardsAreFiledByMonthAndLastMonthPopsUpOnce()
	{
		int month = DateTime.Now.AddMonths(-1).Month;
		void Award(int ago, params string[] rows) { foreach (string row in rows) server.Awards.Add((DateTime.Now.AddMonths(-ago).ToString("yyyyMM") + "|" + row).Split('|')); }
		Award(1, "1|speedy|Speedy|3|40|2", "2|nitro|Nitro|4|30|5", "3|comet|Comet|1|20|9", "4|player1|레이서|0|15|6");
		// This month the player leads: that row must not land in last month's own slot.
		Award(0, "1|player1|레이서|0|9|1");
		// Two months ago only two placed, three months ago no one. The player has no rank row now.
		Award(2, "1|nitro|Nitro|4|9|1", "2|comet|Comet|1|8|2");
		Ranks(-1);
		Open();
		Click(lobby.m_ChallengeBtn, lobby.m_ChallengeRankPanel);
		Assert.True(lobby.m_ChallengeRankPop.active);
		Assert.Equal(new[] { "Speedy", "Nitro", "Comet" }, new[] { lobby.m_MonthRank0, lobby.m_MonthRank1, lobby.m_MonthRank2 }.Select(r => r.m_UserName.text));
		Assert.Equal("40" + ChangeLanguagePack.GetText(TextType.WIN), lobby.m_MonthRank0.m_UserRating.text);
		Assert.Equal(new[] { "4", Rate(71) }, new[] { lobby.m_MyRank.m_Rank.text, lobby.m_MyRank.m_UserRating.text });
		// Escape presses the popup's OK: it stays closed for the rest of the month.
		Engine.PressKey(KeyCode.Escape);
		Engine.Step();
		Engine.Step();
		Assert.False(lobby.m_ChallengeRankPop.active);
		Click(lobby.m_ChallengeBtn, lobby.m_ChallengeRankPanel);
		Assert.False(lobby.m_ChallengeRankPop.active);
		Click(lobby.m_AwardBtn, lobby.m_AwardPanel);
		string[] Page(int ago) => Rows(lobby.m_AwardPanel.transform.GetChild(DateTime.Now.AddMonths(-ago).Month - 1).gameObject).SelectMany(r => new[] { r.m_Rank.text, r.m_UserName.text }).ToArray();
		Assert.Equal(new[] { "1", "Speedy", "2", "Nitro", "3", "Comet" }, Page(1));
		Assert.Equal(new[] { "1", "Nitro", "2", "Comet", "-", "" }, Page(2));
		Assert.Equal(new[] { "-", "", "-", "", "-", "" }, Page(3));
		Assert.Equal(385 * (month - 1), lobby.m_AwardPanel.transform.localPosition.y);
	}

	// The stored event (speed, 3 plays, cleared, plays so far) meets the server's ev for today.
	void Event(string ev, int plays)
	{
		foreach (string p in new[] { "GameMode:2", "ClearNumber:3", "ClearTodayEvent:1", "PlayNumber:" + plays })
			PlayerPrefs.SetInt(p.Split(':')[0], int.Parse(p.Split(':')[1]));
		server.Events[((int)DateTime.Now.DayOfWeek).ToString()] = ev;
		Open();
	}

	[Theory]
	[InlineData("2:3:500:200", 2, 1, "500")]  // the same event: the day's plays stand
	[InlineData("1:3:500:200", 0, 0, "500")]  // another mode
	[InlineData("2:5:500:200", 0, 0, "500")]  // another count
	[InlineData("0:0:0:0", 0, 0, "")]  // no event today
	public void TodayEventResetsThePlayCountOnANewModeOrCount(string ev, int plays, int cleared, string kpoint)
	{
		Event(ev, 2);
		Assert.Equal(new[] { plays, cleared }, new[] { PlayerPrefs.GetInt("PlayNumber"), PlayerPrefs.GetInt("ClearTodayEvent") });
		Assert.Equal(kpoint, lobby.m_TodayEventLabel2.text);
	}

	[Fact]
	public void AClearedEventPaysItsRewardWhenTheChallengeOpens()
	{
		Event("2:3:500:200", 3);
		Click(lobby.m_ChallengeBtn, lobby.m_ChallengeRankPanel);
		Assert.True(Engine.RunUntil(() => server.UserInfo.ContainsKey("player1")));
		Hashtable user = (Hashtable)lobby.m_Database.GetUserInfo("player1")[0];
		// The exp bar still shows the exp from before the reward.
		Assert.Equal(new object[] { 5500, 200, "5500", "200", "0/100", 0, true, false }, new object[] { user["kpoint"], user["exp"], lobby.m_KpointInfo.text,
			server.UserInfo["player1"]["exp"], GameObject.Find("ExpBarLabel").GetComponent<UILabel>().text, PlayerPrefs.GetInt("ClearTodayEvent"),
			lobby.m_ClearEvent.active, lobby.m_TodayEventBtn.active });
		lobby.m_ClearEvent.transform.Find("OK").gameObject.SendMessage("OnClick");
		Assert.False(lobby.m_ClearEvent.active);
		Assert.True(lobby.m_ChallengeRankPop.active);
	}

	[Fact]
	public void ThePingLimitHidesTheChallengeButtonOnASlowReply()
	{
		server.Settings["pinglimit"] = "0";
		Open();
		Assert.False(lobby.m_ChallengeBtn.active);
	}
}
