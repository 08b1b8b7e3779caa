/*
 * Routes model events to the main HUD. It flashes on button release and on bet changes, copies the
 * balance into the displayed value and shows the win panel. It also switches input tooltips and
 * error messages. InputTooltips is indexed by role: 0 is the start tooltip, 1 the mid-game one and
 * 2 the hold-to-exit one, which needs an ExitingTooltip component, so the array must hold at least
 * three entries. The Show*Tooltip methods hide every tooltip before showing theirs.
 */
using SolreTec.Common.Device;
using SolreTec.UI;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Path;
using org.ElvoMex.Core.Translation;
using System;
using UnityEngine;

namespace SolreTec {
	public class PlayerMainUI : Binder {
		private static float BalanceChangeAnimTime = 1f;

		public CurrencyDataBindAnimatedPro ViewBalanceText;
		public CurrencyDataBindAnimatedPro ViewBetText;
		public org.ElvoMex.Tools.Anims.AnimCore.AxAnim ClickFlash;
		public org.ElvoMex.Tools.Anims.AnimCore.AxAnim BetFlash;

		[Space(5)]
		public LobbyErrorGeneric ErrorHandler;
		public WinPanelAnimations WinPanel;
		public GameObject[] InputTooltips;

		protected override void BindOnStart() {
			AutoBind("SyncBalance", SyncBalance);
			AutoBind<ulong, float, float>("UI_ShowWinSum", ShowWinSum);
			AutoBind("UI_HideAllTooltips", HideAllTooltips);
			AutoBind("UI_ShowStartTooltip", ShowStartInputTooltip);
			AutoBind("MidGameInputTooltip", ShowMidGameTooltip);
			AutoBind<ECustomInputCode, EButtonMode>("OnPlayerInputEvent", OnClick);
			AutoBind("OnBetValueChanged", BetChanged);
			AutoBind("StartHoldExit", ShowExitingTooltip);
			AutoBind("StopHoldExit", HideExitingTooltip);
			AutoBind("UI_CantLeaveToLobby", ShowCantLeaveToLobbyTooltip);
			AutoBind("UI_InsufficientBalance", ShowInsufficientBalanceTooltip);
			AutoBind("UI_LastRequestError", ShowLastRequestError);
		}

		private void OnClick(ECustomInputCode input, EButtonMode mode) {

			// Flashes only on release, not on press.
			if (mode == EButtonMode.Up) {
				ClickFlash.Play();
			}
		}

		private void BetChanged() {

			// Flashes only while the bet is on screen.
			if (Model.GetBool("BetIsDisplayed", false)) {
				BetFlash.Play();
			}
		}

		public void SyncBalance() {

			// Copies the stored balance into the displayed value and refreshes it; WinToBalanceVFX
			// triggers this when its coins arrive.
			Model.Set("ViewBalance", Model.Get<ulong>("BalanceValue", 0UL));
			Model.Refresh("ViewBalance");
		}

		public void ShowWinSum(ulong value, float time, float counterMultiplier) {

			// A zero win shows no panel.
			if (value == 0UL) {
				return;
			}

			WinPanel.ShowTimed(time, value, counterMultiplier);
		}

		public void HideAllTooltips() {

			foreach (GameObject tooltip in InputTooltips) {
				tooltip.SetActive(false);
			}
		}

		public void ShowStartInputTooltip() {

			HideAllTooltips();
			InputTooltips[0].SetActive(true);
		}

		public void ShowMidGameTooltip() {

			HideAllTooltips();
			InputTooltips[1].SetActive(true);
		}

		public void ShowExitingTooltip() {

			HideAllTooltips();
			GameObject obj = InputTooltips[2];
			obj.SetActive(true);
			obj.GetComponent<ExitingTooltip>().StartHold();
		}

		public void HideExitingTooltip() {

			GameObject obj = InputTooltips[2];
			// The hold is stopped before the tooltip is deactivated.
			obj.GetComponent<ExitingTooltip>().StopHold();
			obj.SetActive(false);
		}

		public void ShowLastRequestError() {

			Exception ex = Model.Get<Exception>("LastRequestError", null);
			ErrorHandler.Show(Text.Get("app.errors.something", ex.Message));
		}

		public void ShowCantLeaveToLobbyTooltip() {
			ErrorHandler.ShowTimed(2f, Text.Get("app.errors.midgameexit"));
		}

		public void ShowInsufficientBalanceTooltip() {
			ErrorHandler.NegativeBalance();
		}
	}
}
