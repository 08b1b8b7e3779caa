using org.ElvoMex.Core;
using SolreTec.CommonStates;
using System.Collections.Generic;
using System.Linq;
using ZalmeNo.Internal.Proto.CubeGames;

namespace SolreTec.Tower {
	/// <summary>
	/// Writes what the server sends into the model of the player it belongs to.
	/// </summary>
	public static class ServerToClient {

		private static Model ModelOf(int playerIndex) => BinderScopeExt.Get(playerIndex).Model;

		/// <summary>
		/// Without animation the shown balance stays behind until SyncBalance is raised, as
		/// WinToBalanceVFX does when its coins arrive.
		/// </summary>
		public static void Upd_Balance(PBalance balance, bool doAnimation) {
			Model model = ModelOf((int)balance.PlaceId);
			model.Set("BalanceValue", balance.Balance);
			if (doAnimation) {
				model.EventManager.Invoke("SyncBalance");
			}
		}

		public static void Upd_Kfs(int playerIndex, IList<ulong> kfs) {
			ModelOf(playerIndex).Set("KfValues", kfs.ToArray());
		}

		public static void Upd_BetArr(int playerIndex, IList<ulong> bets) {
			Model model = ModelOf(playerIndex);
			model.Set("BetArray", bets.ToArray());
			model.Set("MaxBetIndex", bets.Count - 1);
			CheckAndSetValidBet(playerIndex);
		}

		/// <summary>
		/// An index past the last bet goes back to the first, so stepping the index cycles the bets.
		/// </summary>
		public static void CheckAndSetValidBet(int playerIndex) {
			Model model = ModelOf(playerIndex);
			int index = model.GetInt("BetArrayIndex", 0);
			if (index > model.GetInt("MaxBetIndex", 0) || index < 0) {
				index = 0;
			}
			model.Set("BetArrayIndex", index);
			model.Set("BetValue", model.Get<ulong[]>("BetArray")[index]);
			model.EventManager.Invoke("OnBetValueChanged");
		}
	}
}
