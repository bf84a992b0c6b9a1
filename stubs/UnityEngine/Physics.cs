// Stand-in for the Unity engine's physics (colliders, Rigidbody, CharacterController, Physics): they hold their values; nothing is simulated and no ray hits,
// except trigger contacts: a trigger box overlapping another box gets OnTriggerEnter/Stay/Exit, as a weapon's hit needs.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		/// <summary>
		/// A collider without its own bounds, such as a sphere, capsule or mesh collider here,
		/// gives an empty box at its position, whereas Unity sizes the bounds by the collider's
		/// shape.
		/// </summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		public Vector3 ClosestPointOnBounds(Vector3 position)
		{
			Bounds b = bounds;
			return Vector3.Max(b.min, Vector3.Min(b.max, position));
		}
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		// axis-aligned: rotation is not applied
		public override Bounds bounds
		{
			get
			{
				Vector3 vScale = transform.lossyScale;
				Vector3 vSize = Vector3.Scale(size, vScale);
				return new Bounds(transform.position + Vector3.Scale(center, vScale), new Vector3(Mathf.Abs(vSize.x), Mathf.Abs(vSize.y), Mathf.Abs(vSize.z)));
			}
		}
	}

	public sealed class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
	}

	public sealed class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
	}

	public sealed class MeshCollider : Collider
	{
	}

	public sealed class Rigidbody : Component
	{
		public bool useGravity = true;
		public bool isKinematic;
		public Vector3 velocity;
	}

	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	// no other colliders here: a move goes all the way
	public sealed class CharacterController : Collider
	{
		public CollisionFlags Move(Vector3 motion)
		{
			transform.position += motion;
			return CollisionFlags.None;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public Vector2 textureCoord2;
		public float distance;
		public Collider collider;

		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public static class Physics
	{
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			return false;
		}
	}

	// the trigger contacts of one fixed step: each pair of active boxes, one of them a trigger, whose bounds overlap
	internal static class TriggerContacts
	{
		private static List<KeyValuePair<Collider, Collider>> s_kTouching = new List<KeyValuePair<Collider, Collider>>();

		internal static void Step(IList<GameObject> aRoots)
		{
			List<Collider> aAll = new List<Collider>();
			foreach (GameObject kRoot in aRoots)
				if (kRoot.activeInHierarchy)
					aAll.AddRange(kRoot.GetComponentsInChildren<BoxCollider>());
			aAll.RemoveAll(c => !c.enabled);
			List<KeyValuePair<Collider, Collider>> kNow = new List<KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < aAll.Count; i++)
				for (int j = i + 1; j < aAll.Count; j++)
					if ((aAll[i].isTrigger || aAll[j].isTrigger) && Overlap(aAll[i].bounds, aAll[j].bounds))
						kNow.Add(new KeyValuePair<Collider, Collider>(aAll[i], aAll[j]));
			foreach (KeyValuePair<Collider, Collider> kPair in kNow)
				Send(kPair, s_kTouching.Contains(kPair) ? "OnTriggerStay" : "OnTriggerEnter");
			foreach (KeyValuePair<Collider, Collider> kPair in s_kTouching)
				if (!kNow.Contains(kPair) && kPair.Key != null && kPair.Value != null)
					Send(kPair, "OnTriggerExit");
			s_kTouching = kNow;
		}

		private static bool Overlap(Bounds a, Bounds b)
		{
			return a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y && a.min.z <= b.max.z && b.min.z <= a.max.z;
		}

		private static void Send(KeyValuePair<Collider, Collider> kPair, string sMessage)
		{
			if (kPair.Key != null && kPair.Value != null)
				kPair.Key.gameObject.SendMessage(sMessage, kPair.Value, SendMessageOptions.DontRequireReceiver);
			if (kPair.Key != null && kPair.Value != null)
				kPair.Value.gameObject.SendMessage(sMessage, kPair.Key, SendMessageOptions.DontRequireReceiver);
		}
	}
}
