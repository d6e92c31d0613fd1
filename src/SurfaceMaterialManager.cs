/*
 * Maps colliders to surface material assets and, optionally, to visual mesh filters, through one
 * scene-wide instance, so other code can ask what a collider is made of. Registrations that arrive
 * before the instance's Awake are queued in static dictionaries keyed by Collider. Awake replays
 * them into per-instance tables keyed by collider instance ID. In both tables the first
 * registration for a collider wins and later ones are ignored until it is removed. Removal clears
 * both the queue and the live table.
 */
using System.Collections.Generic;
using UnityEngine;

namespace brivatia
{
	public class SurfaceMaterialManager : MonoBehaviour
	{
		[Tooltip("How many colliders should the surface material manager reserve space for?")]
		[SerializeField] private int poolSize = 128;
        /// <summary>
        /// The queue is static so that tags can be recorded before any manager exists. It is keyed
        /// by the Collider object, because the ID tables belong to an instance.
        /// </summary>
        private static Dictionary<Collider, SurfaceMaterialAsset> pendingSurfaceMaterialTags = new Dictionary<Collider, SurfaceMaterialAsset>();
        private static Dictionary<Collider, MeshFilter> pendingVisualMeshAssociations = new Dictionary<Collider, MeshFilter>();

        /// <summary>
        /// Awake sets this, and nothing here clears it. Once that object is destroyed, Unity's
        /// overloaded bool test reports false, and registrations fall back to the queue.
        /// </summary>
        public static SurfaceMaterialManager instance { get; private set; }

        /// <summary>
        /// The key is Collider.GetInstanceID(), which is unique per object for the running session.
        /// </summary>
        private Dictionary<int, SurfaceMaterialAsset> colliderIdToSurfaceMaterialTable;
        private Dictionary<int, MeshFilter> colliderIdToVisualMeshFilterTable;

        private void Awake()
        {
			// Instance must be set before the replay below, so that TagCollider and
			// AddVisualMeshAssociation take their immediate branch instead of writing into the
			// dictionaries being enumerated. A second manager overwrites this reference.
			instance = this;
			this.colliderIdToSurfaceMaterialTable = new Dictionary<int, SurfaceMaterialAsset>(this.poolSize);
            this.colliderIdToVisualMeshFilterTable = new Dictionary<int, MeshFilter>(this.poolSize);

			// Do the necessary registrations that were called before our Awake
            foreach (var surfaceMaterialTagEntry in pendingSurfaceMaterialTags)
			{
				TagCollider(surfaceMaterialTagEntry.Key, surfaceMaterialTagEntry.Value);
			}

			foreach (var visualMeshAssociationEntry in pendingVisualMeshAssociations)
			{
				AddVisualMeshAssociation(visualMeshAssociationEntry.Key, visualMeshAssociationEntry.Value);
			}

			// The queues are cleared only after both loops finish, because changing a dictionary
			// while enumerating it throws.
			pendingSurfaceMaterialTags.Clear();
            pendingVisualMeshAssociations.Clear();
        }

		/// <summary>
		/// Returns false with a null output when no live manager exists, the collider is null or
		/// destroyed, or the collider is untagged. A collider tagged with a null asset returns true
		/// with null.
		/// </summary>
		public static bool QuerySurfaceMaterial(Collider collider, out SurfaceMaterialAsset surfaceMaterial)
		{
			surfaceMaterial = null;
			if (!instance)
			{
				// This can happen if there is no instance alive
				return false;
			}

            if (!collider)
			{
				// This can happen if the previous source got destroyed
				return false;
			}

			var instanceId = collider.GetInstanceID();
			if (instance.colliderIdToSurfaceMaterialTable.ContainsKey(instanceId))
			{
				surfaceMaterial = instance.colliderIdToSurfaceMaterialTable[instanceId];
				return true;
			}

			return false;
		}

		public static bool QueryVisualMesh(Collider collider, out MeshFilter visualMeshFilter)
        {
            visualMeshFilter = null;
            if (!instance)
            {
                // This can happen if there is no instance alive
                return false;
            }

            var instanceId = collider.GetInstanceID();
            if (instance.colliderIdToVisualMeshFilterTable.ContainsKey(instanceId))
            {
                visualMeshFilter = instance.colliderIdToVisualMeshFilterTable[instanceId];
                return true;
            }

            return false;
        }

        public static void TagColliders(Collider[] colliders, SurfaceMaterialAsset surfaceMaterial)
		{
			var count = colliders.Length;
			for (var i = 0; i < count; ++i)
			{
				var collider = colliders[i];
                TagCollider(collider, surfaceMaterial);
			}
		}

		/// <summary>
		/// If collider C is tagged with asset A and then with asset B, A stays until
		/// UntagCollider(C) runs. This holds both before and after Awake.
		/// </summary>
		public static void TagCollider(Collider collider, SurfaceMaterialAsset surfaceMaterial)
		{
			if (instance)
			{
				// Register immediately
				var instanceId = collider.GetInstanceID();
				if (!instance.colliderIdToSurfaceMaterialTable.ContainsKey(instanceId))
				{
					instance.colliderIdToSurfaceMaterialTable.Add(instanceId, surfaceMaterial);
				}
			}
			else
			{
				// Queue the registration, first tag winning here too
				if (!pendingSurfaceMaterialTags.ContainsKey(collider))
					pendingSurfaceMaterialTags.Add(collider, surfaceMaterial);
			}
		}

		public static void UntagColliders(Collider[] colliders)
		{
			var count = colliders.Length;
			for (var i = 0; i < count; ++i)
			{
				var collider = colliders[i];
				UntagCollider(collider);
			}
		}

		/// <summary>
		/// Clearing the queue first cancels a registration that has not been replayed yet, even
		/// when no manager exists.
		/// </summary>
		public static void UntagCollider(Collider collider)
		{
			if (pendingSurfaceMaterialTags.ContainsKey(collider))
			{
				pendingSurfaceMaterialTags.Remove(collider);
			}

			if (!instance)
			{
				return;
			}

			var instanceId = collider.GetInstanceID();
			if (instance.colliderIdToSurfaceMaterialTable.ContainsKey(instanceId))
			{
				instance.colliderIdToSurfaceMaterialTable.Remove(instanceId);
			}
		}

        public static void AddVisualMeshAssociation(Collider[] colliders, MeshFilter visualMeshFilter)
        {
            var count = colliders.Length;
            for (var i = 0; i < count; ++i)
            {
                var collider = colliders[i];
                AddVisualMeshAssociation(collider, visualMeshFilter);
            }
        }

        /// <summary>
        /// This keeps the same first-wins and queue-until-Awake rules as TagCollider.
        /// </summary>
        public static void AddVisualMeshAssociation(Collider collider, MeshFilter visualMeshFilter)
        {
            if (instance)
            {
                // Register immediately
                var instanceId = collider.GetInstanceID();
                if (!instance.colliderIdToVisualMeshFilterTable.ContainsKey(instanceId))
                {
                    instance.colliderIdToVisualMeshFilterTable.Add(instanceId, visualMeshFilter);
                }
            }
            else
            {
                // Queue the registration, first association winning here too
                if (!pendingVisualMeshAssociations.ContainsKey(collider))
                    pendingVisualMeshAssociations.Add(collider, visualMeshFilter);
            }
        }

        public static void RemoveVisualMeshAssociation(Collider[] colliders)
		{
			var count = colliders.Length;
			for (var i = 0; i < count; ++i)
			{
				var collider = colliders[i];
				RemoveVisualMeshAssociation(collider);
			}
		}

		/// <summary>
		/// This mirrors UntagCollider: it drops any queued association, then any live one.
		/// </summary>
		public static void RemoveVisualMeshAssociation(Collider collider)
		{
			if (pendingVisualMeshAssociations.ContainsKey(collider))
			{
				pendingVisualMeshAssociations.Remove(collider);
			}

			if (!instance)
			{
				return;
			}

			var instanceId = collider.GetInstanceID();
			if (instance.colliderIdToVisualMeshFilterTable.ContainsKey(instanceId))
			{
				instance.colliderIdToVisualMeshFilterTable.Remove(instanceId);
			}
		}
	}
}
