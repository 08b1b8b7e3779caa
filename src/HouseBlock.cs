/*
 * Moves a tower block from where it is held onto the tower top, or tips it off the edge instead.
 * Both drop methods show the current floor's multiplier, move the shared TowerAnchor to the
 * landing point, reparent the block and build a chain of timed steps in Path. A landing stores the
 * block as LastPlacedBlock. A fall appends AddFallToPath, which pivots on that stored block and
 * raises OutL_UI or OutR_UI for MissUIHandler.
 */
using UnityEngine;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Path;
using TMPro;
using System;

namespace SolreTec.Tower {
	public class HouseBlock : Binder {
		public RectTransform TopPoint;
		public RectTransform ImageTr;
		public bool RoofObj;

		public Animator Anima;
		public TextMeshProUGUI ValueText;
		public Vector2 WireAnchoredPos;
		[NonSerialized] RectTransform m_tr;
		public RectTransform rectTransform {
			get {
				if (m_tr == null) {
					m_tr = GetComponent<RectTransform>();
				}
				return m_tr;
			}
		}
		/// <summary>
		/// Shows the value in hundredths with two decimals, so 1250 becomes 12.50. ShowFlag is set
		/// to callShowFlag, so a call with the default also hides the flag.
		/// </summary>
		public void SetFlagText(ulong value, bool callShowFlag = false) {
			if (ValueText) {
				ValueText.text = $"{value / 100d:F2}";
			}
			if (Anima) {
				Anima.SetBool("ShowFlag", callShowFlag);
			}
		}
		private AnimationCurve xEasing, yEasing;

		public void DropAnimation(Vector3 endPos, AnimationCurve x, AnimationCurve y, bool rightSide, bool fall) {
			// KfValues is indexed by CurrentFloor, so the floor must already be a valid index when
			// the drop starts.
			SetFlagText(Model.Get<ulong[]>("KfValues")[Model.GetInt("CurrentFloor", 0)]);
			var anchor = Model.Get<RectTransform>("TowerAnchor");
			anchor.position = endPos;
			// worldPositionStays is true, so the block keeps its on-screen place and the tween
			// starts from where it was held.
			transform.SetParent(Model.Get<GameLogic>("GameLogicInstance").HousePartsParent, true);
			transform.GetPositionAndRotation(out var startPos, out var startRot);
			xEasing = x;
			yEasing = y;
			// Each axis moves from startPos to the anchor through its own curve, and LerpUnclamped
			// lets a curve above 1 overshoot. The anchor position is read on each update rather
			// than copied, while the rotation eases back to upright.
			Path = CPath.Create().EasingLinear(0.24f, 0, 1, t => {
				var pos = new Vector3(Mathf.LerpUnclamped(startPos.x, anchor.position.x, xEasing.Evaluate(t)), Mathf.LerpUnclamped(startPos.y, anchor.position.y, yEasing.Evaluate(t)), anchor.position.z);
				transform.SetPositionAndRotation(pos, Quaternion.Lerp(startRot, Quaternion.identity, t));
			}).Action(() => {
				if (!fall) {
					Model.Set("LastPlacedBlock", this);
					if (Anima) {
						Anima.SetBool("ShowFlag", true);
					}
				}
			});
			if (fall) {
				AddFallToPath(rightSide);
			}
		}
		public void DropAnimationSlip(Vector3 endPos, AnimationCurve x, AnimationCurve y, bool rightSide, bool fall) {
			SetFlagText(Model.Get<ulong[]>("KfValues")[Model.GetInt("CurrentFloor", 0)]);
			var anchor = Model.Get<RectTransform>("TowerAnchor");
			anchor.position = endPos;
			transform.SetParent(Model.Get<GameLogic>("GameLogicInstance").HousePartsParent, true);
			transform.GetPositionAndRotation(out var startPos, out var startRot);
			xEasing = x;
			yEasing = y;
			// The first phase covers only 70% of the horizontal distance, so start x 0 and end x
			// 10 give 7, while y lands fully.
			var slipX = Mathf.Lerp(startPos.x, endPos.x, 0.7f);
			var slideTime = 0.5f;
			if (fall) {
				slideTime = UnityEngine.Random.Range(0.1f, 0.2f);
			}
			Path = CPath.Create().EasingLinear(0.24f, 0, 1, t => {
				var pos = new Vector3(Mathf.LerpUnclamped(startPos.x, slipX, xEasing.Evaluate(t)), Mathf.LerpUnclamped(startPos.y, anchor.position.y, yEasing.Evaluate(t)), anchor.position.z);
				transform.SetPositionAndRotation(pos, Quaternion.Lerp(startRot, Quaternion.identity, t));
			}).Action(() => { startPos = transform.position; })
			.EasingCircEaseOut(slideTime, 0, 1, t => {
				transform.position = new Vector3(Mathf.LerpUnclamped(startPos.x, anchor.position.x, t), anchor.position.y, anchor.position.z);
			}).Action(() => {
				if (!fall) {
					Model.Set("LastPlacedBlock", this);
					if (Anima) {
						Anima.SetBool("ShowFlag", true);
					}
				}
			});
			if (fall) {
				AddFallToPath(rightSide);
			}
		}

		private void AddFallToPath(bool rightSide) {
			var posStart = Vector3.zero;
			var posEnd = Vector3.zero;
			Path.Action(() => {
				// Reads LastPlacedBlock when the step runs; on the first floor it is the base, which
				// GameLogic stores on RestartGame.
				var lastPoint = Model.Get<HouseBlock>("LastPlacedBlock").TopPoint;
				var corners = new Vector3[4];
				// World corners come as bottom-left, top-left, top-right, bottom-right, so index 2
				// pivots the image on the previous block's top-right corner and index 1 on its
				// top-left, making it tip over that edge.
				lastPoint.GetWorldCorners(corners);
				if (rightSide) {
					ImageTr.SetPivotInWorldSpace(corners[2]);
				} else {
					ImageTr.SetPivotInWorldSpace(corners[1]);
				}
			}).EasingLinear(0.3f, 0, 1, t => {
				if (rightSide) {
					ImageTr.rotation = Quaternion.Lerp(Quaternion.identity, Quaternion.Euler(0, 0, -80), t);
				} else {
					ImageTr.rotation = Quaternion.Lerp(Quaternion.identity, Quaternion.Euler(0, 0, 80), t);
				}
			}).Action(() => {
				// Aims 5 units down and half a unit outward from the tipped position, then tells
				// MissUIHandler which side missed.
				posStart = transform.position;
				if (rightSide) {
					posEnd = posStart + new Vector3(0.5f, -5f, 0);
					Model.EventManager.Invoke("OutR_UI");
				} else {
					posEnd = posStart + new Vector3(-0.5f, -5f, 0);
					Model.EventManager.Invoke("OutL_UI");
				}
			}).EasingLinear(1f, 0, 1, t => {
				if (rightSide) {
					ImageTr.rotation = Quaternion.Lerp(Quaternion.Euler(0, 0, -80), Quaternion.Euler(0, 0, -125), t);
				} else {
					ImageTr.rotation = Quaternion.Lerp(Quaternion.Euler(0, 0, 80), Quaternion.Euler(0, 0, 125), t);
				}
				transform.position = Vector3.Lerp(posStart, posEnd, t);
			});
		}
	}
}
