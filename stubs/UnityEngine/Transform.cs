// Stand-in for the Unity engine's Transform and RectTransform: a real parent/child hierarchy with
// world positions and rotations computed through the parents (translate, rotate, scale).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		Transform parentTransform;
		readonly List<Transform> children = new();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get => parentTransform; set => SetParent(value); }
		public int childCount => children.Count;
		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

		public void SetParent(Transform newParent, bool worldPositionStays = true) {
			GetPositionAndRotation(out Vector3 position, out Quaternion rotation);
			parentTransform?.children.Remove(this);
			parentTransform = newParent;
			newParent?.children.Add(this);
			// Only position and rotation are kept here; Unity also adjusts localScale so that the
			// world scale stays, where it can.
			if (worldPositionStays) {
				SetPositionAndRotation(position, rotation);
			}
			EngineLoop.Wake(gameObject);
		}

		public Vector3 position {
			get => parent == null ? localPosition : parent.TransformPoint(localPosition);
			set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
		}

		public Quaternion rotation {
			get => parent == null ? localRotation : parent.rotation * localRotation;
			set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
		}

		public Vector3 eulerAngles => rotation.eulerAngles;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 right => rotation * Vector3.right;

		public Vector3 TransformPoint(Vector3 point) {
			Vector3 inParent = localPosition + localRotation * Vector3.Scale(localScale, point);
			return parent == null ? inParent : parent.TransformPoint(inParent);
		}

		public Vector3 InverseTransformPoint(Vector3 point) {
			Vector3 inParent = parent == null ? point : parent.InverseTransformPoint(point);
			Vector3 p = Quaternion.Inverse(localRotation) * (inParent - localPosition);
			// A zero scale squeezes everything to a point; it maps back to the origin.
			static float Divide(float v, float s) => s == 0f ? 0f : v / s;
			return new Vector3(Divide(p.x, localScale.x), Divide(p.y, localScale.y), Divide(p.z, localScale.z));
		}

		public Vector3 TransformVector(Vector3 vector) => TransformPoint(vector) - TransformPoint(Vector3.zero);

		public void GetPositionAndRotation(out Vector3 position, out Quaternion rotation) {
			position = this.position;
			rotation = this.rotation;
		}

		public void SetPositionAndRotation(Vector3 position, Quaternion rotation) {
			this.rotation = rotation;
			this.position = position;
		}

		public void SetLocalPositionAndRotation(Vector3 position, Quaternion rotation) {
			localPosition = position;
			localRotation = rotation;
		}
	}

	/// <summary>
	/// Anchors sit at the parent's pivot, so anchoredPosition is the local position's x and y; the
	/// rect is sizeDelta placed around the pivot.
	/// </summary>
	public class RectTransform : Transform {
		public Vector2 sizeDelta;
		public Vector2 pivot = new(0.5f, 0.5f);

		public Vector2 anchoredPosition {
			get => localPosition;
			set => localPosition = new Vector3(value.x, value.y, localPosition.z);
		}

		public Rect rect => new(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

		/// <summary>Bottom-left, top-left, top-right, bottom-right.</summary>
		public void GetLocalCorners(Vector3[] corners) {
			Rect r = rect;
			corners[0] = new Vector3(r.x, r.y);
			corners[1] = new Vector3(r.x, r.y + r.height);
			corners[2] = new Vector3(r.x + r.width, r.y + r.height);
			corners[3] = new Vector3(r.x + r.width, r.y);
		}

		public void GetWorldCorners(Vector3[] corners) {
			GetLocalCorners(corners);
			for (int i = 0; i < 4; i++) {
				corners[i] = TransformPoint(corners[i]);
			}
		}
	}
}
