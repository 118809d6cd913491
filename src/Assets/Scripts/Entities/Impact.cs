/*
 * Shows a surface material's impact effect at a hit point and removes it once its life time has
 * passed. The static Spawn turns the material's impact info into effect data and spawns an Impact
 * facing along the surface normal. The instance Spawn sets the despawn time, and Update despawns
 * the object when that time is reached.
 */
using UnityEngine;

namespace alrato
{
	/// <summary>
	/// The effect of a hit on a surface (the material's impact: sparks, splinters, blood); it lives for its info's
	/// life time.
	/// </summary>
	[AddComponentMenu("CyroZo/Effects/Impact")]
	public class Impact : BaseEntity
	{
		#region Fields
		protected float m_pDespawnTime = 0.0f;
		protected bool m_pFinished = false;
		#endregion

		#region Spawn
		public static Impact Spawn(Vector3 point, Vector3 normal, MaterialInfo material)
		{
			EffectInfo info = material != null ? material.impactInfo : null;
			if (info == null)
			{
				return null;
			}

			EffectData data = ObjectTools.CreateBaseEntityData(info) as EffectData;
			if (data == null)
			{
				return null;
			}

			Quaternion rot = normal != Vector3.zero ? Quaternion.LookRotation(normal) : Quaternion.identity;
			return SpawnEntity(data, typeof(Impact), point, rot, null) as Impact;
		}

		public override void Spawn(BaseEntityData data)
		{
			base.Spawn(data);

			EffectData effect = data as EffectData;
			// Without effect data the effect lasts 1.0 of CoreManager time.
			m_pDespawnTime = CoreManager.time + (effect != null ? effect.lifeTime : 1.0f);
		}
		#endregion

		#region MonoBehaviour
		protected void Update()
		{
			// m_pFinished keeps the despawn from running again on later frames.
			if (m_pFinished || CoreManager.time < m_pDespawnTime)
			{
				return;
			}

			m_pFinished = true;
			ObjectTools.DespawnBaseEntity(this);
		}
		#endregion

		#region Properties
		public EffectData effectData
		{
			get { return baseEntityData as EffectData; }
		}

		public override bool isSaveable
		{
			// Impacts are never saved.
			get { return false; }
		}
		#endregion
	}
}
