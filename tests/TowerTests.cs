using System.Linq;
using org.ElvoMex.Core;
using SolreTec;
using SolreTec.CommonStates;
using SolreTec.MiniAppsCommon.Client;
using SolreTec.Tower;
using Stubs;
using UnityEngine;
using Xunit;
using static SolreTec.Common.Device.ECustomInputCode;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each job played through the example's scene, frame by frame.</summary>
public class TowerTests {
	readonly TowerServer server = new(1);
	BinderScopeExt scope;
	Model Model => scope.Model;

	void Start(int place = 1, double loseChance = 0) {
		EngineLoop.Reset();
		UnityEngine.Random.InitState(1);
		server.LoseChance = loseChance;
		MiniAppsGameClient.Instance.Server = server;
		scope = TowerScene.Build(place);
		TowerScene.Run(2f);
	}

	T Find<T>() => scope.GetComponentInChildren<T>(true);
	PlayerMainUI UI => Find<PlayerMainUI>();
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
}
