/*
 * Moves and spins a pooled background object each frame by its own speed scaled by
 * DistanceMultiplier. It deactivates the object once it drifts farther than its layer's
 * MaxDistance from the layer's TargetParent. Layer must be set before the first Update.
 */
using UnityEngine;

namespace SolreTec.Tower {
	public class BGScrollObjectT : MonoBehaviour {

		public Vector2 InitRect;
		public BGObjectsLayerT Layer;
		public float DistanceMultiplier = 1f;
		public Vector2 SelfSpeed;
		public float RotationSpeed;

		private void Update() {

			Vector3 movement = DistanceMultiplier * Time.deltaTime * SelfSpeed;
			float startRot = transform.eulerAngles.z;

			Quaternion rotation = Quaternion.Euler(0f, 0f, startRot + RotationSpeed * Time.deltaTime);
			transform.SetLocalPositionAndRotation(transform.localPosition + movement, rotation);

			if (IsOutOfContainer()) {
				gameObject.SetActive(false);
			}
		}

		public void SetScale(float scale) {
			// Sizes from InitRect, so repeated calls don't compound.
			gameObject.GetComponent<RectTransform>().sizeDelta = InitRect * scale;
		}

		private bool IsOutOfContainer() {

			return Vector2.Distance(transform.position, Layer.TargetParent.position) > Layer.MaxDistance;
		}
	}
}
