// Stand-in for the maker's UI kit (SolreTec.UI): each widget is a Binder on its own panel and
// only sets texts and shows or hides its panel; nothing is drawn.
using org.ElvoMex.Core;
using org.ElvoMex.Core.Path;
using org.ElvoMex.Core.Translation;
using TMPro;

namespace SolreTec.UI {
	public class LobbyErrorGeneric : Binder {
		public TextMeshProUGUI Message;

		protected override void BindOnStart() {
			// The game is ready again, so an error shown before is over.
			AutoBind("LoadScreenOut", Hide);
		}

		public void Show(string message) {
			Path?.StopPath();
			Message.text = message;
			gameObject.SetActive(true);
		}

		public void ShowTimed(float seconds, string message) {
			Show(message);
			Path = CPath.Create().EasingLinear(seconds, 0f, 1f, _ => { }).Action(Hide);
		}

		public void NegativeBalance() => ShowTimed(2f, Text.Get("app.errors.negativebalance"));

		void Hide() => gameObject.SetActive(false);
	}

	/// <summary>Counts up to the win, hides after time, then its coins carry the win to the balance.</summary>
	public class WinPanelAnimations : Binder {
		public TextMeshProUGUI Text;
		public WinToBalanceVFX ToBalance;

		public void ShowTimed(float time, ulong value, float counterMultiplier) {
			Path?.StopPath();
			gameObject.SetActive(true);
			Path = CPath.Create()
				.EasingLinear(counterMultiplier, 0f, 1f, t => Text.text = GameUtils.FormatValue((ulong)(value * (double)t)))
				.EasingLinear(time - counterMultiplier, 0f, 1f, _ => { })
				.Action(() => {
					gameObject.SetActive(false);
					ToBalance.Play();
				});
		}
	}

	/// <summary>Held for HoldTime, it raises ExitToLobbyEvent; StopHold cancels.</summary>
	public class ExitingTooltip : Binder {
		public float HoldTime = 2f;

		public void StartHold() {
			Path?.StopPath();
			Path = CPath.Create().EasingLinear(HoldTime, 0f, 1f, _ => { }).Action(() => Model.EventManager.Invoke("ExitToLobbyEvent"));
		}

		public void StopHold() => Path?.StopPath();
	}

	/// <summary>Counts its text to the money value under Key whenever the model changes Key.</summary>
	public class CurrencyDataBindAnimatedPro : Binder {
		public string Key;
		public TextMeshProUGUI Text;
		float shown;

		protected override void BindOnStart() {
			Model.Changed += key => {
				if (key == Key) {
					Path?.StopPath();
					Path = CPath.Create().EasingLinear(0.5f, shown, Model.Get<ulong>(Key, 0), Show);
				}
			};
			Show(Model.Get<ulong>(Key, 0));
		}

		void Show(float value) {
			shown = value;
			Text.text = GameUtils.FormatValue((ulong)System.MathF.Round(value));
		}
	}
}
