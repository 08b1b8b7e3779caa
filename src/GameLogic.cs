/*
 * Builds and tracks the tower. On restart it clears the house parts and places the base; for a
 * resumed game it also rebuilds floors up to CurrentFloor. On a bet it scrolls the view to the
 * top, and on take it flies a roof onto the top. The model entry LastPlacedBlock is the shared
 * state: handlers and the position helpers read it, and OnGameRestart and OnTake's path write it.
 * The Get*Pos helpers, which Claw calls when dropping, measure the top block's TopPoint rect and
 * refresh TotalHeight as a side effect.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.Path;
using UnityEngine;

namespace SolreTec.Tower {
	public class GameLogic : Binder {

		/// <summary>
		/// Inset from each top edge that keeps winning landings inside the block.
		/// </summary>
		private float winXOffset = 0.25f;
		/// <summary>
		/// Largest overhang past the edge for losing landings.
		/// </summary>
		private float loseXOffset = 0.1f;

		public Transform HousePartsParent;
		public Transform GroundPoint;
		public float TotalHeight;

		[Space(5)]
		public RectTransform PointPref;
		public HouseBlock HouseBasePref;
		public HouseBlock[] HouseBlocksPref;
		public HouseBlock NormalRoofPref;
		public HouseBlock GoldRoofPref;

		[Space(5)]
		public GameObject DropTip;

		[Space(5)]
		public Transform TakeRoofSpawnPos;

		private HouseBlock baseBlock;
		protected override void BindOnStart() {

			AutoBind("RestartGame", OnGameRestart);
			AutoBind("AwaitingBet", OnBetAwait);
			AutoBind("TowerDrop", OnTowerDrop);
			AutoBind("TakeMoney", OnTake);
		}

		public void OnGameRestart() {

			Model.EventManager.Invoke("ScrollReset");
			// The drop tip shows only on a fresh game, when CurrentFloor is below zero.
			DropTip.SetActive(Model.GetInt("CurrentFloor", 0) < 0);

			foreach (Transform child in HousePartsParent) {
				Destroy(child.gameObject);
			}

			// TowerAnchor marks the point OnTake later flies the roof to.
			Model.Set("TowerAnchor", Instantiate(PointPref, GroundPoint.position, Quaternion.identity, HousePartsParent));
			HouseBlock block = Instantiate(HouseBasePref, GroundPoint.position, Quaternion.identity, HousePartsParent);
			baseBlock = block;

			TotalHeight = block.TopPoint.position.y;

			// We are on a floor that was destroyed. Revive the Tower!
			if (Model.GetInt("CurrentFloor", 0) > -1) {
				// This runs CurrentFloor + 1 times. With CurrentFloor 2, i takes -1, 0 and 1,
				// stacking three blocks on the base, each at a random win spot on the block below.
				for (int i = -1; i < Model.GetInt("CurrentFloor", 0); i++) {
					Vector3 pos = GetRandomWinPos(block);
					block = Instantiate(HouseBlocksPref[Random.Range(0, HouseBlocksPref.Length)], pos, Quaternion.identity, HousePartsParent);
					TotalHeight = block.TopPoint.position.y;
				}

				// KfValues needs an entry at index CurrentFloor. Only the top block gets its flag
				// shown.
				block.SetFlagText(Model.Get<ulong[]>("KfValues")[Model.GetInt("CurrentFloor", 0)], true);
			}

			// With no floors rebuilt, this is the base block.
			Model.Set("LastPlacedBlock", block);
		}

		public void OnBetAwait() {
			HouseBlock lastPlacedBlock = Model.Get<HouseBlock>("LastPlacedBlock");
			TotalHeight = lastPlacedBlock.TopPoint.position.y;

			// Scroll screen to current top point
			if (Model.GetInt("CurrentFloor", 0) > -1) {

				// With the base at y 0 and the top at y 10, offset.y is 0 - 10 + 3 = -7.
				// GameplayScroll adds this, times its multiplier, to its starting position.
				Vector3 offset = baseBlock.transform.position - lastPlacedBlock.TopPoint.position + (Vector3.up * 3f);
				Model.EventManager.Invoke("ScrollScreenEvent", offset);
			}
		}

		public void OnTowerDrop() {
			DropTip.SetActive(false);

			HouseBlock lastPlacedBlock = Model.Get<HouseBlock>("LastPlacedBlock");
			if (lastPlacedBlock.Anima != null) {
				lastPlacedBlock.Anima.SetBool("ShowFlag", false);
			}
		}

		public void OnTake() {

			HouseBlock block = Model.Get<HouseBlock>("LastPlacedBlock");
			HouseBlock roof = Instantiate(NormalRoofPref, TakeRoofSpawnPos.position, Quaternion.identity, HousePartsParent);
			roof.transform.rotation = Quaternion.identity;
			roof.transform.localScale = Vector3.one;

			RectTransform anchor = Model.Get<RectTransform>("TowerAnchor");
			// The anchor is moved to the current top, so the roof's lerp target is that point.
			anchor.position = block.TopPoint.position;

			Path?.StopPath();
			Vector3 startPos = roof.transform.position;
			// LastPlacedBlock switches to the roof only once the roof arrives.
			Path = CPath.Create()
						.EasingLinear(0.33f, 0f, 1f, t => roof.transform.position = Vector3.Lerp(startPos, anchor.position, t))
						.Action(() => Model.Set("LastPlacedBlock", roof));
		}

		/// <summary>
		/// Returns a random point on the floor that player won.
		/// </summary>
		public Vector3 GetRandomWinPos() {
			HouseBlock lastBlock = Model.Get<HouseBlock>("LastPlacedBlock");

			return GetRandomWinPos(lastBlock);
		}

		/// <summary>
		/// Do not use this unless its for initial spawn.
		/// </summary>
		public Vector3 GetRandomWinPos(HouseBlock last) {

			TotalHeight = last.TopPoint.position.y;

			Vector3[] corners = new Vector3[4];
			last.TopPoint.GetWorldCorners(corners);

			// corners[1] and corners[2] are TopPoint's top-left and top-right. With their x at -1
			// and 1 and the 0.25 inset, x falls in [-0.75, 0.75].
			return new Vector3(Random.Range(corners[1].x + winXOffset, corners[2].x - winXOffset), TotalHeight, last.rectTransform.position.z);
		}

		public Vector3 GetEdgeWinPos(bool right) {
			HouseBlock lastPlacedBlock = Model.Get<HouseBlock>("LastPlacedBlock");
			TotalHeight = lastPlacedBlock.TopPoint.position.y;
			Vector3[] corners = new Vector3[4];
			lastPlacedBlock.TopPoint.GetWorldCorners(corners);
			float x;

			if (right) {
				// On the right, x ranges from TopPoint's pivot x to the inset right edge; the left
				// branch mirrors this.
				x = Random.Range(lastPlacedBlock.TopPoint.position.x, corners[2].x - winXOffset);
			} else {
				x = Random.Range(corners[1].x + winXOffset, lastPlacedBlock.TopPoint.position.x);
			}

			return new Vector3(x, TotalHeight, lastPlacedBlock.rectTransform.position.z);
		}

		public Vector3 GetDirectWinPos(float x) {
			HouseBlock lastPlacedBlock = Model.Get<HouseBlock>("LastPlacedBlock");
			TotalHeight = lastPlacedBlock.TopPoint.position.y;
			Vector3[] corners = new Vector3[4];
			lastPlacedBlock.TopPoint.GetWorldCorners(corners);

			// Clamps the block's current x into the inset top span, so a straight fall lands under
			// where the block hung.
			x = Mathf.Max(x, corners[1].x + winXOffset);
			x = Mathf.Min(x, corners[2].x - winXOffset);

			return new Vector3(x, TotalHeight, lastPlacedBlock.rectTransform.position.z);
		}

		public Vector3 GetEdgeLosePos(bool right) {
			HouseBlock lastPlacedBlock = Model.Get<HouseBlock>("LastPlacedBlock");
			TotalHeight = lastPlacedBlock.TopPoint.position.y;
			Vector3[] corners = new Vector3[4];
			lastPlacedBlock.TopPoint.GetWorldCorners(corners);
			float x;

			if (right) {
				// The block lands just beyond the edge, up to loseXOffset (0.1) outside, so it
				// overhangs.
				x = Random.Range(corners[2].x, corners[2].x + loseXOffset);
			} else {
				x = Random.Range(corners[1].x - loseXOffset, corners[1].x);
			}

			return new Vector3(x, TotalHeight, lastPlacedBlock.rectTransform.position.z);
		}
	}
}
