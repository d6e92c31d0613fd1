/*
 * Tests for the surface material registry, in which tag components, started by sending them
 * "Start", register their colliders' asset and visual mesh with a static manager, or wait in a
 * queue until one wakes. Every object is built through Make so that Dispose can destroy it, and
 * the manager with it, before the next test begins. Surface and VisualMesh turn the manager's
 * try-style queries into a value or null. The cases cover registration, the material read for
 * painting, the queue, destruction and which entry wins when a collider is tagged twice.
 */
using System;
using System.Collections.Generic;
using brivatia;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// One class, since the manager and its queue are static and xunit runs classes in parallel.
// Each test destroys the manager and the objects it made.
public class SurfaceMaterialTests : IDisposable
{
	private readonly List<GameObject> made = new List<GameObject>();
	/// <summary>
	/// xunit builds a new class instance for each test, so flags and mud lists set on this asset
	/// never carry over to another test.
	/// </summary>
	private readonly SurfaceMaterialAsset asset = ScriptableObject.CreateInstance<SurfaceMaterialAsset>();
	private readonly Material mud = new Material();

	public void Dispose()
	{
		foreach (var gameObject in this.made)
			Object.Destroy(gameObject);
	}

	/// <summary>
	/// Everything the test creates goes through here; anything made with new GameObject directly
	/// would outlive the test.
	/// </summary>
	private GameObject Make(string name)
	{
		var gameObject = new GameObject(name);
		this.made.Add(gameObject);
		return gameObject;
	}

	private SurfaceMaterialManager StartManager()
	{
		return Make("manager").AddComponent<SurfaceMaterialManager>();
	}

	// An object with a collider and a tag of the asset, not yet started.
	private SurfaceMaterialTag Tag(string name, MeshFilter visualMesh = null)
	{
		var gameObject = Make(name);
		gameObject.AddComponent<Collider>();
		var tag = gameObject.AddComponent<SurfaceMaterialTag>();
		tag.surfaceMaterialAsset = this.asset;
		// Left null unless a test passes one, so most tags register no visual mesh.
		tag.visualMesh = visualMesh;
		return tag;
	}

	private static SurfaceMaterialAsset Surface(Collider collider)
	{
		return SurfaceMaterialManager.QuerySurfaceMaterial(collider, out var found) ? found : null;
	}

	private static MeshFilter VisualMesh(Collider collider)
	{
		return SurfaceMaterialManager.QueryVisualMesh(collider, out var found) ? found : null;
	}

	[Fact]
	public void EveryColliderOfAStartedTagAnswersWithItsAsset()
	{
		StartManager();
		var tag = Tag("ground");
		// The second collider is added before Start, so registration must cover both, which the
		// count of 2 below confirms.
		tag.gameObject.AddComponent<Collider>();
		tag.gameObject.SendMessage("Start");

		var colliders = tag.GetComponents<Collider>();
		Assert.Equal(2, colliders.Length);
		foreach (var collider in colliders)
			Assert.Same(this.asset, Surface(collider));
	}

	[Fact]
	public void ATagsVisualMeshAnswersForItsColliders()
	{
		StartManager();
		var tag = Tag("pond", Make("water").AddComponent<MeshFilter>());
		tag.gameObject.SendMessage("Start");

		Assert.Same(tag.visualMesh, VisualMesh(tag.GetComponent<Collider>()));
		Assert.False(SurfaceMaterialManager.QueryVisualMesh(Make("rock").AddComponent<Collider>(), out _));
	}

	[Fact]
	public void PaintingReadsTheMudMaterialOfTheVisualMeshOrElseTheNearestRenderer()
	{
		StartManager();
		this.asset.canPaintCharacter = true;
		this.asset.mudMaterialsConnected = new[] { this.mud };
		var water = Make("water");
		// The mud sits in the second slot, so a match anywhere in the list counts. The pond's own
		// renderer holds only a plain material, so the mud found can only come from the visual
		// mesh's renderer.
		water.AddComponent<Renderer>().sharedMaterials = new[] { new Material(), this.mud };
		var pond = Tag("pond", water.AddComponent<MeshFilter>());
		pond.gameObject.AddComponent<Renderer>().sharedMaterials = new[] { new Material() };
		pond.gameObject.SendMessage("Start");
		Assert.Same(this.mud, pond.materialRead);

		var bank = Make("bank");
		bank.AddComponent<Renderer>().sharedMaterials = new[] { this.mud };
		var puddle = Tag("puddle");
		// The puddle has no renderer and no visual mesh, so the lookup has to climb to the parent
		// bank's renderer.
		puddle.transform.parent = bank.transform;
		puddle.gameObject.SendMessage("Start");
		Assert.Same(this.mud, puddle.materialRead);
	}

	[Fact]
	public void TagsStartedBeforeTheManagerAreRegisteredWhenItWakesUnlessDestroyedFirst()
	{
		var early = Tag("ground", Make("grass").AddComponent<MeshFilter>());
		early.gameObject.SendMessage("Start");
		var gone = Tag("pond", Make("water").AddComponent<MeshFilter>());
		gone.gameObject.SendMessage("Start");
		// The tag is destroyed after its Start queued it but before any manager exists, so its
		// queued entry must not be registered.
		Object.Destroy(gone);
		StartManager();

		var collider = early.GetComponent<Collider>();
		Assert.Same(this.asset, Surface(collider));
		Assert.Same(early.visualMesh, VisualMesh(collider));
		Assert.Null(Surface(gone.GetComponent<Collider>()));
		Assert.Null(VisualMesh(gone.GetComponent<Collider>()));
	}

	[Fact]
	public void DestroyingATagRemovesItsSurfaceAndVisualMesh()
	{
		StartManager();
		var tag = Tag("pond", Make("water").AddComponent<MeshFilter>());
		tag.gameObject.SendMessage("Start");
		var collider = tag.GetComponent<Collider>();
		Object.Destroy(tag);

		Assert.False(SurfaceMaterialManager.QuerySurfaceMaterial(collider, out _));
		Assert.False(SurfaceMaterialManager.QueryVisualMesh(collider, out _));
	}

	[Fact]
	public void NoLiveManagerAnswersFalseToBothQueries()
	{
		var manager = StartManager();
		var tag = Tag("pond", Make("water").AddComponent<MeshFilter>());
		tag.gameObject.SendMessage("Start");
		// The manager's whole object is destroyed, yet both queries must still return false and
		// not fail.
		Object.Destroy(manager.gameObject);

		Assert.False(SurfaceMaterialManager.QuerySurfaceMaterial(tag.GetComponent<Collider>(), out _));
		Assert.False(SurfaceMaterialManager.QueryVisualMesh(tag.GetComponent<Collider>(), out _));
	}

	[Fact]
	public void ANullOrDestroyedColliderHasNoSurface()
	{
		StartManager();
		var tag = Tag("ground");
		tag.gameObject.SendMessage("Start");
		var collider = tag.GetComponent<Collider>();
		// The collider was registered before it was destroyed, so the false result comes from the
		// destroyed check, not from a missing entry.
		Object.Destroy(collider);

		Assert.False(SurfaceMaterialManager.QuerySurfaceMaterial(null, out _));
		Assert.False(SurfaceMaterialManager.QuerySurfaceMaterial(collider, out _));
	}

	[Fact]
	public void TheFirstTagAndVisualMeshOfAColliderWinBeforeAndAfterTheManagerWakes()
	{
		var tag = Tag("pond", Make("water").AddComponent<MeshFilter>());
		tag.gameObject.SendMessage("Start");
		var collider = tag.GetComponent<Collider>();
		var other = ScriptableObject.CreateInstance<SurfaceMaterialAsset>();
		var ice = Make("ice").AddComponent<MeshFilter>();
		// These calls come after the tag's own queued entry, and the calls after StartManager come
		// after its registration. In both cases the earlier entry must stay.
		SurfaceMaterialManager.TagCollider(collider, other);
		SurfaceMaterialManager.AddVisualMeshAssociation(collider, ice);
		StartManager();
		SurfaceMaterialManager.TagCollider(collider, other);
		SurfaceMaterialManager.AddVisualMeshAssociation(collider, ice);

		Assert.Same(this.asset, Surface(collider));
		Assert.Same(tag.visualMesh, VisualMesh(collider));
	}

	[Fact]
	public void NoMaterialIsReadWithPaintingOffNoRendererOrNoAsset()
	{
		StartManager();
		this.asset.mudMaterialsConnected = new[] { this.mud };
		var bank = Make("bank");
		bank.AddComponent<Renderer>().sharedMaterials = new[] { this.mud };
		// Painting is still off here, even though the parent bank offers a mud renderer.
		var dry = Tag("dry");
		dry.transform.parent = bank.transform;
		dry.gameObject.SendMessage("Start");
		Assert.Null(dry.materialRead);

		this.asset.canPaintCharacter = true;
		// Painting is now on, but this tag has no renderer of its own and no parent.
		var bare = Tag("bare");
		bare.gameObject.SendMessage("Start");
		Assert.Null(bare.materialRead);

		var unset = Tag("unset");
		// With no asset at all, there are no mud materials to match.
		unset.surfaceMaterialAsset = null;
		unset.gameObject.SendMessage("Start");
		Assert.Null(unset.materialRead);
	}
}
