/*
 * Runs the fire and reload cycle of a held weapon. Shot either strikes with a melee weapon or
 * spawns bullets from the barrel, spends a round, plays the sound and muzzle effect and makes
 * noise. Each action opens a busy window through StartAction, and Update closes it, finishing a
 * pending reload. Reload opens that window, and FinishReload moves rounds from the inventory
 * holding the weapon into the magazine. The owner, set from outside, supplies damage, range and
 * bullet data when present.
 */
using System.Collections.Generic;

using UnityEngine;

namespace alrato
{
	/// <summary>
	/// A weapon in its owner's hand: fires bullets (or strikes) at a target, reloads from the ammunition in the
	/// owner's inventory. Signals 1 (reload started) and 2 (reloaded).
	/// </summary>
	[AddComponentMenu("CyroZo/Items/Weapon")]
	public class WeaponItem : Item
	{
		#region Signals
		/// <summary>
		/// Emitted without payload.
		/// </summary>
		public const int ON_START_RELOAD	= 1;
		public const int ON_RELOADED		= 2;
		#endregion

		#region Fields
		// Where bullets leave the weapon (the weapon itself when not set)
		public Transform m_barrel = null;

		protected Chr m_pOwner = null;

		/// <summary>
		/// m_pInAction blocks Shot until m_pActionDuration has passed since m_pActionStart;
		/// m_pReloading marks a window that ends in FinishReload.
		/// </summary>
		protected bool m_pInAction = false;
		protected bool m_pReloading = false;
		protected float m_pActionStart = 0.0f;
		protected float m_pActionDuration = 0.0f;

		private AudioItemInfo m_pShotSound = null;
		private AudioItemInfo m_pReloadSound = null;
		private EffectInfo m_pMuzzle = null;
		#endregion

		#region Spawn
		public override void Spawn(BaseEntityData data)
		{
			base.Spawn(data);

			ObjectInfo i = baseEntityInfo;
			if (i != null)
			{
				// Looked up once per spawn from the info's named values.
				m_pShotSound = InfoManager.GetWeaponAudioInfo(i.GetValue<string>("shot_sound", string.Empty));
				m_pReloadSound = InfoManager.GetWeaponAudioInfo(i.GetValue<string>("reload_sound", string.Empty));
				m_pMuzzle = InfoManager.GetMuzzleInfo(i.GetValue<int>("muzzle", 0));
			}
		}
		#endregion

		#region MonoBehaviour
		protected void Update()
		{
			// While paused the window is not checked.
			if (CoreManager.isPaused || !m_pInAction)
			{
				return;
			}

			if (CoreManager.time - m_pActionStart >= m_pActionDuration)
			{
				m_pInAction = false;

				if (m_pReloading)
				{
					FinishReload();
				}
			}
		}
		#endregion

		#region Weapon
		// Fires at the target (melee weapons strike it); false while busy or without ammunition
		public bool Shot(TargetData target)
		{
			WeaponItemData data = weaponData;
			if (data == null || m_pInAction)
			{
				return false;
			}

			if (data.isMelee)
			{
				return Strike(target);
			}

			// An empty magazine starts a reload instead of firing and reports false. A capacity of
			// 0 means no magazine, so such a weapon never runs dry.
			if (data.ammoCapacity > 0 && data.ammoCounter <= 0)
			{
				Reload();
				return false;
			}

			Vector3 pos = barrelPosition;
			// Spread data fires multiBulletsCount bullets, at least 1, and the loop stops at the
			// first bullet that cannot be made. One round is spent per shot, not per bullet.
			int count = data.multiBullets ? Mathf.Max(1, data.multiBulletsCount) : 1;

			for (int i = 0; i < count; ++i)
			{
				BulletData bullet = CreateBulletData();
				if (bullet == null)
				{
					break;
				}

				alrato.Bullet.Spawn(bullet, target, m_pOwner, pos);
			}

			if (data.ammoCapacity > 0)
			{
				data.ammoCounter = data.ammoCounter - 1;
			}

			if (m_pShotSound != null)
			{
				AudioManager.PlayEffect(m_pShotSound, pos);
			}

			if (m_pMuzzle != null)
			{
				ObjectTools.SpawnBaseEntity(m_pMuzzle, pos, rotation);
			}

			MakeNoise(pos);
			// attackRate is shots per second: a rate of 4 blocks the next shot for 0.25 s, and a
			// rate of 0 or less leaves no pause.
			StartAction(data.attackRate > 0.0f ? 1.0f / data.attackRate : 0.0f);

			if (m_pInventoryItem != null)
			{
				m_pInventoryItem.Update();
			}

			return true;
		}

		// Loads the magazine from the ammunition in the inventory the weapon is in
		public bool Reload()
		{
			WeaponItemData data = weaponData;
			// Refused for melee weapons, weapons without a magazine or ammunition info, and while
			// already reloading.
			if (data == null || m_pReloading || data.isMelee || data.ammoInfo == null || data.ammoCapacity <= 0)
			{
				return false;
			}

			if (data.ammoCounter >= data.ammoCapacity || data.AvailableAmmo() <= 0)
			{
				return false;
			}

			m_pReloading = true;
			StartAction(data.reloadTime);

			if (m_pReloadSound != null)
			{
				AudioManager.PlayEffect(m_pReloadSound, position);
			}

			EmitSignal(ON_START_RELOAD);

			// With no reload time the reload finishes at once, so ON_RELOADED follows
			// ON_START_RELOAD within the same call.
			if (m_pActionDuration <= 0.0f)
			{
				m_pInAction = false;
				FinishReload();
			}

			return true;
		}

		// Cancels what the weapon is doing (put away)
		public void Reset()
		{
			// Clears both flags, so a pending reload loads nothing.
			m_pInAction = false;
			m_pReloading = false;
			m_pActionDuration = 0.0f;
		}

		private void FinishReload()
		{
			m_pReloading = false;

			WeaponItemData data = weaponData;
			Inventory inv = m_pInventoryItem != null ? m_pInventoryItem.inventory : null;
			if (data == null || inv == null || data.ammoInfo == null)
			{
				return;
			}

			// Loads as many rounds as fit and are available: capacity 30 with 12 loaded and 10
			// available loads 10, and with 40 available loads 18. The counter grows only if the
			// inventory gave the rounds up.
			int count = Mathf.Min(data.ammoCapacity - data.ammoCounter, data.AvailableAmmo());
			if (count > 0 && inv.Remove(new List<ItemResource>() { new ItemResource(data.ammoInfo, count) }))
			{
				data.ammoCounter = data.ammoCounter + count;
			}

			data.UpdateCounter();
			m_pInventoryItem.Update();

			EmitSignal(ON_RELOADED);
		}

		private void StartAction(float duration)
		{
			// A duration of zero or less leaves the weapon free, but start and duration are still
			// recorded for actionProgress.
			m_pInAction = duration > 0.0f;
			m_pActionStart = CoreManager.time;
			m_pActionDuration = duration;
		}

		// A melee weapon used as a gun: hits the target when it is within the weapon's range
		private bool Strike(TargetData target)
		{
			WeaponItemData data = weaponData;
			// The attack pause starts even when nothing is hit, and Strike reports true in every
			// case.
			Entity e = target.hasTarget ? target.target as Entity : null;

			StartAction(data.attackRate > 0.0f ? 1.0f / data.attackRate : 0.0f);

			if (e == null || !e.canHit)
			{
				return true;
			}

			Vector3 from = m_pOwner != null ? m_pOwner.center : position;
			float range = Mathf.Max(data.range, m_pOwner != null ? m_pOwner.chrData.meleeHitRange : 0.0f);
			// The reach is the larger of the weapon range and the owner's melee range, plus the
			// length of the target's bounds extents: range 1.5 against a 1×2×1 box (extents length
			// about 1.22) reaches about 2.72 from the owner's center.
			if (Vector3.Distance(from, e.center) > range + e.bounds.extents.magnitude)
			{
				return true;
			}

			HitData hit = new HitData();
			hit.type = HitType.Damage;
			hit.damage = m_pOwner != null ? m_pOwner.chrData.damage : data.damage;
			hit.sender = m_pOwner != null ? (BaseObject)m_pOwner : this;
			hit.point = e.boundsCollider != null ? e.boundsCollider.ClosestPointOnBounds(from) : e.center;
			hit.normal = (e.center - from).normalized;
			hit.direction = hit.normal;
			hit.pushBodyForce = data.pushBodyForce;
			hit.pushBodyRadius = m_pOwner != null ? m_pOwner.chrInfo.meleePivotHitRadius : 0.5f;
			e.OnHit(hit);

			MaterialInfo material = InfoManager.GetMaterialInfo(e.materialType);
			// BlackHole surfaces get no sound and no impact effect.
			if (material != null && material.type != MaterialType.BlackHole)
			{
				AudioManager.PlayEffect(material.GetRandomArmedImpactSound(ArmedType.Melee), hit.point);
				Impact.Spawn(hit.point, hit.normal, material);
			}

			MakeNoise(hit.point);
			return true;
		}

		private BulletData CreateBulletData()
		{
			WeaponItemData data = weaponData;
			BulletData bullet = null;

			// The owner's data knows its skills (the player's gun needs its ammunition's bullet)
			if (m_pOwner != null && m_pOwner.chrData != null && (data.ammoInfo != null || !(m_pOwner.chrData is PlayerData)))
			{
				// Null here falls back to the weapon info's own bullet.
				bullet = m_pOwner.chrData.CreateBulletData(data);
			}

			if (bullet == null)
			{
				BulletInfo info = data.weaponInfo.bulletInfo;
				bullet = info == null ? null : ObjectTools.CreateBaseEntityData(info) as BulletData;
				if (bullet != null)
				{
					// Spread shots share the damage: 60 over 6 bullets gives 10 each.
					bullet.damage = data.multiBullets && data.multiBulletsCount > 0 ? data.damage / data.multiBulletsCount : data.damage;
					bullet.accuracy = data.accuracy;
					bullet.range = data.range;
					bullet.speed = data.bulletSpeed;
					bullet.pushBodyForce = data.pushBodyForce;
					bullet.pushBodyRadius = 0.5f;
				}
			}

			return bullet;
		}

		private void MakeNoise(Vector3 pos)
		{
			float noise = weaponData.noiseDistance;
			if (noise <= 0.0f)
			{
				return;
			}

			// Building damping is judged from the owner's floors when there is an owner.
			Entity source = m_pOwner != null ? (Entity)m_pOwner : this;
			if (source.isInBuilding)
			{
				noise *= Tools.CalcAverageBuildingNoise(source.activedFloors);
			}

			NoiseManager.NoiseEvent(new NoiseData(pos, noise));
		}
		#endregion

		#region Properties
		public WeaponItemData weaponData
		{
			get { return baseEntityData as WeaponItemData; }
		}

		public Chr owner
		{
			get { return m_pOwner; }
			set { m_pOwner = value; }
		}

		public int weaponClass
		{
			get { return weaponData != null ? weaponData.weaponClass : -1; }
		}

		public bool isInAction
		{
			get { return m_pInAction || m_pReloading; }
		}

		public bool isReloading
		{
			get { return m_pReloading; }
		}

		// 0..1 of the reload or of the pause between shots
		public float actionProgress
		{
			// 0 when idle, 1 for a zero-length action, otherwise the elapsed share: 0.3 s into a
			// 1.2 s reload gives 0.25.
			get
			{
				if (!isInAction)
				{
					return 0.0f;
				}

				if (m_pActionDuration <= 0.0f)
				{
					return 1.0f;
				}

				return Mathf.Clamp01((CoreManager.time - m_pActionStart) / m_pActionDuration);
			}
		}

		public Vector3 barrelPosition
		{
			// Falls back to the owner's first hand pivot, then to the weapon's center.
			get { return m_barrel != null ? m_barrel.position : (m_pOwner != null && m_pOwner.m_handsPivots.Count > 0 && m_pOwner.m_handsPivots[0] != null ? m_pOwner.m_handsPivots[0].position : center); }
		}
		#endregion
	}
}
