/*
 * Plays the tower scene frame by frame against a local TowerServer and checks the state machine,
 * model values, texts and positions that each drop, cash-out, bet change or hold leaves behind.
 * Every test begins with Start, which clears the static EngineLoop, seeds UnityEngine.Random and
 * hands the shared MiniAppsGameClient this test's server before building a scope. TowerScene.Run
 * then advances simulated seconds, not real time. Parallel runs are switched off because the
 * engine loop, the client instance and Settings.Model are shared statics.
 */
using System;
using System.Linq;
using com.ixdator.towermania_game_v0;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Translation;
using SolreTec;
using SolreTec.CommonStates;
using SolreTec.MiniAppsCommon.Client;
using SolreTec.Tower;
using Stubs;
using UnityEngine;
using Xunit;
using static SolreTec.Common.Device.ECustomInputCode;
using static SolreTec.Common.Device.EButtonMode;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each job played through the example's scene, frame by frame.</summary>
public class TowerTests {
	/// <summary>
	/// xUnit makes a new instance for each test, so each test has its own server to change.
	/// </summary>
	readonly TowerServer server = new(1);
	BinderScopeExt scope;
	Model Model => scope.Model;

	/// <summary>
	/// Reset must come before Build, because it destroys every behaviour still in the engine loop,
	/// including an earlier scope's. The fixed seed repeats random draws between runs, and two
	/// seconds of frames pass before the first assert.
	/// </summary>
	void Start(int place = 1, double loseChance = 0) {
		EngineLoop.Reset();
		UnityEngine.Random.InitState(1);
		server.LoseChance = loseChance;
		MiniAppsGameClient.Instance.Server = server;
		scope = TowerScene.Build(place);
		TowerScene.Run(2f);
	}

	/// <summary>
	/// includeInactive is true, so hidden panels such as the error handler are found too.
	/// </summary>
	T Find<T>() => scope.GetComponentInChildren<T>(true);
	PlayerMainUI UI => Find<PlayerMainUI>();
	/// <summary>
	/// Children of HousePartsParent without a HouseBlock are dropped. A fresh round holds one
	/// block, the base.
	/// </summary>
	HouseBlock[] Blocks => Find<GameLogic>().HousePartsParent.Cast<Transform>().Select(t => t.GetComponent<HouseBlock>()).Where(b => b != null).ToArray();

	[Fact]
	public void StartLoadsOddsBalanceAndBets() {
		Start();
		Assert.Equal("BetAwait", scope.Fsm.Current);
		Assert.Equal(server.Kfs, Model.Get<ulong[]>("KfValues"));
		Assert.Equal("100.00", UI.ViewBalanceText.Text.text);
		Assert.Equal(server.Bets[0], Model.Get<ulong>("BetValue"));
		Assert.Single(Blocks);
		Assert.True(UI.InputTooltips[0].activeSelf);
		Assert.Same(Find<Claw>().WireObj, Find<Claw>().Block.transform.parent);
	}

	void Press(SolreTec.Common.Device.ECustomInputCode code, float seconds) {
		TowerScene.Click(scope, code);
		TowerScene.Run(seconds);
	}

	[Fact]
	public void LandedFloorIsFlaggedScrolledAndRaisesTheBackground() {
		Start();
		HouseBlock baseBlock = Blocks[0];
		float baseY = baseBlock.transform.position.y;
		var corners = new Vector3[4];
		// Corners come bottom-left, top-left, top-right, bottom-right, so corners[1] and
		// corners[2] are the ends of the top edge.
		baseBlock.TopPoint.GetWorldCorners(corners);
		Press(Button, 0.5f);
		var landed = Model.Get<HouseBlock>("LastPlacedBlock");
		Assert.NotSame(baseBlock, landed);
		// 10000 at start, shown as "100.00", less the 100 bet.
		Assert.Equal(9900ul, Model.Get<ulong>("BalanceValue"));
		Assert.Equal(0, Model.GetInt("CurrentFloor", -1));
		Assert.Equal(corners[1].y, landed.transform.position.y, 3);
		Assert.InRange(landed.transform.position.x, corners[1].x + 0.25f, corners[2].x - 0.25f);
		Assert.Equal("1.20", landed.ValueText.text);
		TowerScene.Run(2.5f);
		Assert.NotNull(Find<Claw>().Block);
		Assert.Equal(baseY + 3f, landed.TopPoint.position.y, 3);
		for (int i = 0; i < 5; i++) {
			Press(Button, 2.6f);
		}
		Assert.True(Model.GetFloat("BGHeight", 0f) > 1.5f);
		Assert.Contains(Find<BGScrollObjectPoolT>().Parent.Cast<Transform>(), t => t.gameObject.activeSelf);
		// Farther objects (a smaller distance multiplier) are drawn smaller.
		var spawned = Find<BGScrollObjectPoolT>().Parent.Cast<Transform>().Select(t => t.GetComponent<BGScrollObjectT>()).OrderBy(o => o.DistanceMultiplier).ToArray();
		Assert.True(spawned[0].GetComponent<RectTransform>().sizeDelta.x < spawned[^1].GetComponent<RectTransform>().sizeDelta.x);
	}

	[Fact]
	public void MissedFloorFallsShowsTheMissAndResetsTheRound() {
		Start(loseChance: 1);
		float top = Blocks[0].TopPoint.position.y;
		HouseBlock block = Find<Claw>().Block;
		Press(Button, 1.6f);
		Assert.Equal("Fail", scope.Fsm.Current);
		Assert.True(block.transform.position.y < top - 2f);
		var miss = Find<MissUIHandler>();
		bool right = miss.Anima.GetBool("R");
		// Exactly one of R and L is set, and that side's marker sits 0.5 above the top edge.
		Assert.NotEqual(right, miss.Anima.GetBool("L"));
		Assert.Equal(top + 0.5f, (right ? miss.RightObj : miss.LeftObj).position.y, 3);
		TowerScene.Run(1f);
		Assert.Equal("BetAwait", scope.Fsm.Current);
		// -1 means no floor, as at the start; the lost bet leaves 9900.
		Assert.Equal(-1, Model.GetInt("CurrentFloor", 0));
		Assert.Single(Blocks);
		Assert.Equal(9900ul, Model.Get<ulong>("BalanceValue"));
	}

	[Fact]
	public void TopFloorWinsUnderTheGoldRoofAndTheCoinsBringTheSum() {
		Start();
		for (int i = 0; i < 9; i++) {
			Press(Button, 2f);
		}
		Claw claw = Find<Claw>();
		Assert.Equal("GoldRoof", claw.Block.name);
		Assert.Same(claw.RoofWireObj, claw.Block.transform.parent);
		Press(Button, 1.6f);
		Assert.Equal("GameWin", scope.Fsm.Current);
		// 9900 plus a 2000 win. The balance text stays "99.00" until the win panel hides and its
		// coins carry the sum; then it reads "119.00".
		Assert.Equal(11900ul, Model.Get<ulong>("BalanceValue"));
		TowerScene.Run(2.5f);
		Assert.Equal("20.00", UI.WinPanel.Text.text);
		Assert.Equal("20.00", Find<WinText>().WinAmountText.text);
		Assert.Equal("99.00", UI.ViewBalanceText.Text.text);
		TowerScene.Run(2f);
		Assert.Equal("119.00", UI.ViewBalanceText.Text.text);
	}

	[Fact]
	public void CashOutRoofsTheTowerAndPaysTheFloor() {
		Start();
		Press(Button, 2f);
		Press(Button, 2f);
		Press(SecondButton, 0.6f);
		Assert.Equal("Take", scope.Fsm.Current);
		// 9900 plus 150, the 1.50 of the second floor. The shown balance reaches "100.50" only
		// after the panel.
		Assert.Equal(10050ul, Model.Get<ulong>("BalanceValue"));
		Assert.True(Model.Get<HouseBlock>("LastPlacedBlock").RoofObj);
		Assert.Equal(Find<Claw>().UpPos, Find<Claw>().rectTransform.anchoredPosition);
		Assert.Equal("1.50", Find<WinText>().WinAmountText.text);
		TowerScene.Run(1f);
		Assert.True(UI.WinPanel.gameObject.activeSelf);
		Assert.Equal("99.00", UI.ViewBalanceText.Text.text);
		TowerScene.Run(3.5f);
		Assert.Equal("BetAwait", scope.Fsm.Current);
		Assert.Single(Blocks);
		Assert.Equal("100.50", UI.ViewBalanceText.Text.text);
	}

	[Fact]
	public void LandingTargetsLieInsideTheTopEdgesAndLossesJustOutside() {
		Start();
		var logic = Find<GameLogic>();
		var corners = new Vector3[4];
		Blocks[0].TopPoint.GetWorldCorners(corners);
		float left = corners[1].x, right = corners[2].x;
		// Twenty random picks: wins land at least 0.25 inside the ends of the top edge, and losses
		// at most 0.1 outside either end.
		for (int i = 0; i < 20; i++) {
			Assert.InRange(logic.GetRandomWinPos().x, left + 0.25f, right - 0.25f);
			Assert.InRange(logic.GetEdgeWinPos(true).x, Blocks[0].TopPoint.position.x, right - 0.25f);
			Assert.InRange(logic.GetEdgeLosePos(true).x, right, right + 0.1f);
			Assert.InRange(logic.GetEdgeLosePos(false).x, left - 0.1f, left);
		}
		// Far offsets clamp to the limits: -100 gives left + 0.25, and 100 gives right - 0.25.
		Assert.Equal(left + 0.25f, logic.GetDirectWinPos(-100f).x, 4);
		Assert.Equal(right - 0.25f, logic.GetDirectWinPos(100f).x, 4);
		Assert.Equal(corners[1].y, logic.GetDirectWinPos(0f).y, 4);
	}

	[Fact]
	public void ClawDropsStraightBelowTheAngleElseOnTheEdgeOrSlips() {
		// The landing target's x, less the block's own x when it falls straight.
		float TargetX(float angle, bool toRight) {
			Start();
			Claw claw = Find<Claw>();
			// The argument maps -AngleMax..AngleMax onto 0..1, so angle 0 gives 0.5. Under 12.5
			// degrees the drop is expected straight down, so blockX is subtracted and 5 degrees
			// yields 0. Past that, only the side of the result, following ToRight, is checked.
			claw.Swing((angle + claw.AngleMax) / (2f * claw.AngleMax));
			claw.ToRight = toRight;
			Model.Set("CurrentFloor", 0);
			float blockX = claw.Block.transform.position.x;
			claw.OnDrop(true);
			return Model.Get<RectTransform>("TowerAnchor").position.x - (Math.Abs(angle) < 12.5f ? blockX : 0f);
		}
		Assert.Equal(0f, TargetX(5f, true), 4);
		Assert.True(TargetX(30f, true) >= 0f);
		Assert.True(TargetX(30f, false) <= 0f);
		Assert.True(TargetX(-30f, false) <= 0f);
	}

	[Fact]
	public void SecondButtonCyclesTheBetsAndMaxTakesTheHighest() {
		Start();
		// The first press steps to 200, ScrollMoveUp jumps to the highest bet, 5000, and the next
		// press wraps to 100.
		Press(SecondButton, 0.6f);
		Assert.Equal(200ul, Model.Get<ulong>("BetValue"));
		Assert.Equal("2.00", UI.ViewBetText.Text.text);
		Press(ScrollMoveUp, 0.1f);
		Assert.Equal(5000ul, Model.Get<ulong>("BetValue"));
		Press(SecondButton, 0.6f);
		Assert.Equal(100ul, Model.Get<ulong>("BetValue"));
		Assert.Equal("1.00", UI.ViewBetText.Text.text);
		Model.Set("BetArrayIndex", -1);
		ServerToClient.CheckAndSetValidBet(1);
		Assert.Equal(0, Model.GetInt("BetArrayIndex", -1));
	}

	[Fact]
	public void TooLittleBalanceShowsTheMessageAndSendsNothing() {
		// Set before Start so the scene loads 50, which is under the 100 bet.
		server.Balances[0] = 50;
		Start();
		Press(Button, 0.5f);
		Assert.True(UI.ErrorHandler.gameObject.activeSelf);
		Assert.Equal(Text.Get("app.errors.negativebalance"), UI.ErrorHandler.Message.text);
		Assert.Equal("BetAwait", scope.Fsm.Current);
		Assert.Equal(-1, Model.GetInt("CurrentFloor", 0));
		Assert.Equal(50ul, server.Balances[0]);
	}

	[Fact]
	public void HoldingLeavesForTheLobbyUnlessReleasedOrMidRound() {
		Start();
		// Released after one second, the hold stays in BetAwait; held for 2.2 seconds, it reaches
		// ToLobby.
		TowerScene.Input(scope, DoubleButton, Down);
		TowerScene.Run(1f);
		Assert.True(UI.InputTooltips[2].activeSelf);
		TowerScene.Input(scope, DoubleButton, Up);
		TowerScene.Run(1.5f);
		Assert.False(UI.InputTooltips[2].activeSelf);
		Assert.Equal("BetAwait", scope.Fsm.Current);
		TowerScene.Input(scope, DoubleButton, Down);
		TowerScene.Run(2.2f);
		Assert.Equal("ToLobby", scope.Fsm.Current);

		// Mid-round, the same hold is refused with the midgameexit message.
		Start();
		Press(Button, 2f);
		TowerScene.Input(scope, DoubleButton, Down);
		TowerScene.Run(2.2f);
		Assert.Equal("BetAwait", scope.Fsm.Current);
		Assert.Equal(Text.Get("app.errors.midgameexit"), UI.ErrorHandler.Message.text);
		Assert.False(UI.InputTooltips[2].activeSelf);
	}

	[Fact]
	public void RefusedRequestShowsTheErrorThenRetries() {
		// Place n reads Balances[n-1]. Place 3 is refused with InvalidOperationException until
		// Balances gets a third entry; the retry then shows 7000 as "70.00".
		Start(place: 3);
		Assert.Equal("OnError", scope.Fsm.Current);
		Assert.IsType<InvalidOperationException>(Model.Get<Exception>("LastRequestError"));
		Assert.Equal(Text.Get("app.errors.something", "Unknown place 3"), UI.ErrorHandler.Message.text);
		server.Balances = new ulong[] { 10000, 10000, 7000 };
		TowerScene.Run(3f);
		Assert.Equal("BetAwait", scope.Fsm.Current);
		Assert.False(UI.ErrorHandler.gameObject.activeSelf);
		Assert.Equal("70.00", UI.ViewBalanceText.Text.text);
	}

	[Fact]
	public void RestartResumesTheRunningRound() {
		Start();
		Press(Button, 2f);
		Press(Button, 2f);
		Settings.Model.Set("P1State", null);
		// Object.Destroy waits for the end of a frame, so the old scope lives until the first
		// frame of the Run below, after the new scope is built. The new scope is expected to
		// resume at floor 1 with three blocks and to pay 10050 on cash-out.
		UnityEngine.Object.Destroy(scope.gameObject);
		scope = TowerScene.Build(1);
		TowerScene.Run(2f);
		Assert.Equal(1, Model.GetInt("CurrentFloor", -1));
		Assert.Equal(3, Blocks.Length);
		Assert.Equal("1.50", Model.Get<HouseBlock>("LastPlacedBlock").ValueText.text);
		Assert.True(Model.Get<HouseBlock>("LastPlacedBlock").Anima.GetBool("ShowFlag"));
		Assert.Equal(100ul, Model.Get<ulong>("BetValue"));
		Press(SecondButton, 0.5f);
		Assert.Equal("Take", scope.Fsm.Current);
		Assert.Equal(10050ul, server.Balances[0]);
	}

	[Fact]
	public void EachPlaceReadsItsOwnBalance() {
		server.Balances[1] = 5000;
		Start(place: 2);
		Assert.Equal("50.00", UI.ViewBalanceText.Text.text);
		Press(Button, 0.5f);
		Assert.Equal(4900ul, Model.Get<ulong>("BalanceValue"));
	}
}
