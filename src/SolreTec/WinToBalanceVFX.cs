/*
 * Plays a coin effect that flies from the win display to the balance display over 0.3 s. On
 * arrival it bursts and fires SyncBalance, so the shown balance updates as the coins land. The
 * target position is read on every step, so the flight follows BalanceTr if it moves. Calling Play
 * again cancels the running flight and clears the burst, so the effect restarts from WinTr.
 */
using SolreTec.Common.Device;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Path;
using UnityEngine;

namespace SolreTec {
	public class WinToBalanceVFX : Binder {

		public ParticleSystem Coins;
		public ParticleSystem Blow;

		[Space(5)]
		public Transform WinTr;
		public Transform BalanceTr;

		public void Play() {

			Path?.StopPath();
			Blow.Stop();
			Blow.Clear();

			transform.position = WinTr.position;
			Vector3 startPos = WinTr.position;
			Coins.Play();
			Path = CPath.Create()
					.EasingQuadEaseIn(0.3f, 0f, 1f, t => { transform.position = Vector3.Lerp(startPos, BalanceTr.position, t); })
					.Action(() => {
						transform.position = BalanceTr.position;
						Blow.Play();
						Coins.Stop();
						Model.EventManager.Invoke("SyncBalance");
					});
		}
	}
}
