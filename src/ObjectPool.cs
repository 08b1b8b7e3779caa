using System.Collections.Generic;
using UnityEngine;

namespace SolreTec.Tower {
	/// <summary>
	/// Hands out copies of Prefab under Parent, reusing the inactive ones first.
	/// </summary>
	public class ObjectPool<T> : MonoBehaviour where T : Component {

		public T Prefab;
		public Transform Parent;

		private readonly List<T> items = new();

		public T GetItem() {

			foreach (T item in items) {
				if (!item.gameObject.activeSelf) {
					item.gameObject.SetActive(true);
					return item;
				}
			}

			T res = Instantiate(Prefab, Parent);
			items.Add(res);
			return res;
		}

		public void ResetPool() {

			foreach (T item in items) {
				item.gameObject.SetActive(false);
			}
		}
	}
}
