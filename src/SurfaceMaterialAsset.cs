/*
 * A ScriptableObject asset that describes one kind of surface. It holds a Wwise switch for audio,
 * footstep particle effects grouped by character kind with walking and running variants, a wading
 * effect, and the settings for painting mud onto characters.
 */
using UnityEngine;

namespace brivatia
{
	[CreateAssetMenu(fileName = "NewSurfaceMaterial", menuName = "_Somerville/Surface Material")]
	public class SurfaceMaterialAsset : ScriptableObject
	{
		[Header("Audio")]
		[SerializeField] private AK.Wwise.Switch audioSurfaceMaterial = null;

		[Header("Effects")]
		[Tooltip("The default footstep effect. This effect is fallen back on if a more specific effect is not found. Set this if you want to only have one override. Leave this null if you want some kinds of footsteps not to play effects")]
		public ParticleSystem defaultFootstepEffect = null;
		[Tooltip("The set of particle effects to play for human characters")]
		public FootstepParticleSystemGroup humanFootstepEffects;
		[Tooltip("The set of particle effects to play for dogs")]
		public FootstepParticleSystemGroup dogFootstepEffects;
		[Tooltip("The set of particle effects to play for stalkers")]
		public FootstepParticleSystemGroup stalkerFootstepEffects;
		[Tooltip("The set of particle effects to play for drones")]
		public FootstepParticleSystemGroup droneFootstepEffects;
		[Tooltip("The set of particle effects to play when characters are wading in the material - these will only work when a Visual Mesh is specified on the Surface Material Tag")]
		public VisualSurfaceParticleSystemGroup wadingEffects;

		/// <summary>
		/// SurfaceMaterialTag.Start searches for a matching mud material only when this flag is
		/// true and mudMaterialsConnected is non-empty.
		/// </summary>
		[Tooltip("Bool to define whether it can paint the character - mud / wetness")]
		public bool canPaintCharacter = false;
		public Color mainMaskColor;

		[Tooltip("Mud - Materials and the respective Colors connected to paint with")]
		public Material[] mudMaterialsConnected;
		/// <summary>
		/// The length of this array is set independently of mudMaterialsConnected, and no code here
		/// ties the two arrays together.
		/// </summary>
		public Color[] mudColorsToPaint;

		public AK.Wwise.Switch AudioSurfaceMaterial { get { return audioSurfaceMaterial; } }

		[System.Serializable]
		public class FootstepParticleSystemGroup
		{
			[Tooltip("The footstep effect to play when the character is walking")]
			public ParticleSystem walkingFootstepEffect = null;
			[Tooltip("The footstep effect to play when the character is running")]
			public ParticleSystem runningFootstepEffect = null;
		}

		[System.Serializable]
		public class VisualSurfaceParticleSystemGroup
		{
			[Tooltip("The effect to play on the visual surface when legs are moving through it")]
			public ParticleSystem legMovementEffect = null;
		}
	}
}
