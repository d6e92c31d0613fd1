/*
 * A component that registers every collider on its GameObject with SurfaceMaterialManager in
 * Start, and unregisters them in OnDestroy. It can also link those colliders to a visual mesh.
 * When its asset allows painting, it finds a renderer and stores in materialRead the shared
 * material that matches one of the asset's mud materials.
 */
using UnityEngine;

namespace brivatia
{
    [DisallowMultipleComponent]
	[RequireComponent(typeof(Collider))]
    public class SurfaceMaterialTag : MonoBehaviour
    {
		[Header("Surface Material Data")]
		[SerializeField] private SurfaceMaterialAsset surfaceMaterial = null;

		[Header("Visual Mesh")]
		[Tooltip("Associate a visual mesh with these colliders. Some features rely on there being an offset or more detailed visual mesh instead of the collider - setting this enables them.")]
		public MeshFilter visualMesh = null;

		public SurfaceMaterialAsset surfaceMaterialAsset { get { return this.surfaceMaterial; } set { this.surfaceMaterial = value; } }

		Collider[] colliders;
		Material[] sharedMaterials;
		Renderer parentRender;
		public Material materialRead;

		void Start()
		{
			// GetComponents finds colliders on this GameObject only, not on its children.
			colliders = GetComponents<Collider>();
			SurfaceMaterialManager.TagColliders(this.colliders, this.surfaceMaterial);
			if (visualMesh)
				SurfaceMaterialManager.AddVisualMeshAssociation(this.colliders, this.visualMesh);

			// A tag with no asset registers null and paints nothing.
			if (surfaceMaterialAsset && surfaceMaterialAsset.canPaintCharacter && surfaceMaterialAsset.mudMaterialsConnected.Length > 0)
			{
				if(visualMesh)
					parentRender = visualMesh.GetComponent<Renderer>();
				else
					parentRender = GetComponentInParent<Renderer>();

				if (parentRender)
					sharedMaterials = parentRender.sharedMaterials;

				if(parentRender && sharedMaterials != null)
				{
					// The break leaves only the inner loop, so the last matching slot wins. For
					// example, with sharedMaterials [Rock, MudA, MudB] and both mud materials
					// listed, materialRead ends as MudB.
					for (int i = 0; i < sharedMaterials.Length; i++)
					{
						for (int j = 0; j < surfaceMaterialAsset.mudMaterialsConnected.Length; j++)
						{
							if (parentRender.sharedMaterials[i] == surfaceMaterialAsset.mudMaterialsConnected[j])
							{
								materialRead = sharedMaterials[i];
								break;
							}
						}
					}
				}
			}
		}
		void OnDestroy()
		{
			// The colliders array is null when Start never ran, in which case nothing was
			// registered.
			if (this.colliders != null)
			{
				SurfaceMaterialManager.RemoveVisualMeshAssociation(this.colliders);
				SurfaceMaterialManager.UntagColliders(this.colliders);
			}
		}

        private void OnValidate()
        {
        }
    }
}
