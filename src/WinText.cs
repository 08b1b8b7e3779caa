/*
 * Shows the won amount in an animation on TakeMoney and on GameWon, and plays the coin effect with
 * the win-sum display.
 */
using UnityEngine;
using org.ElvoMex.Core;
using SolreTec.Common.Device;
using org.ElvoMex.Core.FiniteStateMachine;
using static SolreTec.Common.Device.ECustomInputCode;
using static SolreTec.Common.Device.EButtonMode;
using SolreTec.CommonStates;
using com.ixdator.towermania_game_v0;
using UniRx;
using TMPro;

namespace SolreTec.Tower {
    public class WinText : Binder
    {
        public Animator Anima;
        public TextMeshProUGUI WinAmountText;
        public ParticleSystem Coins;

        protected override void BindOnStart() {
            AutoBind("TakeMoney", OnTake);
            AutoBind("GameWon", OnWin);
        }
        private void OnTake() {
            // Invoke calls take by its string name after 0.33, so renaming take breaks this
            // without a compile error.
            Invoke("take", 0.33f);
        }
        private void take() {
            WinAmountText.text = GameUtils.FormatValue(Model.Get<ulong>("WinAmount", 0));
            Anima.SetTrigger("Take");
        }
        private void OnWin() {
            WinAmountText.text = GameUtils.FormatValue(Model.Get<ulong>("WinAmount", 0));
            Anima.SetTrigger("Win");
        }
        /// <summary>
        /// Plays the coins and shows the stored WinAmount through UI_ShowWinSum.
        /// </summary>
        public void PlayPS() {
            Coins.Play();
            Model.EventManager.Invoke("UI_ShowWinSum", Model.Get<ulong>("WinAmount", 0ul), 3.0f, 1f);
        }
    }
}
