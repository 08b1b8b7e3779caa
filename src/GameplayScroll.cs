/*
 * Scrolls a rect by offsets received on ScrollScreenEvent and snaps it back on ScrollReset.
 * Offsets are always measured from the rect's position at start. Each scroll cancels the one in
 * progress and eases from the current position to initPos plus offset times DistanceMultiplier
 * over ScrollTime. In OnlyY mode only y moves, and each step publishes BGHeight, which
 * BGObjectsLayerT polls to spawn background objects.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.Path;
using UnityEngine;

namespace SolreTec.Tower {
	public class GameplayScroll : Binder {

		[System.NonSerialized]
		private RectTransform m_tr;
		public RectTransform rectTransform { get { if (m_tr == null) m_tr = GetComponent<RectTransform>(); return m_tr; } }

		public bool OnlyY;
		public float DistanceMultiplier = 1f;
		public float ScrollTime = 1f;

		private Vector3 initPos;

		protected override void BindOnStart() {

			initPos = rectTransform.position;
			AutoBind("ScrollReset", Reset);
			AutoBind<Vector3>("ScrollScreenEvent", OnScroll);
		}

		public void Reset() {
			Path?.StopPath();
			rectTransform.position = initPos;
		}

		public void OnScroll(Vector3 offset) {

			Path?.StopPath();
			Vector3 startPos = rectTransform.position;
			Vector3 endPos = initPos + (offset * DistanceMultiplier);

			if (OnlyY) {
				Path = CPath.Create()
					.EasingCircEaseOut(ScrollTime, 0f, 1f, t => {
						// BGHeight is written only on the OnlyY path, after the position is set.
						rectTransform.position = new Vector3(initPos.x, Mathf.Lerp(startPos.y, endPos.y, t), initPos.z);
						Model.Set("BGHeight", -rectTransform.anchoredPosition.y);
					});
			} else {
				Path = CPath.Create()
					.EasingCircEaseOut(ScrollTime, 0f, 1f, t => rectTransform.position = Vector3.Lerp(startPos, endPos, t));
			}
		}
	}
}
