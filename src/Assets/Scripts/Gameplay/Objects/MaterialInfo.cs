/*
 * Builds one surface material from its parameter dictionary. The constructor reads the scalar
 * values and fills three tables: footstep lists and volume factors per movement, and impact sound
 * lists per attack kind. Anything absent becomes an empty list or a factor of 1. Lookups then pick
 * a random entry and resolve it through InfoManager, returning null when a list is empty. Any
 * movement type is first folded onto walk, run or crouch, so the footstep lookups always hit a
 * filled key.
 */
using UnityEngine;
using System.Collections.Generic;

namespace alrato
{
	/// <summary>
	/// Surface materials. BlackHole swallows hits and steps silently.
	/// </summary>
	public enum MaterialType
	{
		/// <summary>
		/// Stored as an int in "material_type" and cast, so for example 4 yields Snow; these
		/// numbers must stay as they are.
		/// </summary>
		BlackHole		= -1,
		Default			= 0,
		Wood			= 1,
		Metal			= 2,
		Concrete		= 3,
		Snow			= 4,
		Ground			= 5,
		Blood			= 6,
		AlienOrganic	= 7,
	}

	/// <summary>
	/// A surface material from "materials": its physic material, footstep clips per movement, impact sounds per
	/// kind of attack and its impact effect.
	/// </summary>
	public class MaterialInfo
	{
		protected MaterialType m_pType;
		protected PhysicMaterial m_pPhysicMaterial;
		protected Dictionary<MovementType, string[]> m_pFootSteps = new Dictionary<MovementType, string[]>();
		protected Dictionary<MovementType, float> m_pMovementVolumeFactors = new Dictionary<MovementType, float>();
		protected Dictionary<ArmedType, string[]> m_pImpactSounds = new Dictionary<ArmedType, string[]>();
		protected float m_pFootStepsVolumeFactor;
		protected float m_pAudibleDistance;
		protected int m_pImpactId;

		public MaterialInfo(Value parameters)
		{
			ValueDictionary d = parameters.ToDictionary();
			m_pType = (MaterialType)d.GetValue<int>("material_type", (int)MaterialType.Default);
			m_pPhysicMaterial = InfoManager.GetPhysicMaterial(d.GetValue<string>("physic_material", string.Empty));
			m_pFootStepsVolumeFactor = d.GetValue<float>("footsteps_volume", 1.0f);
			m_pAudibleDistance = d.GetValue<float>("audible_distance", 10.0f);
			// -1 means no impact effect, and impactInfo returns null for any negative id.
			m_pImpactId = d.GetValue<int>("impact", -1);

			ValueDictionary footSteps = d.GetValue<ValueDictionary>("footsteps", new ValueDictionary());
			ValueDictionary volumes = d.GetValue<ValueDictionary>("movement_volume", new ValueDictionary());
			foreach (MovementType movement in new MovementType[] { MovementType.Walk, MovementType.Run, MovementType.Crouch })
			{
				// Keys are lower-cased enum names, so MovementType.Run reads "run" from both
				// "footsteps" and "movement_volume".
				string key = movement.ToString().ToLowerInvariant();
				Value clips;
				m_pFootSteps[movement] = footSteps.TryGetValue(key, out clips) ? clips.ToArray<string>() : new string[0];
				m_pMovementVolumeFactors[movement] = volumes.GetValue<float>(key, 1.0f);
			}

			ValueDictionary impacts = d.GetValue<ValueDictionary>("impact_sounds", new ValueDictionary());
			// Only these three attack kinds get an entry, so GetRandomArmedImpactSound returns
			// null for any other. The key is the lower-cased name, so BulletWeapon reads
			// "bulletweapon".
			foreach (ArmedType armed in new ArmedType[] { ArmedType.Unarmed, ArmedType.Melee, ArmedType.BulletWeapon })
			{
				Value sounds;
				m_pImpactSounds[armed] = impacts.TryGetValue(armed.ToString().ToLowerInvariant(), out sounds) ? sounds.ToArray<string>() : new string[0];
			}
		}

		// Idle and Unknown step like Walk
		private static MovementType StepKind(MovementType movementType)
		{
			return (movementType == MovementType.Run || movementType == MovementType.Crouch) ? movementType : MovementType.Walk;
		}

		private static string RandomOf(string[] list)
		{
			// Random.Range with int bounds excludes the maximum, so 3 paths give index 0, 1 or 2.
			// An empty list gives null instead of indexing out of range.
			return list.Length == 0 ? null : list[Random.Range(0, list.Length)];
		}

		public AudioClip GetRandomClip(MovementType movementType)
		{
			string path = RandomOf(m_pFootSteps[StepKind(movementType)]);
			return path == null ? null : InfoManager.GetMaterialsSound(path);
		}

		public float GetMovementVolumeFactor(MovementType movementType)
		{
			// Never misses a key, since StepKind only returns one of the three movements the
			// constructor filled.
			return m_pMovementVolumeFactors[StepKind(movementType)];
		}

		// one of the "impacts" audio items named for this kind of attack, or null
		public AudioItemInfo GetRandomArmedImpactSound(ArmedType armedType)
		{
			string[] sounds;
			if (!m_pImpactSounds.TryGetValue(armedType, out sounds))
			{
				return null;
			}
			string id = RandomOf(sounds);
			return id == null ? null : InfoManager.GetImpactAudioInfo(id);
		}

		public MaterialType type { get { return m_pType; } }
		public PhysicMaterial physicMaterial { get { return m_pPhysicMaterial; } }
		public float footStepsVolumeFactor { get { return m_pFootStepsVolumeFactor; } }
		public float audibleDistance { get { return m_pAudibleDistance; } }

		// the impact effect spawned where this material is hit, or null
		public EffectInfo impactInfo
		{
			get { return m_pImpactId < 0 ? null : InfoManager.GetImpactInfo(m_pImpactId); }
		}
	}
}
