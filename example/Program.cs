// The start: the engine's part for the scripts in src/, as a scene does it at load and in play,
// on the engine's stand-in in stubs/.
using System;
using System.Collections.Generic;
using System.Reflection;
using brivatia;
using UnityEngine;
using Object = UnityEngine.Object;

var switches = new Dictionary<SurfaceMaterialAsset, AK.Wwise.Switch>();
var grass = LoadSurface("grass");
var mud = LoadSurface("mud");
var mudMaterial = new Material { name = "mud" };
mud.canPaintCharacter = true;
mud.mudMaterialsConnected = new[] { mudMaterial };

// The ground starts before any manager exists, so its registration waits in the queue.
var ground = new GameObject("ground");
var groundCollider = ground.AddComponent<Collider>();
ground.AddComponent<SurfaceMaterialTag>().surfaceMaterialAsset = grass;
ground.SendMessage("Start");
new GameObject("surface material manager").AddComponent<SurfaceMaterialManager>();

var pond = new GameObject("mud pond");
var pondCollider = pond.AddComponent<Collider>();
var water = new GameObject("pond water");
water.transform.parent = pond.transform;
water.AddComponent<Renderer>().sharedMaterials = new[] { new Material { name = "stones" }, mudMaterial };
var pondTag = pond.AddComponent<SurfaceMaterialTag>();
pondTag.surfaceMaterialAsset = mud;
pondTag.visualMesh = water.AddComponent<MeshFilter>();
pond.SendMessage("Start");

Report(groundCollider);
Report(pondCollider);
Object.Destroy(pond);
Console.WriteLine("mud pond destroyed");
Report(pondCollider);

SurfaceMaterialAsset LoadSurface(string name)
{
	var asset = ScriptableObject.CreateInstance<SurfaceMaterialAsset>();
	asset.name = name;
	asset.defaultFootstepEffect = new GameObject(name + " footstep").AddComponent<ParticleSystem>();
	// The engine's serializer fills the private field from the asset file.
	switches[asset] = new AK.Wwise.Switch();
	typeof(SurfaceMaterialAsset).GetField("audioSurfaceMaterial", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(asset, switches[asset]);
	return asset;
}

void Report(Collider collider)
{
	var hasSurface = SurfaceMaterialManager.QuerySurfaceMaterial(collider, out var surface);
	var hasMesh = SurfaceMaterialManager.QueryVisualMesh(collider, out var mesh);
	Console.WriteLine($"{collider.name}: surface {hasSurface} {surface?.name ?? "-"}"
		+ (hasSurface ? $" (own switch {surface.AudioSurfaceMaterial == switches[surface]}, footstep {surface.defaultFootstepEffect.name})" : "")
		+ $", visual mesh {hasMesh} {mesh?.name ?? "-"}, materialRead {collider.GetComponent<SurfaceMaterialTag>().materialRead?.name ?? "-"}");
}
