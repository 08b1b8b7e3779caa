/*
 * Drives the claw that carries the next house block. When a bet is awaited it picks and attaches a
 * block and swings it back and forth. On drop it picks a landing spot and an animation from the
 * swing angle and the win flag. OnBetAwait must run before OnDrop so that Block is set. GameLogic,
 * fetched from the model, supplies the block prefabs and target positions. ToRight is written by
 * the looping swing path and records which way the claw is moving; OnDrop compares it with the
 * side of the tilt.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.Path;
using System;
using UnityEngine;

namespace SolreTec.Tower {
	public class Claw : Binder {

		[NonSerialized]
		private RectTransform m_tr;
		/// <summary>
		/// The RectTransform is fetched once on first access and cached.
		/// </summary>
		public RectTransform rectTransform { get { if (m_tr == null) m_tr = GetComponent<RectTransform>(); return m_tr; } }

		public Vector2 UpPos;
		public Vector2 DownPos;

		[Space(5)]
		public Transform WireObj;
		public Transform RoofWireObj;

		[Space(5)]
		public HouseBlock Block;
		[Space(5)]
		public bool ToRight;
		[Space(5)]
		public float SwingTime = 3f;

		[Space(5)]
		public AnimationCurve StraightFallCurve;

		[Space(5)]
		public AnimationCurve SlightSlipX;
		public AnimationCurve SlightSlipY;

		[Space(5)]
		public AnimationCurve SwingWinX;
		public AnimationCurve SwingWinY;
		public float AngleMax = 45f;

		private CPath UpDownPath;
		private CPath HideWirePath;
		protected override void BindOnStart() {

			AutoBind("RestartGame", OnRestart);
			AutoBind("TakeMoney", OnTake);
			AutoBind<bool>("TowerDrop", OnDrop);
			AutoBind("AwaitingBet", OnBetAwait);
		}

		private void OnRestart() {
			if (Block != null) {
				Destroy(Block.gameObject);
			}
		}

		private void OnTake() {
			ClawUp();
		}

		public void OnBetAwait() {
			GameLogic logic = Model.Get<GameLogic>("GameLogicInstance", null);

			// With TowerFloorSize 10, CurrentFloor 8 gives 10 >= 10 and picks the gold roof, while
			// floor 7 gives 9 and picks a random house block.
			if (Model.GetInt("CurrentFloor", 0) + 2 >= Model.GetInt("TowerFloorSize", 0)) {
				Block = Instantiate(logic.GoldRoofPref);
			} else {
				Block = Instantiate(logic.HouseBlocksPref[UnityEngine.Random.Range(0, logic.HouseBlocksPref.Length)]);
			}

			// Roof blocks hang from RoofWireObj and normal blocks from WireObj; a scale of zero
			// hides the unused wire.
			if (Block.RoofObj) {
				Block.transform.SetParent(RoofWireObj);
				WireObj.localScale = Vector3.zero;
				RoofWireObj.localScale = Vector3.one;
			} else {
				Block.transform.SetParent(WireObj);
				WireObj.localScale = Vector3.one;
				RoofWireObj.localScale = Vector3.zero;
			}

			// SetParent keeps world position by default, so the block's local placement is reset
			// to the wire offset, unit scale and no rotation.
			Block.rectTransform.anchoredPosition = Block.WireAnchoredPos;
			Block.rectTransform.localScale = Vector3.one;
			Block.rectTransform.localRotation = Quaternion.identity;

			ClawDown();

			Path?.StopPath();
			// The swing loops. In the first half t goes from 0 to 1 with ToRight true; in the
			// second half it goes from 1 back to 0 with ToRight false. Each half lasts SwingTime /
			// 2.
			Path = CPath.Create()
					.Action(() => ToRight = true)
					.EasingCubicEaseInOut(SwingTime * 0.5f, 0f, 1f, Swing)
					.Action(() => ToRight = false)
					.EasingCubicEaseInOut(SwingTime * 0.5f, 1f, 0f, Swing);
			Path.Loop = true;
		}

		public void Swing(float t) {

			// A t of 0 gives -AngleMax, 0.5 gives upright and 1 gives +AngleMax. The wires take
			// the claw's rotation 70% of the way back to upright, so they tilt less than the claw.
			transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Lerp(-AngleMax, AngleMax, t));
			Quaternion wireRotation = Quaternion.Lerp(transform.rotation, Quaternion.identity, 0.7f);
			WireObj.rotation = wireRotation;
			RoofWireObj.rotation = wireRotation;
		}

		public void OnDrop(bool win) {

			ClawUp();

			// Tilt magnitude in degrees: 0 when hanging straight, and the same value whichever
			// side the claw leans to.
			float angle = Vector2.Angle(Vector2.down, -transform.up);

			// Check if we are rotated to the right
			bool checkRight = Vector2.Dot(Vector2.down, transform.right) < 0;
			// checkRight is true when the z rotation is positive, which is Swing's t above 0.5.
			Vector3 targetPos = Vector3.zero;

			AnimationCurve curveX, curveY;
			GameLogic logic = Model.Get<GameLogic>("GameLogicInstance", null);

			// [WIN]
			if (win) {

				if (angle <= 12.5f) {
					// From -12.5 to 12.5 degrees (right or left doesn't matter)

					targetPos = logic.GetDirectWinPos(Block.transform.position.x);
					curveX = StraightFallCurve;
					curveY = StraightFallCurve;

					Block.DropAnimation(targetPos, curveX, curveY, checkRight, false);
				} else if (angle <= 40f) {
					// From 12.5 to 40 degrees

					if (checkRight == ToRight) {
						curveX = SwingWinX;
						curveY = SwingWinY;
						targetPos = logic.GetEdgeWinPos(checkRight);

						Block.DropAnimation(targetPos, curveX, curveY, checkRight, false);
					} else {
						curveX = SlightSlipX;
						curveY = SlightSlipY;
						targetPos = logic.GetEdgeWinPos(!checkRight);

						Block.DropAnimationSlip(targetPos, curveX, curveY, !checkRight, false);
					}
				} else {
					// Above 40 degrees, both left or right

					curveX = SwingWinX;
					curveY = SwingWinY;
					targetPos = logic.GetEdgeWinPos(checkRight);

					Block.DropAnimation(targetPos, curveX, curveY, checkRight, false);
				}
			} else { // [LOSE]

				if (angle <= 12.5f) {
					// Near upright on a loss, the block slips off the edge in the current swing
					// direction.
					targetPos = logic.GetEdgeLosePos(ToRight);
					curveX = SlightSlipX;
					curveY = SlightSlipY;

					Block.DropAnimationSlip(targetPos, curveX, curveY, ToRight, true);
				} else if (angle <= 40f) {

					if (checkRight == ToRight) {
						curveX = SwingWinX;
						curveY = SwingWinY;
						targetPos = logic.GetEdgeLosePos(checkRight);

						Block.DropAnimation(targetPos, curveX, curveY, checkRight, true);
					} else {
						curveX = SlightSlipX;
						curveY = SlightSlipY;
						targetPos = logic.GetEdgeLosePos(!checkRight);

						Block.DropAnimationSlip(targetPos, curveX, curveY, !checkRight, true);
					}
				} else {
					// Above 40 degrees, both left or right

					curveX = SwingWinX;
					curveY = SwingWinY;
					targetPos = logic.GetEdgeLosePos(checkRight);

					Block.DropAnimation(targetPos, curveX, curveY, checkRight, true);
				}
			}

			// Cleared so that OnRestart no longer destroys the dropped block and the next
			// OnBetAwait assigns a fresh one.
			Block = null;
		}

		private void ClawUp() {
			UpDownPath?.StopPath();

			// Nothing happens if the claw is already at UpPos. The start position is captured
			// once, so the lerp runs from wherever the claw was when this was called.
			if (rectTransform.anchoredPosition != UpPos) {
				Vector3 startPos = rectTransform.anchoredPosition;
				UpDownPath = CreateNewPath()
								.EasingCircEaseIn(0.2f, 0f, 1f, t => { rectTransform.anchoredPosition = Vector3.Lerp(startPos, UpPos, t); });
			}
		}

		private void ClawDown() {
			UpDownPath?.StopPath();

			// This mirrors ClawUp, with a slower ease-out toward DownPos.
			if (rectTransform.anchoredPosition != DownPos) {
				Vector3 startPos = rectTransform.anchoredPosition;
				UpDownPath = CreateNewPath()
								.EasingCircEaseOut(0.3f, 0f, 1f, t => { rectTransform.anchoredPosition = Vector3.Lerp(startPos, DownPos, t); });
			}
		}
	}
}
