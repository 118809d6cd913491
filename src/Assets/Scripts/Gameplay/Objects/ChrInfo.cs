/*
 * Character infos read all their parameters once, in the constructor, into read-only properties:
 * ChrInfo holds health, defence, vision, movement noise, attack and speed values, and AIInfo adds
 * a weapon named by id. Prepare and LatePrepare are hooks that run after construction; only AIInfo
 * uses LatePrepare, to turn its weapon id into a WeaponItemInfo. The enemy classes below add no
 * parameters of their own, so they differ from AIInfo only in type.
 */
using UnityEngine;

namespace alrato
{
	/// <summary>
	/// A character's static parameters: health and defence, vision, noise, attack ranges and speeds.
	/// </summary>
	public class ChrInfo : EntityInfo
	{
		protected float m_pMaxHealth;
		protected float m_pDefence;
		protected float m_pDefenceSkillFactor;
		protected float m_pDamageAbsorption;
		protected float m_pUnarmedDamage;

		protected float m_pVisionDistance;
		protected float m_pVisionAngle;
		protected float m_pVisionNearRadius;
		/// <summary>
		/// Each phase limit is read next to the value it pairs with and has the same zero default;
		/// this class does not combine or check them.
		/// </summary>
		protected float m_pPhaseVisionDistanceLimit;
		protected float m_pPhaseVisionAngleLimit;
		protected float m_pPhaseVisionNearRadiusLimit;

		protected Vector3 m_pMoveNoise;
		protected Vector3 m_pPhaseMoveNoiseLimit;

		protected float m_pThrowRange;
		protected float m_pRangedAttackRange;
		protected float m_pRangedAttackRangeMin;
		protected float m_pMeleeAttackAngle;
		protected float m_pMeleeAttackRange;
		protected float m_pMeleeHitRange;
		protected float m_pMeleePushBodyForce;
		protected float m_pMeleeAttackNoiseDistance;
		protected float m_pMeleePivotHitRadius;
		protected float m_pPushBodyForce;

		protected float m_pMinSpeedThreshold;
		protected float m_pCrouchSpeed;
		protected float m_pWalkSpeed;
		protected float m_pRunSpeed;

		/// <summary>
		/// Each value comes from GetValue by key with a fallback. Only max_health falls back to
		/// something non-zero (100), so a character whose data leaves out, say, walk_speed or
		/// vision_distance gets 0 for it. No order is checked between related values such as
		/// crouch, walk and run speed, or ranged_attack_range_min and ranged_attack_range.
		/// </summary>
		public ChrInfo(int id, ValueDictionary parameters) : base(id, parameters)
		{
			m_pMaxHealth = GetValue<float>("max_health", 100.0f);
			m_pDefence = GetValue<float>("defence", 0.0f);
			m_pDefenceSkillFactor = GetValue<float>("defence_skill_factor", 0.0f);
			m_pDamageAbsorption = GetValue<float>("damage_absorption", 0.0f);
			m_pUnarmedDamage = GetValue<float>("unarmed_damage", 0.0f);

			m_pVisionDistance = GetValue<float>("vision_distance", 0.0f);
			m_pVisionAngle = GetValue<float>("vision_angle", 0.0f);
			m_pVisionNearRadius = GetValue<float>("vision_near_radius", 0.0f);
			m_pPhaseVisionDistanceLimit = GetValue<float>("phase_vision_distance_limit", 0.0f);
			m_pPhaseVisionAngleLimit = GetValue<float>("phase_vision_angle_limit", 0.0f);
			m_pPhaseVisionNearRadiusLimit = GetValue<float>("phase_vision_near_radius_limit", 0.0f);

			// Read as Vector3, so each key holds the three per-gait distances at once; a missing
			// key gives zero for all three.
			m_pMoveNoise = GetValue<Vector3>("move_noise", Vector3.zero);
			m_pPhaseMoveNoiseLimit = GetValue<Vector3>("phase_move_noise_limit", Vector3.zero);

			m_pThrowRange = GetValue<float>("throw_range", 0.0f);
			m_pRangedAttackRange = GetValue<float>("ranged_attack_range", 0.0f);
			m_pRangedAttackRangeMin = GetValue<float>("ranged_attack_range_min", 0.0f);
			m_pMeleeAttackAngle = GetValue<float>("melee_attack_angle", 0.0f);
			m_pMeleeAttackRange = GetValue<float>("melee_attack_range", 0.0f);
			m_pMeleeHitRange = GetValue<float>("melee_hit_range", 0.0f);
			m_pMeleePushBodyForce = GetValue<float>("melee_push_body_force", 0.0f);
			m_pMeleeAttackNoiseDistance = GetValue<float>("melee_attack_noise_distance", 0.0f);
			m_pMeleePivotHitRadius = GetValue<float>("melee_pivot_hit_radius", 0.0f);
			m_pPushBodyForce = GetValue<float>("push_body_force", 0.0f);

			m_pMinSpeedThreshold = GetValue<float>("min_speed_threshold", 0.0f);
			m_pCrouchSpeed = GetValue<float>("crouch_speed", 0.0f);
			m_pWalkSpeed = GetValue<float>("walk_speed", 0.0f);
			m_pRunSpeed = GetValue<float>("run_speed", 0.0f);
		}

		/// <summary>
		/// Empty hook; the info is usable without it, since the constructor fills every property
		/// except AIInfo.weaponItemInfo.
		/// </summary>
		public virtual void Prepare()
		{
		}

		public virtual void LatePrepare()
		{
		}

		public float maxHealth { get { return m_pMaxHealth; } }
		public float defence { get { return m_pDefence; } }
		public float defenceSkillFactor { get { return m_pDefenceSkillFactor; } }
		public float damageAbsorption { get { return m_pDamageAbsorption; } }
		public float unarmedDamage { get { return m_pUnarmedDamage; } }

		public float visionDistance { get { return m_pVisionDistance; } }
		public float visionAngle { get { return m_pVisionAngle; } }
		public float visionNearRadius { get { return m_pVisionNearRadius; } }
		public float phaseVisionDistanceLimit { get { return m_pPhaseVisionDistanceLimit; } }
		public float phaseVisionAngleLimit { get { return m_pPhaseVisionAngleLimit; } }
		public float phaseVisionNearRadiusLimit { get { return m_pPhaseVisionNearRadiusLimit; } }

		// noise distance when crouching, walking, running
		public Vector3 moveNoise { get { return m_pMoveNoise; } }
		public Vector3 phaseMoveNoiseLimit { get { return m_pPhaseMoveNoiseLimit; } }

		public float throwRange { get { return m_pThrowRange; } }
		public float rangedAttackRange { get { return m_pRangedAttackRange; } }
		public float rangedAttackRangeMin { get { return m_pRangedAttackRangeMin; } }
		public float meleeAttackAngle { get { return m_pMeleeAttackAngle; } }
		public float meleeAttackRange { get { return m_pMeleeAttackRange; } }
		public float meleeHitRange { get { return m_pMeleeHitRange; } }
		public float meleePushBodyForce { get { return m_pMeleePushBodyForce; } }
		public float meleeAttackNoiseDistance { get { return m_pMeleeAttackNoiseDistance; } }
		public float meleePivotHitRadius { get { return m_pMeleePivotHitRadius; } }
		public float pushBodyForce { get { return m_pPushBodyForce; } }

		public float minSpeedThreshold { get { return m_pMinSpeedThreshold; } }
		public float crouchSpeed { get { return m_pCrouchSpeed; } }
		public float walkSpeed { get { return m_pWalkSpeed; } }
		public float runSpeed { get { return m_pRunSpeed; } }
	}

	/// <summary>
	/// A computer-driven character; "weapon" names the weapon item it fights with when it carries none.
	/// </summary>
	public class AIInfo : ChrInfo
	{
		protected int m_pWeaponId;
		protected WeaponItemInfo m_pWeaponItemInfo;

		public AIInfo(int id, ValueDictionary parameters) : base(id, parameters)
		{
			// Only the id is kept here; weaponItemInfo stays null until LatePrepare resolves it.
			m_pWeaponId = GetValue<int>("weapon", -1);
		}

		/// <summary>
		/// A negative id gives null, and so does an id whose info is not a WeaponItemInfo, since as
		/// yields null instead of throwing: a weapon id that names ammo leaves the AI with no
		/// weapon info.
		/// </summary>
		public override void LatePrepare()
		{
			base.LatePrepare();
			m_pWeaponItemInfo = m_pWeaponId < 0 ? null : InfoManager.GetItemInfo(m_pWeaponId) as WeaponItemInfo;
		}

		/// <summary>
		/// Null for an AI with no weapon, or before LatePrepare has run.
		/// </summary>
		public WeaponItemInfo weaponItemInfo { get { return m_pWeaponItemInfo; } }
	}

	/// <summary>
	/// Adds nothing to AIInfo; GauntInfo, PiercerInfo and JackalJumperInfo in turn add nothing to
	/// it, so all four take the same parameters.
	/// </summary>
	public class EnemyInfo : AIInfo
	{
		public EnemyInfo(int id, ValueDictionary parameters) : base(id, parameters) { }
	}

	public class GauntInfo : EnemyInfo
	{
		public GauntInfo(int id, ValueDictionary parameters) : base(id, parameters) { }
	}

	public class PiercerInfo : EnemyInfo
	{
		public PiercerInfo(int id, ValueDictionary parameters) : base(id, parameters) { }
	}

	public class JackalJumperInfo : EnemyInfo
	{
		public JackalJumperInfo(int id, ValueDictionary parameters) : base(id, parameters) { }
	}
}
