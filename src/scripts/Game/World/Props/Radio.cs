/*
 * Radio prop that plays clips from its RadioData while activated. Spawn links it to the audio
 * manager and registers it with the noise manager, and Despawn removes the audio link before the
 * base despawn. Each frame, Update advances the radio data, plays the next clip whenever nothing
 * is playing, and switches the radio off when no clip is left; while deactivated it stops
 * playback. Activate turns the activation type into on or off and passes the activator's entity
 * data to RadioData.
 */
using UnityEngine;

namespace alrato
{
	/// <summary>
	/// 收音机。
	/// </summary>
	[AddComponentMenu ("CyroZo/Props/Radio")]
	public class Radio : Props, INoiseSource
	{
		#region Extends virtual functions from MonoBehaviour class members.
		protected void Awake ()
		{
			base.Awake ();
		}

		/// <summary>
		/// 当实体生成时，会呼叫此函数。
		/// </summary>
		public override void Spawn (BaseEntityData data)
		{
			// BaseEntity.Spawn ()
			base.Spawn (data);

			Tools.CreateLink (AudioManager.instance, this);

			// Manage the entity in NoiseManager.
			NoiseManager.ManageNoise (this);
		}

		/// <summary>
		/// 当实体被移除时，会呼叫此函数。
		/// </summary>
		public override void Despawn ()
		{
			Tools.DestroyLink (AudioManager.instance, this);

			// BaseEntity.Despawn ()
			base.Despawn ();
		}

		public override bool OnApplySettings (SettingsType settingsType, Value settings)
		{
			if (settingsType == SettingsType.Audio)
			{
				// Only audio settings reapply the audio effect, yet every settings type reports
				// success.
				AudioManager.SetupAudioEffect (audio);
			}

			return true;
		}

		/// <summary>
		/// MonoBehaviour::Update()
		/// </summary>
		protected void Update ()
		{
			// Phantom radios neither advance their data nor play audio.
			if (isPhantom)
				return;

			radioData.Update ();

			if (isActivated)
			{
				if (!audio.isPlaying)
				{
					// Play next clip.
					audio.clip = radioData.GetNextClip ();
					// A null next clip ends playback. The radio data is deactivated with the
					// radio's own entity data, and it stays silent until it is activated again.
					if (audio.clip != null)
					{
						audio.Play ();
					}
					else
					{
						radioData.Activate (false, entityData);
						return;
					}
				}
			}
			else
			{
				// Stop
				if (audio.isPlaying)
				{
					audio.Stop ();
				}
			}
		}
		#endregion

		#region Extends virtual functions from Entity class members.
		public override bool Activate (ActivationData data)
		{
			// Activation and Active switch the radio on, Toggle flips the current state, and any
			// other type switches it off.
			bool isActivate = data.type == ActivationType.Activation || data.type == ActivationType.Active;
			if (data.type == ActivationType.Toggle)
				isActivate = !isActivated;

			// Is a entity ?
			Entity entity = null;
			// An Entity activator must really be an Entity, or the activation is refused; other
			// activator kinds pass null entity data.
			if (data.activatorType == ActivatorType.Entity)
			{
				entity = data.activatorObject as Entity;
				if (entity == null)
					return false;
			}

			if (!radioData.Activate (isActivate, entity != null ? entity.entityData : null))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// 物件类型。
		/// </summary>
		public override int subType
		{ 
			get { return global::alrato.SubType.Props.Radio; }
		}

		/// <summary>
		/// 是否可高亮？
		/// </summary>
		public override bool canHighlight
		{
			// Highlighting and use both depend only on whether the radio data is dead.
			get { return !radioData.isDead; }
		}

		/// <summary>
		/// 是否可使用？
		/// </summary>
		public override bool canUse
		{
			get { return !isDead; }
		}

		/// <summary>
		/// 是否激活？
		/// </summary>
		public override bool isActivated
		{
			get { return radioData.isActivated; }
		}

		/// <summary>
		/// 判断实体是否死亡。
		/// </summary>
		/// <value>实体已死亡则值将为True。</value>
		public override bool isDead
		{
			get { return radioData.isDead; }
		}
		#endregion
		#region Implements INoiseSource class members.
		/// <summary>
		/// 检查对象是否在建筑物内？
		/// </summary>
		bool INoiseSource.isInBuilding
		{
			get { return this.isInBuilding; }
		}
		#endregion

		#region Defined only in Radio class members.
		public bool isCharged
		{
			get { return radioData.isCharged; }
		}

		public float noiseDistance
		{
			get { return radioData.noiseDistance; }
		}

		public RadioData radioData
		{
			get { return baseEntityData as RadioData; }
		}

		public RadioInfo radioInfo
		{
			get { return radioData.radioInfo; }
		}
		#endregion
	}
}
