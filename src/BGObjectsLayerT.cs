/*
 * Spawns pooled background objects along chosen edges of a parent rect as the scrolled height
 * rises. ResetPool is bound to RestartGame. It rebuilds the list of allowed sides, measures the
 * despawn radius and resets every pool. A 0.2 s loop then compares the model's BGHeight value with
 * a moving threshold and calls Spawn. Spawn takes an item from a random pool, places it on a
 * random allowed edge and gives it a random drift, spin, depth multiplier and optional scale.
 * Spawned items read TargetParent and MaxDistance back from this layer to decide when to
 * deactivate.
 */
using org.ElvoMex.Core;
using System.Collections.Generic;
using UnityEngine;

namespace SolreTec.Tower {
	public class BGObjectsLayerT : Binder {

		public RectTransform TargetParent;

		[Space(5)]
		public BGScrollObjectPoolT[] Pools;
		public SpawnSide SpawnSides;

		[Space(5)]
		public float StartSpawnHeight;
		public float StopSpawnHeight;

		[Space(5)]
		public float ObjectDistanceY;
		/// <summary>
		/// Half-width of the random jitter added to each spawn threshold: with 100, each gap is
		/// ObjectDistanceY plus a value in [-100, 100].
		/// </summary>
		public float ObjectYDistanceRandom = 100f;

		[Space(5)]
		public RandomData Rand;

		private RectTransform rt;
		private bool canSpawn;
		private float nextSpawnHeight;

		/// <summary>
		/// Radius, measured in world space around TargetParent, beyond which a spawned object
		/// deactivates itself; ResetPool sets it.
		/// </summary>
		[HideInInspector]
		public float MaxDistance;
		/// <summary>
		/// Side codes are 0 left, 1 top, 2 right and 3 bottom; ResetPool fills this list and
		/// GetSpawnPos samples it.
		/// </summary>
		private List<byte> sides = new (4);

		[System.Serializable]
		public struct RandomData {
			public float RotationSpeedMin;
			public float RotationSpeedMax;

			[Space(5)]
			public Vector2 SelfSpeedMin;
			public Vector2 SelfSpeedMax;

			[Space(5)]
			public float DistanceMin;
			public float DistanceMax;

			[Space(5)]
			public bool ModifyScale;
		}

		[System.Serializable]
		public struct SpawnSide {
			public bool Top;
			public bool Right;
			public bool Left;
			public bool Bottom;
		}

		protected override void BindOnStart() {

			AutoBind("RestartGame", ResetPool);
			AddLoop(CheckForSpawn, 0.2f);
		}

		public void ResetPool() {

			// rt must be set before GetMaxDistanceForObjects reads its corners.
			rt = GetComponent<RectTransform>();
			MaxDistance = GetMaxDistanceForObjects();
			// With StartSpawnHeight 500 and a jitter of 100, the first spawn happens somewhere
			// between a BGHeight of 400 and 600.
			nextSpawnHeight = StartSpawnHeight + Random.Range(-ObjectYDistanceRandom, ObjectYDistanceRandom);

			sides.Clear();
			if (SpawnSides.Left) {
				sides.Add(0);
			}

			if (SpawnSides.Top) {
				sides.Add(1);
			}

			if (SpawnSides.Right) {
				sides.Add(2);
			}

			if (SpawnSides.Bottom) {
				sides.Add(3);
			}

			foreach (BGScrollObjectPoolT pool in Pools) {
				pool.ResetPool();
			}

			canSpawn = true;
		}

		public void CheckForSpawn() {

			// You're too high to waste resources on objects!
			if (Model.GetFloat("BGHeight", 0f) >= StopSpawnHeight) {
				// This latches off; only ResetPool turns spawning back on.
				canSpawn = false;
			}

			if (!canSpawn) {
				return;
			}

			// It's time to spawn an item!
			if (Model.GetFloat("BGHeight", 0f) >= nextSpawnHeight) {
				Spawn();
				// At most one item spawns per tick. The threshold moves up by one gap each time,
				// so a large jump in height is caught up over later ticks.
				nextSpawnHeight += ObjectDistanceY + Random.Range(-ObjectYDistanceRandom, ObjectYDistanceRandom);
			}
		}

		public BGScrollObjectT GetItem() {

			// With int bounds, Random.Range excludes the upper bound, so the index stays within
			// Pools.
			BGScrollObjectT res = Pools[Random.Range(0, Pools.Length)].GetItem();
			res.Layer = this;
			return res;
		}

		public void Spawn() {

			BGScrollObjectT item = GetItem();

			item.transform.localPosition = GetSpawnPos();

			float rotationSpeed = Random.Range(Rand.RotationSpeedMin, Rand.RotationSpeedMax);
			float distanceMultiplier = Random.Range(Rand.DistanceMin, Rand.DistanceMax);

			// Taking the absolute value makes the sign depend only on the spawn side. Items
			// spawned at x above 0 drift left, and all others, x of 0 included, drift right.
			float xSpeed = Mathf.Abs(Random.Range(Rand.SelfSpeedMin.x, Rand.SelfSpeedMax.x));

			// Object is right from center, make it go the other way (to the left)
			if (item.transform.localPosition.x > 0) {
				xSpeed *= -1;
			}

			Vector2 selfSpeed = new Vector2(xSpeed, Random.Range(Rand.SelfSpeedMin.y, Rand.SelfSpeedMax.y));

			item.SelfSpeed = selfSpeed;
			item.RotationSpeed = rotationSpeed;
			item.DistanceMultiplier = distanceMultiplier;

			if (Rand.ModifyScale) {

				// Mathf.Lerp clamps t to [0, 1]. With DistanceMin 0.5, DistanceMax 2 and a
				// multiplier of 1, t is 0.5 and the scale is 0.75; the largest multiplier gives
				// full size.
				float scale = Mathf.Lerp(0.5f, 1.0f, distanceMultiplier / Rand.DistanceMax);
				item.SetScale(scale);
			}
		}

		private Vector3 GetSpawnPos() {

			Vector3[] corners = new Vector3[4];
			// Local corners come in the order bottom-left, top-left, top-right, bottom-right, and
			// the side cases below index into that order.
			TargetParent.GetLocalCorners(corners);

			byte side = sides[Random.Range(0, sides.Count)];
			Vector3 pos;

			switch (side) {
				case 0:
					// The left edge runs from the left x at the parent's y up to the top-left
					// corner; case 2 mirrors this on the right side.
					pos = Vector3.Lerp(new Vector3(corners[0].x, TargetParent.position.y), corners[1], Random.Range(0.0f, 1.0f));
					break;
				case 1:
					pos = Vector3.Lerp(corners[1], corners[2], Random.Range(0.0f, 1.0f));
					break;
				case 2:
					pos = Vector3.Lerp(corners[2], new Vector3(corners[3].x, TargetParent.position.y), Random.Range(0.0f, 1.0f));
					break;
				case 3:
					pos = Vector3.Lerp(corners[3], corners[0], Random.Range(0.0f, 1.0f));
					break;
				default:
					pos = Vector3.Lerp(corners[1], corners[2], Random.Range(0.0f, 1.0f));
					break;
			}

			return pos;
		}

		private float GetMaxDistanceForObjects() {

			Vector3[] corners = new Vector3[4];
			rt.GetWorldCorners(corners);

			// This is the distance from the parent's pivot to this layer's bottom-left world
			// corner.
			return Vector3.Distance(TargetParent.position, corners[0]);
		}
	}
}
