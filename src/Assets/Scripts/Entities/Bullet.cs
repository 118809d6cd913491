/*
 * Moves a bullet entity by hand in FixedUpdate rather than through physics. Spawn picks and
 * spreads its direction once; each step then casts a ray as long as the step along that direction.
 * FindHit picks the nearest solid collider that is not the shooter's. OnHitCollider delivers
 * damage or pushes a body and plays the surface's impact, and Finish despawns the bullet only
 * once. Range is counted in m_pTravelled.
 */
using System.Collections.Generic;

using UnityEngine;

namespace alrato
{
	/// <summary>
	/// A projectile: flies straight from where it is fired, spread by its accuracy, tests its path against the
	/// world each physics step and hits the first thing in it, or vanishes at the end of its range.
	/// </summary>
	[AddComponentMenu("CyroZo/Bullet")]
	public class Bullet : BaseEntity
	{
		#region Constants
		// Deviation of a shot with accuracy 0 (degrees)
		private const float C_MAX_DEVIATION = 10.0f;
		#endregion

		#region Fields
		protected Chr m_pOwner = null;
		protected Vector3 m_pDirection = Vector3.forward;
		protected float m_pTravelled = 0.0f;
		protected bool m_pFinished = false;
		#endregion

		#region Spawn
		// Fires the bullet from pos at the target (an object, else the owner's facing, else a point)
		public static Bullet Spawn(BulletData data, TargetData target, Chr owner, Vector3 pos)
		{
			if (data == null)
			{
				return null;
			}

			Vector3 direction;
			// The target object's centre wins; otherwise the owner's facing comes before a target
			// point, and world forward comes last.
			if (target.hasTarget && target.target != null)
			{
				direction = target.target.center - pos;
			}
			else if (owner != null)
			{
				direction = owner.faceDirectionForward;
			}
			else if (target.isValid)
			{
				direction = target.position - pos;
			}
			else
			{
				direction = Vector3.forward;
			}

			// A zero vector, such as a target centred on the muzzle, falls back to the owner's or
			// world forward, because LookRotation and normalizing need a nonzero direction.
			if (direction == Vector3.zero)
			{
				direction = owner != null ? owner.transform.forward : Vector3.forward;
			}

			direction = Deviate(direction.normalized, data.accuracy);

			Bullet bullet = SpawnEntity(data, typeof(Bullet), pos, Quaternion.LookRotation(direction), null) as Bullet;
			if (bullet == null)
			{
				return null;
			}

			bullet.m_pOwner = owner;
			bullet.m_pDirection = direction;
			bullet.m_pTravelled = 0.0f;

			return bullet;
		}

		private static Vector3 Deviate(Vector3 direction, float accuracy)
		{
			// Accuracy is clamped to 0..1. Accuracy 0.8 gives 2 degrees, so yaw varies within ±2
			// and pitch within ±1 in the direction's own frame, while accuracy 1 or more fires
			// straight.
			float deviation = (1.0f - Mathf.Clamp01(accuracy)) * C_MAX_DEVIATION;
			if (deviation <= 0.0f)
			{
				return direction;
			}

			Quaternion spread = Quaternion.Euler(Random.Range(-deviation, deviation) * 0.5f, Random.Range(-deviation, deviation), 0.0f);
			return (Quaternion.LookRotation(direction) * spread * Vector3.forward).normalized;
		}
		#endregion

		#region MonoBehaviour
		protected void FixedUpdate()
		{
			if (CoreManager.isPaused || m_pFinished)
			{
				return;
			}

			BulletData data = bulletData;
			if (data == null)
			{
				Finish();
				return;
			}

			float step = data.speed * Time.fixedDeltaTime;
			// Range 0 or less means no limit. At speed 300, a 0.02 s step moves 6; with range 100
			// and 97 travelled, only 3 is left, so the step is cut to 3 and the bullet finishes
			// after moving.
			float left = data.range > 0.0f ? data.range - m_pTravelled : step;
			if (step > left)
			{
				step = left;
			}

			Vector3 from = position;

			RaycastHit hit;
			// A hit places the bullet on the hit point, applies the hit and ends the flight at
			// once.
			if (step > 0.0f && FindHit(from, step, out hit))
			{
				position = hit.point;
				OnHitCollider(hit);
				Finish();
				return;
			}

			position = from + m_pDirection * step;
			m_pTravelled += step;

			// A step of 0, from zero speed or spent range, also ends the flight.
			if (step <= 0.0f || (data.range > 0.0f && m_pTravelled >= data.range))
			{
				Finish();
			}
		}
		#endregion

		#region Methods
		// The nearest collider on the path that is not a trigger and not the shooter's own
		private bool FindHit(Vector3 from, float distance, out RaycastHit result)
		{
			result = new RaycastHit();

			// RaycastAll returns hits in no set order, so the loop keeps the one with the smallest
			// distance.
			RaycastHit[] hits = Physics.RaycastAll(new Ray(from, m_pDirection), distance, Consts.LM_BULLETS);
			float best = float.MaxValue;
			bool found = false;

			for (int i = 0; i < hits.Length; ++i)
			{
				Collider c = hits[i].collider;
				if (c == null || c.isTrigger)
				{
					continue;
				}

				// Colliders on the owner or its children are skipped, so a shot cannot hit its own
				// shooter.
				if (m_pOwner != null && (c.transform == m_pOwner.transform || c.transform.IsChildOf(m_pOwner.transform)))
				{
					continue;
				}

				if (hits[i].distance < best)
				{
					best = hits[i].distance;
					result = hits[i];
					found = true;
				}
			}

			return found;
		}

		private void OnHitCollider(RaycastHit hit)
		{
			BulletData data = bulletData;
			Entity entity = hit.collider.GetComponentInParent<Entity>();

			HitData hitData = new HitData();
			hitData.type = HitType.Damage;
			hitData.damage = data.damage;
			hitData.sender = m_pOwner;
			hitData.point = hit.point;
			hitData.normal = hit.normal;
			hitData.direction = m_pDirection;
			hitData.pushBodyForce = data.pushBodyForce;
			hitData.pushBodyRadius = data.pushBodyRadius;
			hitData.bulletData = data;

			MaterialInfo material;
			if (entity != null)
			{
				// Entities that cannot be hit still pick the impact material, so the surface
				// effect plays.
				if (entity.canHit)
				{
					entity.OnHit(hitData);
				}

				material = InfoManager.GetMaterialInfo(entity.materialType);
			}
			else
			{
				Rigidbody body = hit.collider.attachedRigidbody;
				if (body != null && !body.isKinematic)
				{
					body.AddForceAtPosition(m_pDirection * data.pushBodyForce, hit.point, ForceMode.Impulse);
				}

				material = InfoManager.GetMaterialInfo(hit.collider.sharedMaterial);
			}

			// Surfaces of BlackHole material show no impact and play no sound.
			if (material != null && material.type != MaterialType.BlackHole)
			{
				AudioItemInfo sound = material.GetRandomArmedImpactSound(ArmedType.BulletWeapon);
				if (sound != null)
				{
					AudioManager.PlayEffect(sound, hit.point);
				}

				Impact.Spawn(hit.point, hit.normal, material);
			}
		}

		private void Finish()
		{
			if (m_pFinished)
			{
				return;
			}

			// The flag is set before despawning, so a second call or a later FixedUpdate does
			// nothing.
			m_pFinished = true;
			ObjectTools.DespawnBaseEntity(this);
		}
		#endregion

		#region Properties
		public BulletData bulletData
		{
			get { return baseEntityData as BulletData; }
		}

		public Chr owner
		{
			get { return m_pOwner; }
		}

		public Vector3 direction
		{
			get { return m_pDirection; }
		}

		public override bool isSaveable
		{
			// Bullets are never saved with the scene.
			get { return false; }
		}
		#endregion
	}
}
