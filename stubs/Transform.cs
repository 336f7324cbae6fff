// Stand-in for Unity's Transform: local position, rotation and scale composed through the parents.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[System.NonSerialized] internal Transform parent_;
		[System.NonSerialized] internal List<Transform> children_ = new List<Transform>();
		[System.NonSerialized] internal Vector3 localPosition_;
		[System.NonSerialized] internal Quaternion localRotation_ = Quaternion.identity;
		[System.NonSerialized] internal Vector3 localScale_ = Vector3.one;

		public Vector3 localPosition { get { return localPosition_; } set { localPosition_ = value; } }
		public Quaternion localRotation { get { return localRotation_; } set { localRotation_ = value; } }
		public Vector3 localScale { get { return localScale_; } set { localScale_ = value; } }
		public Vector3 localEulerAngles { get { return localRotation_.eulerAngles; } set { localRotation_ = Quaternion.Euler(value); } }

		public Quaternion rotation
		{
			get { return parent_ == null ? localRotation_ : parent_.rotation * localRotation_; }
			set { localRotation_ = parent_ == null ? value : Quaternion.Inverse(parent_.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		/// <summary>
		/// This is a plain component-wise product of the parents' scales. Unity's lossyScale is
		/// taken from the world matrix, so under a rotated, non-uniformly scaled parent it can
		/// differ from this stub.
		/// </summary>
		public Vector3 lossyScale { get { return parent_ == null ? localScale_ : Vector3.Scale(parent_.lossyScale, localScale_); } }

		public Vector3 position
		{
			get { return parent_ == null ? localPosition_ : parent_.TransformPoint(localPosition_); }
			set { localPosition_ = parent_ == null ? value : parent_.InverseTransformPoint(value); }
		}

		public Vector3 TransformPoint(Vector3 local) { return position + rotation * Vector3.Scale(lossyScale, local); }
		public Vector3 InverseTransformPoint(Vector3 world)
		{
			Vector3 s = lossyScale;
			Vector3 v = Quaternion.Inverse(rotation) * (world - position);
			return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
		}

		public Transform parent { get { return parent_; } set { SetParent(value, true); } }
		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			bool wasActive = gameObject.activeInHierarchy;
			List<GameObject> before = wasActive ? Subtree(true) : null;
			parent_?.children_.Remove(this);
			parent_ = p;
			p?.children_.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScale_ = new Vector3(ps.x == 0 ? 0 : scale.x / ps.x, ps.y == 0 ? 0 : scale.y / ps.y, ps.z == 0 ? 0 : scale.z / ps.z);
			}
			if (gameObject.template_ || Engine.loading_)
				return;
			if (!wasActive && gameObject.activeInHierarchy)
				Engine.Activate(gameObject);
			else if (wasActive && !gameObject.activeInHierarchy)
				Engine.Deactivate(before);
		}

		/// <summary>Moves in the object's own space, as Unity's default Space.Self does.</summary>
		public void Translate(float x, float y, float z) { position += rotation * new Vector3(x, y, z); }

		public int childCount { get { return children_.Count; } }
		public Transform GetChild(int index) { return children_[index]; }
		/// <summary>
		/// Only direct children are matched here, by whole name. Unity's Transform.Find also
		/// accepts a slash-separated path that reaches deeper descendants.
		/// </summary>
		public Transform Find(string n) { return children_.Find(c => c.name == n); }
		public Transform FindChild(string n) { return Find(n); }
		public IEnumerator GetEnumerator() { return children_.ToArray().GetEnumerator(); }

		/// <summary>This object and its descendants, depth first; inactive branches only when asked.</summary>
		internal List<GameObject> Subtree(bool includeInactive)
		{
			List<GameObject> list = new List<GameObject>();
			Collect(list, includeInactive);
			return list;
		}

		void Collect(List<GameObject> list, bool includeInactive)
		{
			if (!includeInactive && !gameObject.activeSelf)
				return;
			list.Add(gameObject);
			foreach (Transform c in children_)
				c.Collect(list, includeInactive);
		}
	}
}
