// The host's part: lays out in code what the scene file would hold for one player place, with
// blank art, and plays the cabinet: its buttons and its frames.
using System;
using System.Linq;
using org.ElvoMex.Core;
using org.ElvoMex.Tools.Anims.AnimCore;
using SolreTec;
using SolreTec.Common.Device;
using SolreTec.CommonStates;
using SolreTec.Tower;
using SolreTec.UI;
using TMPro;
using UnityEngine;

/// <summary>
/// Program calls these in a fixed order: Build on each start or restart, then Input or Click, then
/// Run, then Screen. All of them work on the scope that Build returned.
/// </summary>
public static class TowerScene {
	/// <summary>
	/// This is the only step length. Run divides the wanted seconds by it.
	/// </summary>
	public const float Frame = 1f / 30f;

	public static BinderScopeExt Build(int playerIndex) {
		// Inactive while it is laid out, so that Awake runs once the scene is whole, as on loading.
		var root = new GameObject($"Place{playerIndex}");
		root.SetActive(false);
		BinderScopeExt scope = root.AddComponent<BinderScopeExt>();
		// This must be set while the root is still inactive. Awake of BinderScopeExt files the
		// scope under PlayerIndex, which is how ServerToClient finds it; set after activation, the
		// scope would already be filed under 0.
		scope.PlayerIndex = playerIndex;
		Node("Camera", root.transform).gameObject.AddComponent<Camera>();

		RectTransform canvas = Node("Canvas", root.transform, 0f, 0f, 10f, 16f);
		canvas.gameObject.AddComponent<Canvas>();
		var fsm = canvas.gameObject.AddComponent<TowerGameFSM>();
		var logic = canvas.gameObject.AddComponent<GameLogic>();
		fsm.LogicInstance = logic;

		RectTransform area = Node("BGArea", canvas, 0f, 0f, 10f, 16f);
		var pool = area.gameObject.AddComponent<BGScrollObjectPoolT>();
		// ObjectPool copies Prefab under Parent, so pooled objects land in BGArea, the node the
		// layer also gets as TargetParent.
		pool.Parent = area;
		RectTransform background = Node("BGLayer", canvas, 0f, 0f, 10f, 16f);
		var backgroundScroll = background.gameObject.AddComponent<GameplayScroll>();
		backgroundScroll.OnlyY = true;
		backgroundScroll.DistanceMultiplier = 0.5f;
		var objects = background.gameObject.AddComponent<BGObjectsLayerT>();
		objects.TargetParent = area;
		objects.Pools = new[] { pool };
		objects.SpawnSides = new BGObjectsLayerT.SpawnSide { Left = true, Top = true, Right = true };
		objects.StartSpawnHeight = 1f;
		objects.StopSpawnHeight = 20f;
		objects.ObjectDistanceY = 1f;
		objects.ObjectYDistanceRandom = 0.5f;
		objects.Rand = new BGObjectsLayerT.RandomData {
			RotationSpeedMin = -30f, RotationSpeedMax = 30f, SelfSpeedMin = new Vector2(0.2f, -0.2f),
			SelfSpeedMax = new Vector2(0.5f, 0.2f), DistanceMin = 0.5f, DistanceMax = 1f, ModifyScale = true,
		};

		RectTransform tower = Node("TowerLayer", canvas);
		tower.gameObject.AddComponent<GameplayScroll>();
		logic.GroundPoint = Node("Ground", tower, 0f, -6f);
		logic.HousePartsParent = Node("HouseParts", tower);
		logic.TakeRoofSpawnPos = Node("RoofSpawn", canvas, 0f, 9f);
		logic.DropTip = Node("DropTip", canvas).gameObject;

		var claw = Node("Claw", canvas, 0f, 7f).gameObject.AddComponent<Claw>();
		claw.UpPos = new Vector2(0f, 7f);
		claw.DownPos = new Vector2(0f, 5f);
		claw.WireObj = Node("Wire", claw.transform);
		claw.RoofWireObj = Node("RoofWire", claw.transform);
		var straight = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		// One curve from (0,0) to (1,1) serves four fields, and each of them maps its input to
		// itself.
		claw.StraightFallCurve = claw.SlightSlipX = claw.SlightSlipY = claw.SwingWinY = straight;
		// This curve rises to 1.1 at 0.7 and comes back to 1 at the end, so it overshoots before
		// settling.
		claw.SwingWinX = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.7f, 1.1f), new Keyframe(1f, 1f));

		var ui = Node("UI", canvas).gameObject.AddComponent<PlayerMainUI>();
		// Both money texts sit on row y -7, with the balance at x -3 and the bet at x 3.
		ui.ViewBalanceText = Currency("Balance", ui.transform, "ViewBalance", -3f);
		ui.ViewBetText = Currency("Bet", ui.transform, "BetValue", 3f);
		ui.ClickFlash = Node("ClickFlash", ui.transform).gameObject.AddComponent<AxAnim>();
		ui.BetFlash = Node("BetFlash", ui.transform).gameObject.AddComponent<AxAnim>();
		ui.ErrorHandler = Panel<LobbyErrorGeneric>("Error", ui.transform);
		ui.ErrorHandler.Message = ui.ErrorHandler.gameObject.AddComponent<TextMeshProUGUI>();
		ui.WinPanel = Panel<WinPanelAnimations>("WinPanel", ui.transform);
		ui.WinPanel.Text = ui.WinPanel.gameObject.AddComponent<TextMeshProUGUI>();
		// The order of these names puts Exiting at index 2.
		ui.InputTooltips = new[] { "Start", "MidGame", "Exiting" }.Select(n => Panel<Transform>(n, ui.transform).gameObject).ToArray();
		ui.InputTooltips[2].AddComponent<ExitingTooltip>();

		var toBalance = Node("WinToBalance", canvas).gameObject.AddComponent<WinToBalanceVFX>();
		toBalance.Coins = toBalance.gameObject.AddComponent<ParticleSystem>();
		toBalance.Blow = Node("Blow", toBalance.transform).gameObject.AddComponent<ParticleSystem>();
		toBalance.WinTr = ui.WinPanel.transform;
		toBalance.BalanceTr = ui.ViewBalanceText.transform;
		ui.WinPanel.ToBalance = toBalance;

		var miss = Node("Miss", canvas).gameObject.AddComponent<MissUIHandler>();
		miss.Anima = miss.gameObject.AddComponent<Animator>();
		miss.LeftObj = Node("MissLeft", miss.transform, -3f, 0f);
		miss.RightObj = Node("MissRight", miss.transform, 3f, 0f);

		var winText = Node("WinText", canvas, 0f, 2f).gameObject.AddComponent<WinText>();
		winText.Anima = winText.gameObject.AddComponent<Animator>();
		winText.Anima.AddEvent("Take", 0.5f, "PlayPS");
		winText.WinAmountText = winText.gameObject.AddComponent<TextMeshProUGUI>();
		winText.Coins = winText.gameObject.AddComponent<ParticleSystem>();

		RectTransform prefabs = Node("Prefabs", root.transform);
		// The templates sit under an inactive node so they stay out of play themselves. The pool
		// copies BGObject, and the others go to GameLogic.
		prefabs.gameObject.SetActive(false);
		logic.PointPref = Node("Point", prefabs);
		// Base and both floor kinds have RoofObj false, and both roofs have it true. Screen counts
		// only the non-roof children.
		logic.HouseBasePref = Block("Base", prefabs, false);
		logic.HouseBlocksPref = new[] { Block("BlockA", prefabs, false), Block("BlockB", prefabs, false) };
		logic.NormalRoofPref = Block("Roof", prefabs, true);
		logic.GoldRoofPref = Block("GoldRoof", prefabs, true);
		pool.Prefab = Node("BGObject", prefabs, 0f, 0f, 0.5f, 0.5f).gameObject.AddComponent<BGScrollObjectT>();
		pool.Prefab.InitRect = new Vector2(0.5f, 0.5f);

		// Activating the root runs Awake across the active tree with every field above already
		// set. Prefabs stays inactive.
		root.SetActive(true);
		return scope;
	}

	static RectTransform Node(string name, Transform parent, float x = 0f, float y = 0f, float width = 0f, float height = 0f) {
		// The object is created with a RectTransform, so the cast holds. SetParent with false
		// keeps local values, so the position is relative to the parent and the default zero size
		// is a point.
		var node = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
		node.SetParent(parent, false);
		node.anchoredPosition = new Vector2(x, y);
		node.sizeDelta = new Vector2(width, height);
		return node;
	}

	static T Panel<T>(string name, Transform parent) where T : Component {
		RectTransform node = Node(name, parent);
		node.gameObject.SetActive(false);
		// A T the node already has is reused; for Transform this is its own RectTransform, so
		// nothing is added. Otherwise T is added to the inactive node and its Awake waits until
		// the panel is shown.
		return node.GetComponent<T>() ?? node.gameObject.AddComponent<T>();
	}

	static CurrencyDataBindAnimatedPro Currency(string name, Transform parent, string key, float x) {
		var view = Node(name, parent, x, -7f).gameObject.AddComponent<CurrencyDataBindAnimatedPro>();
		view.Key = key;
		view.Text = view.gameObject.AddComponent<TextMeshProUGUI>();
		return view;
	}

	/// <summary>A floor 2 wide and 1 high, standing on its pivot, with its top edge and flag.</summary>
	static HouseBlock Block(string name, Transform parent, bool roof) {
		RectTransform node = Node(name, parent, 0f, 0f, 2f, 1f);
		// The bottom-middle pivot makes the block stand on its anchored position and extend
		// upward.
		node.pivot = new Vector2(0.5f, 0f);
		var block = node.gameObject.AddComponent<HouseBlock>();
		// Top sits at y 1, the block's height, and the flag sits half a unit above it.
		block.TopPoint = Node("Top", node, 0f, 1f, 2f, 0f);
		block.ImageTr = Node("Image", node, 0f, 0f, 2f, 1f);
		block.ImageTr.pivot = new Vector2(0.5f, 0f);
		block.Anima = node.gameObject.AddComponent<Animator>();
		block.ValueText = Node("Flag", node, 0f, 1.5f).gameObject.AddComponent<TextMeshProUGUI>();
		block.RoofObj = roof;
		block.WireAnchoredPos = new Vector2(0f, -3f);
		return block;
	}

	/// <summary>What the cabinet raises when a button goes down or up.</summary>
	public static void Input(BinderScopeExt scope, ECustomInputCode code, EButtonMode mode) {
		// Handlers bound under this name on the place's model receive code and mode as the two
		// entries of their argument array.
		scope.Model.EventManager.Invoke("OnPlayerInputEvent", code, mode);
	}

	public static void Click(BinderScopeExt scope, ECustomInputCode code) {
		// Down and Up are raised with no frame between them, so a click never holds the button
		// across a frame.
		Input(scope, code, EButtonMode.Down);
		Input(scope, code, EButtonMode.Up);
	}

	/// <summary>Frames of 1/30 s for that many seconds, at least one.</summary>
	public static void Run(float seconds) {
		// Math.Round sends halves to even. For example, 0.5 s gives 15 frames, 0.05 s gives 1.5
		// and so 2, and 0.01 s gives 0, which Math.Max lifts to 1.
		for (int i = 0; i < Math.Max(1, (int)Math.Round(seconds / Frame)); i++) {
			EngineLoop.Step(Frame);
		}
	}

	/// <summary>One line of what the screen shows.</summary>
	public static string Screen(BinderScopeExt scope) {
		Model model = scope.Model;
		var ui = scope.GetComponentInChildren<PlayerMainUI>(true);
		var logic = scope.GetComponentInChildren<GameLogic>(true);
		// Children without a HouseBlock fail the pattern, and so do roofs. A base, three floors
		// and a roof give blocks 4, so the line reads 3 floors; Math.Max keeps an empty tower at
		// 0.
		int blocks = logic.HousePartsParent.Cast<Transform>().Count(t => t.GetComponent<HouseBlock>() is { RoofObj: false });
		var top = model.Get<HouseBlock>("LastPlacedBlock");
		// The model's balance is printed beside the balance text, and the two can differ while the
		// shown balance lags; for example, 12345 prints as 123.45.
		string line = $"{scope.Fsm?.Current} | floor {model.GetInt("CurrentFloor", -1)}"
			+ $" | balance {GameUtils.FormatValue(model.Get<ulong>("BalanceValue", 0))} shows {ui.ViewBalanceText.Text.text}"
			+ $" | bet {ui.ViewBetText.Text.text} | tower {Math.Max(0, blocks - 1)} floors on the base";
		// A missing or destroyed block tests false here. A roof takes precedence over a flag.
		if (top && top.RoofObj) {
			line += ", roofed";
		} else if (top && top.Anima.GetBool("ShowFlag")) {
			line += $", top flag {top.ValueText.text}";
		}
		HouseBlock falling = logic.HousePartsParent.Cast<Transform>().Select(t => t.GetComponent<HouseBlock>())
			.FirstOrDefault(b => b && b.ImageTr.localRotation.eulerAngles.z is > 1f and < 359f);
		if (falling) {
			line += $" | a floor falls off the {(falling.ImageTr.localRotation.eulerAngles.z > 180f ? "right" : "left")}";
		}
		GameObject tooltip = ui.InputTooltips.FirstOrDefault(t => t.activeSelf);
		if (tooltip) {
			line += $" | tooltip {tooltip.name}";
		}
		if (ui.ErrorHandler.gameObject.activeSelf) {
			line += $" | error: {ui.ErrorHandler.Message.text}";
		}
		if (ui.WinPanel.gameObject.activeSelf) {
			line += $" | win panel {ui.WinPanel.Text.text}";
		}
		var winText = scope.GetComponentInChildren<WinText>(true);
		// The win text is read only while the model holds a win above zero and the text is set.
		if (model.Get<ulong>("WinAmount", 0) > 0 && winText.WinAmountText.text != null) {
			line += $" | win text {winText.WinAmountText.text}";
		}
		return line;
	}
}
