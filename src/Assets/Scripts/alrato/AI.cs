/*
 * Abstract base for enemy characters, which subclasses extend by overriding the per-state
 * coroutines and hooks. ActivateState tears down the current state, records the new one and starts
 * its coroutine by name; StopFSM performs only the teardown. Each target field (attack, action,
 * noise, path obstacle) is set through a setter that releases the link to the old object and links
 * the new one. OnDestroyLinks clears those fields when a linked object goes away. Each living
 * frame, Update may swap between rigidbody and CharacterController movement depending on the
 * player's vehicle state, then fades the body in or out from distance, floors, fog of war and
 * line-of-sight casts. OnDie stops the FSM, enables the ragdoll and forces the body fully visible.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace alrato
{
	/// <summary>
	/// Awake fetches this AIPathController with GetComponent, so Unity must add it alongside this
	/// component.
	/// </summary>
	[RequireComponent (typeof(AIPathController))]
	public abstract class AI : Chr, INoiseListener
	{
		/// <summary>
		/// Idle is the value FinishAction restores; isInNotAttackAction counts any value other than
		/// Idle and Attack as a non-attack action.
		/// </summary>
		public enum ActionType
		{
			Idle = 0,
			Attack,
		};

		protected const int AL_WALK = 0;

		protected const string AT_DEAD = "dead";
		protected const string AT_MOVING = "moving";

		/// <summary>
		/// Beyond this distance from the player the body is hidden at once, with no fade.
		/// </summary>
		private const float VISIBILITY_DISTANCE = 30f;
		/// <summary>
		/// Alpha change per second while fading, so a full fade from 0 to 1 takes about 0.25 s.
		/// </summary>
		private const float VISIBILITY_SPEED = 4f;

		public Transform m_barrel;

		public Renderer m_rootRenderer = null;

		/// <summary>
		/// The visible shader is used only when fully visible; fades and the hidden state use the
		/// invisible shader, whose alpha comes from the material color.
		/// </summary>
		public Shader m_visibleShader = null;
		public Shader m_invisibleShader = null;

		public HearingObject m_hearingObject = null;
		public Transform m_hearingTransform = null;

		public Transform m_rootBodyPart = null;

		protected bool m_pAttack = false;

		/// <summary>
		/// True when the rigidbody and capsule drive the body, false when the CharacterController
		/// does; change it only through SetPhysicalControl so the components stay consistent.
		/// </summary>
		protected bool m_pPhysicalControl = false;

		protected AIPathController m_pPathController = null;

		protected BaseObject m_pActionTarget = null;
		protected AttackType m_pAttackType;

		protected float m_pLastActionTime = 0f;
		protected ActionType m_pAction = ActionType.Idle;

		/// <summary>
		/// UpdatePath repaths when this flag is set or when m_pNextRepathTime has passed; Repath
		/// clears the flag and schedules the next repath 0.25 s ahead.
		/// </summary>
		protected bool m_pNeedRepath = false;
		protected float m_pNextRepathTime = 0f;

		protected FSMStateType m_pActiveState = FSMStateType.None;
		/// <summary>
		/// CoreManager.time at the moment SetActiveState last ran.
		/// </summary>
		protected float m_pActiveStateTime = 0f;

		protected bool m_pRunning = false;

		protected float m_pWalkWeight;
		protected float m_pRunWeight;

		protected BaseObject m_pAttackTarget = null;
		protected Entity m_pPathObstacleTarget = null;

		protected HitData m_pCurrentHitData;

		protected NoiseData m_pNoiseTarget = NoiseData.none;

		/// <summary>
		/// Each entry is linked through ManageIgnoredNoiseSource when it is linkable, so
		/// OnDestroyLinks can drop it once the source is destroyed.
		/// </summary>
		protected List<INoiseSource> m_pIgnoredNoiseSources = new List<INoiseSource> (); 
		
		protected override void Awake ()
		{
			base.Awake ();

			m_pPathController = GetComponent<AIPathController> ();

			// Falls back first to a Renderer on this object and then to one in a child;
			// m_rootRenderer is dereferenced a few lines below, so one of these must find a
			// renderer.
			if (m_rootRenderer == null) {
				m_rootRenderer = GetComponent<Renderer> ();
			}
			if (m_rootRenderer == null) {
				m_rootRenderer = GetComponentInChildren<Renderer> ();
			}

			// Each unassigned audio slot falls back to the component's own AudioSource through
			// Unity's audio shortcut.
			if (m_baseAudioSource == null) {
				m_baseAudioSource = audio;
			}
			
			if (m_actionAudioSource == null) {
				m_actionAudioSource = audio;
			}
			
			if (m_footStepsAudioSource == null) {
				m_footStepsAudioSource = audio;
			}

			// The shader is set before ReinitMaterials so the highlight object picks up the
			// visible material; the body then starts hidden until UpdateVisibility reveals it.
			m_rootRenderer.material.shader = m_visibleShader;
			m_highlightObject.ReinitMaterials ();

			SetVisibilityImmediately (false);
			// Living AIs start on CharacterController movement, with a kinematic rigidbody.
			SetPhysicalControl (false);

			// Ragdoll joints start with no connected body; OnDie calls EnableRagdoll when the
			// character dies.
			for (int i = 0; i < m_ragdollJoints.Count; ++i) {
				m_ragdollJoints [i].connectedBody = null;
			}

			// These links are released again in OnDie.
			Tools.CreateLink (this, AudioManager.instance);
			Tools.CreateLink (this, SceneManager.instance);
		}

		public override void Spawn (BaseEntityData data)
		{
			base.Spawn (data);

			if (m_hearingObject != null) {
				m_hearingObject.UpdateSector ();
			}

			// The swing sounds are looked up by key after each spawn.
			m_pSwingMeleeSound = InfoManager.GetActionAudioInfo ("swing_melee");
			m_pSwingUnarmedSound = InfoManager.GetActionAudioInfo ("swing_unarmed");
		}

		/// <summary>
		/// Dead AIs skip all of this. Physical control is on only while the player is in a vehicle
		/// and this AI is not in a building, and it is rechecked only on frames that
		/// CoreManager.FrameIsUpdatable(2) lets through. Visibility and data update on every living
		/// frame.
		/// </summary>
		protected virtual void Update ()
		{
			if (!isDead) {
				if (CoreManager.FrameIsUpdatable (2)) {
					Player player = alrato.Player.instance;
				
					if (player != null) {
						if (!m_pPhysicalControl && player.isInVehicle && !isInBuilding) {
							SetPhysicalControl (true);
						} else if (m_pPhysicalControl) {
							if (!player.isInVehicle || isInBuilding) {
								SetPhysicalControl (false);
							}
						}
					}
				}

				UpdateVisibility ();
				UpdateData ();
			}
		}

		/// <summary>
		/// Runs after Update and also while dead, so audio keeps following the body.
		/// </summary>
		protected virtual void LateUpdate ()
		{
			UpdateAudio ();
		}

		/// <summary>
		/// Clears the attack state and releases the action target link, then stamps the time at
		/// which the character became idle.
		/// </summary>
		protected void FinishAction ()
		{
			FinishAttack ();

			m_pAction = ActionType.Idle;
			m_pLastActionTime = CoreManager.time;
		}

		protected void FinishAttack ()
		{
			m_pAttack = false;
			m_pAttackType = AttackType.No;

			ResetActionTarget ();
		}

		/// <summary>
		/// Exactly one of the two colliders is enabled at a time. When true, gravity is on, the
		/// rigidbody is non-kinematic and the capsule is enabled; when false, the
		/// CharacterController is enabled instead. m_pCollider always points at whichever one is
		/// enabled.
		/// </summary>
		protected void SetPhysicalControl (bool v)
		{
			m_pPhysicalControl = v;

			m_pRigidbody.useGravity = v;
			m_pRigidbody.isKinematic = !v;

			m_pCapsuleCollider.enabled = v;
			m_pCharacterController.enabled = !v;

			m_pCollider = v ? m_pCapsuleCollider : m_pCharacterController;
		}

		public override void OnDie ()
		{
			base.OnDie ();
			
			// The FSM stops first so that no state coroutine keeps acting on the dead body, and
			// FinishAction then releases the action target link.
			StopFSM ();

			FinishAction ();

			if (m_rootBodyPart != null) {
				m_rootBodyPart.gameObject.layer = Consts.L_OBJECT;
			}

			EnableRagdoll ();

			// The aim trigger is reparented to the root body part so that it follows the ragdoll.
			// Its collider then shrinks to 60%, for example a radius of 0.5 becomes 0.3; a capsule
			// also has its height scaled.
			if (m_aimTrigger != null) {
				if (m_rootBodyPart != null) {
					m_aimTrigger.parent = m_rootBodyPart;
				}

				Collider c = m_aimTrigger.collider;

				if (c != null) {
					if (c is SphereCollider) {
						(c as SphereCollider).radius *= .6f;
					} else if (c is CapsuleCollider) {
						CapsuleCollider cc = (c as CapsuleCollider);

						cc.radius *= .6f;
						cc.height *= .6f;
					}
				}
			}

			if (m_hearingObject != null) {
				Tools.Destroy (m_hearingObject);
				m_hearingObject = null;
			}
			if (m_hearingTransform != null) {
				Tools.Destroy (m_hearingTransform.gameObject);
				m_hearingTransform = null;
			}

			// Path search stops and the movement type becomes Unknown, so the corpse no longer
			// navigates.
			m_pPathController.StopSearchPath ();
			m_pMovementType = MovementType.Unknown;

			ReleaseLink (AudioManager.instance);
			ReleaseLink (SceneManager.instance);

			ResetFloors ();

			// The corpse is forced fully visible. Every renderer in m_pRenderers is enabled, then
			// the list is cleared so UpdateVisible no longer toggles them.
			m_rootRenderer.material.shader = m_visibleShader;

			SetVisibilityImmediately (true);
			foreach (Renderer r in m_pRenderers) {
				r.enabled = true;
			}
			m_pRenderers.Clear ();
			
			m_highlightObject.ReinitMaterials ();
		}

		public override void OnHit (HitData hit)
		{
			// The hit is kept in m_pCurrentHitData before damage is applied, then forwarded as
			// signal 4 carrying the HitData.
			m_pCurrentHitData = hit;

			chrData.ReceiveDamage (m_pCurrentHitData.damage);
			EmitSignal (4, new Value (hit));
		}

		/// <summary>
		/// Empty here; subclasses override it to react to heard noise.
		/// </summary>
		public virtual void OnNoise (NoiseData noise)
		{
			
		}

		protected void SetVisibleMaterial ()
		{
			m_rootRenderer.material.shader = m_visibleShader;
		}
		
		protected void SetInvisibleMaterial (float alpha)
		{
			m_rootRenderer.material.shader = m_invisibleShader;
			SetInvisibleAlpha (alpha);
		}
		
		/// <summary>
		/// Only the alpha of the material color changes; the RGB channels are kept.
		/// </summary>
		protected void SetInvisibleAlpha (float alpha)
		{
			Color color = m_rootRenderer.material.color;
			color.a = alpha;
			m_rootRenderer.material.color = color;
		}

		protected virtual void UpdateFSM ()
		{

		}

		/// <summary>
		/// Each default state handler sets the state to None and ends at once, so a state that a
		/// subclass does not override leaves the FSM with no running coroutine. The state is set
		/// directly, without OnFinishState.
		/// </summary>
		protected virtual IEnumerator UpdateIdle ()
		{
			SetActiveState (FSMStateType.None);
			yield break;
		}

		protected virtual IEnumerator UpdateDead ()
		{
			SetActiveState (FSMStateType.None);
			yield break;	
		}

		protected virtual IEnumerator UpdateSleep ()
		{
			SetActiveState (FSMStateType.None);
			yield break;	
		}

		protected virtual IEnumerator UpdatePatrol ()
		{
			SetActiveState (FSMStateType.None);
			yield break;	
		}

		protected virtual IEnumerator UpdateDefend ()
		{
			SetActiveState (FSMStateType.None);
			yield break;	
		}

		protected virtual IEnumerator UpdateFollow ()
		{
			SetActiveState (FSMStateType.None);
			yield break;	
		}

		protected virtual IEnumerator UpdateSeek ()
		{
			SetActiveState (FSMStateType.None);
			yield break;	
		}

		protected virtual IEnumerator UpdateSeekNoise ()
		{
			SetActiveState (FSMStateType.None);
			yield break;
		}
		
		protected virtual IEnumerator UpdateWalk ()
		{
			SetActiveState (FSMStateType.None);
			yield break;	
		}

		protected virtual IEnumerator UpdateRangedAttack ()
		{
			SetActiveState (FSMStateType.None);
			yield break;	
		}

		protected virtual IEnumerator UpdateMeleeAttack ()
		{
			SetActiveState (FSMStateType.None);
			yield break;	
		}

		protected virtual IEnumerator UpdatePathObstacle ()
		{
			SetActiveState (FSMStateType.None);
			yield break;	
		}

		public virtual void UpdateNoiseSearch ()
		{

		}

		/// <summary>
		/// Hooks for subclasses; ActivateState and StopFSM call them around each state change.
		/// </summary>
		protected virtual void OnStartState (FSMStateType state)
		{

		}

		protected virtual void OnFinishState (FSMStateType state)
		{

		}

		/// <summary>
		/// Does nothing on a dead AI. The current state is finished through OnFinishState, its
		/// coroutine is stopped by name, and the target tied to it is cleared: SeekNoise clears the
		/// noise target, both attack states clear the attack target and PathObstacle clears the
		/// obstacle. The new state is then recorded and its coroutine started by name. Unity's
		/// string StopCoroutine stops only coroutines started with the string overload, so both
		/// steps must use names.
		/// </summary>
		protected void ActivateState (FSMStateType stateType)
		{
			if (isDead) {
				return;
			}

			if (m_pActiveState != FSMStateType.None) {
				OnFinishState (m_pActiveState);

				switch (m_pActiveState) {
				case FSMStateType.Idle:
					StopCoroutine ("UpdateIdle");
					break;

				case FSMStateType.Dead:
					StopCoroutine ("UpdateDead");
					break;

				case FSMStateType.Sleep:
					StopCoroutine ("UpdateSleep");
					break;

				case FSMStateType.Patrol:
					StopCoroutine ("UpdatePatrol");
					break;

				case FSMStateType.Defend:
					StopCoroutine ("UpdateDefend");
					break;
					
				case FSMStateType.Follow:
					StopCoroutine ("UpdateFollow");
					break;
					
				case FSMStateType.Seek:
					StopCoroutine ("UpdateSeek");
					break;

				case FSMStateType.SeekNoise:
					ResetNoiseTarget ();
					StopCoroutine ("UpdateSeekNoise");
					break;
					
				case FSMStateType.Walk:
					StopCoroutine ("UpdateWalk");
					break;

				case FSMStateType.MeleeAttack:
					ResetAttackTarget ();
					StopCoroutine ("UpdateMeleeAttack");
					break;
					
				case FSMStateType.RangedAttack:
					ResetAttackTarget ();
					StopCoroutine ("UpdateRangedAttack");
					break;
					
				case FSMStateType.PathObstacle:
					ResetPathObstacleTarget ();
					StopCoroutine ("UpdatePathObstacle");
					break;
				}
			}

			SetActiveState (stateType);

			// Activating the same state again stops its coroutine and starts it afresh.
			if (m_pActiveState != FSMStateType.None) {
				switch (m_pActiveState) {
				case FSMStateType.Idle:
					StartCoroutine ("UpdateIdle");
					break;

				case FSMStateType.Dead:
					StartCoroutine ("UpdateDead");
					break;

				case FSMStateType.Sleep:
					StartCoroutine ("UpdateSleep");
					break;

				case FSMStateType.Patrol:
					StartCoroutine ("UpdatePatrol");
					break;

				case FSMStateType.Defend:
					StartCoroutine ("UpdateDefend");
					break;
					
				case FSMStateType.Follow:
					StartCoroutine ("UpdateFollow");
					break;
					
				case FSMStateType.Seek:
					StartCoroutine ("UpdateSeek");
					break;

				case FSMStateType.SeekNoise:
					StartCoroutine ("UpdateSeekNoise");
					break;
					
				case FSMStateType.Walk:
					StartCoroutine ("UpdateWalk");
					break;
					
				case FSMStateType.MeleeAttack:
					StartCoroutine ("UpdateMeleeAttack");
					break;
					
				case FSMStateType.RangedAttack:
					StartCoroutine ("UpdateRangedAttack");
					break;

				case FSMStateType.PathObstacle:
					StartCoroutine ("UpdatePathObstacle");
					break;
				}

				// StartCoroutine runs the coroutine up to its first yield before returning. With a
				// default handler, m_pActiveState is already None by this point, and OnStartState
				// receives that value.
				OnStartState (m_pActiveState);
			}
		}

		/// <summary>
		/// Only records the state and time; it starts and stops no coroutines.
		/// </summary>
		protected void SetActiveState (FSMStateType stateType)
		{
			m_pActiveState = stateType;
			m_pActiveStateTime = CoreManager.time;
		}

		/// <summary>
		/// Performs the same teardown as ActivateState and leaves the state at None; OnDie and
		/// SetEnable(false) call it.
		/// </summary>
		protected void StopFSM ()
		{
			if (m_pActiveState != FSMStateType.None) {
				OnFinishState (m_pActiveState);

				switch (m_pActiveState) {
				case FSMStateType.Idle:
					StopCoroutine ("UpdateIdle");
					break;
					
				case FSMStateType.Dead:
					StopCoroutine ("UpdateDead");
					break;
					
				case FSMStateType.Sleep:
					StopCoroutine ("UpdateSleep");
					break;
					
				case FSMStateType.Patrol:
					StopCoroutine ("UpdatePatrol");
					break;
					
				case FSMStateType.Defend:
					StopCoroutine ("UpdateDefend");
					break;
					
				case FSMStateType.Follow:
					StopCoroutine ("UpdateFollow");
					break;
					
				case FSMStateType.Seek:
					StopCoroutine ("UpdateSeek");
					break;
					
				case FSMStateType.SeekNoise:
					ResetNoiseTarget ();
					StopCoroutine ("UpdateSeekNoise");
					break;
					
				case FSMStateType.Walk:
					StopCoroutine ("UpdateWalk");
					break;
					
				case FSMStateType.MeleeAttack:
					ResetAttackTarget ();
					StopCoroutine ("UpdateMeleeAttack");
					break;
					
				case FSMStateType.RangedAttack:
					ResetAttackTarget ();
					StopCoroutine ("UpdateRangedAttack");
					break;
					
				case FSMStateType.PathObstacle:
					ResetPathObstacleTarget ();
					StopCoroutine ("UpdatePathObstacle");
					break;
				}
			}

			SetActiveState (FSMStateType.None);
		}

		/// <summary>
		/// A source already in the list is ignored, so each source is added and linked at most
		/// once.
		/// </summary>
		protected void ManageIgnoredNoiseSource (INoiseSource source)
		{
			if (m_pIgnoredNoiseSources.Contains (source)) {
				return;
			}
			
			m_pIgnoredNoiseSources.Add (source);
			
			ILinkable linkable = source as ILinkable;
			
			if (linkable != null) {
				Tools.CreateLink (this, linkable);
			}
		}
		
		/// <summary>
		/// Removes only the first matching entry. A CoreObject is released through ReleaseLink; any
		/// other linkable goes through Tools.DestroyLink.
		/// </summary>
		protected void UnmanageIgnoredNoiseSource (INoiseSource source)
		{
			for (int i = 0; i < m_pIgnoredNoiseSources.Count; ++i) {
				if (m_pIgnoredNoiseSources [i] == source) {
					ILinkable linkable = m_pIgnoredNoiseSources [i] as ILinkable;
					
					if (linkable != null) {
						CoreObject c = linkable as CoreObject;
						
						if (c != null) {
							ReleaseLink (c);
						} else {
							Tools.DestroyLink (this, linkable);
						}
					}
					
					m_pIgnoredNoiseSources.RemoveAt (i);
					return;
				} 
			}
		}

		protected virtual void ResetNoiseTarget ()
		{
			SetNoiseTarget (NoiseData.none);
		}

		protected virtual void ResetPathObstacleTarget ()
		{
			SetPathObstacleTarget (null);
		}

		/// <summary>
		/// The link to the old source is released before the new noise is stored, then the new
		/// source is linked, so at most one noise source is linked at a time.
		/// </summary>
		protected virtual void SetNoiseTarget (NoiseData noise)
		{
			ILinkable linkable;

			if (m_pNoiseTarget.source != null) {
				linkable = m_pNoiseTarget.source as ILinkable;
				
				if (linkable != null) {
					ReleaseLink (linkable);
				}
			}

			m_pNoiseTarget = noise;

			if (m_pNoiseTarget.source != null) {
				linkable = m_pNoiseTarget.source as ILinkable;
				
				if (linkable != null) {
					Tools.CreateLink (this, linkable);
				}
			}
		}

		/// <summary>
		/// Follows the same pattern as SetNoiseTarget: release the old link, store the new object,
		/// link it; null simply clears the target.
		/// </summary>
		protected virtual void SetPathObstacleTarget (Entity obj)
		{
			if (m_pPathObstacleTarget != null) {
				ReleaseLink (m_pPathObstacleTarget);
			}
			
			m_pPathObstacleTarget = obj;

			if (m_pPathObstacleTarget != null) {
				Tools.CreateLink (this, obj);
			}
		}

		protected void SetNoiseTarget (Vector3 pos, float noise)
		{
			SetNoiseTarget (new NoiseData (pos, noise));
		}

		protected void SetNoiseTarget (INoiseSource obj)
		{
			SetNoiseTarget (new NoiseData (obj));
		}

		/// <summary>
		/// Only audio settings are handled here, and true is returned for every settings type.
		/// </summary>
		public override bool OnApplySettings (SettingsType settingsType, Value settings)
		{
			if (settingsType == SettingsType.Audio) {
				AudioManager.SetupAudioEffect (m_baseAudioSource);
			}

			return true;
		}

		/// <summary>
		/// For each destroyed link, the matching fields are cleared directly rather than through
		/// their setters, so ReleaseLink is not called on them. The ignored-source list is walked
		/// backward so that RemoveAt does not skip the entry that follows a removed one.
		/// </summary>
		public override void OnDestroyLinks (List<ILinkable> links)
		{
			base.OnDestroyLinks (links);

			for (int i = 0; i < links.Count; ++i) {
				ILinkable link = links [i];

				if (link == m_pPathObstacleTarget) {
					m_pPathObstacleTarget = null;
				}

				for (int j = m_pIgnoredNoiseSources.Count - 1; j >= 0; --j) {
					ILinkable l = m_pIgnoredNoiseSources [j] as ILinkable;

					if (l == link) {
						m_pIgnoredNoiseSources.RemoveAt (j);
					}
				}

				INoiseSource noiseSource = link as INoiseSource;

				if (noiseSource != null && m_pNoiseTarget.isValid && link == m_pNoiseTarget.source as ILinkable) {
					m_pNoiseTarget = NoiseData.none;
				}
			}
		}

		/// <summary>
		/// Highlighting is skipped while the body is faded out.
		/// </summary>
		public override void Highlight ()
		{
			if (visibility) {
				base.Highlight (Consts.HC_AI);
			}
		}

		/// <summary>
		/// Rate-limits repaths to one every 0.25 s, unless m_pNeedRepath asks for one sooner.
		/// </summary>
		protected void UpdatePath ()
		{
			if (!m_pNeedRepath && CoreManager.time < m_pNextRepathTime) {
				return;
			}

			Repath ();
		}

		protected void Repath ()
		{
			Repath (false);
		}

		/// <summary>
		/// With a valid target, a new search starts only when forced or when the target is at least
		/// one unit from the path's current goal; a target 0.6 units away keeps the old path.
		/// Without a valid target, the path is reset. Either way, the next repath is scheduled 0.25
		/// s ahead.
		/// </summary>
		protected void Repath (bool force)
		{
			if (m_pTarget.isValid) {
				if (force || Vector3.Distance (m_pTarget.position, m_pPathController.targetPosition) >= 1f) {
					m_pPathController.StartSearchPath (m_pTarget.position);
				}
			} else {
				m_pPathController.ResetPath ();
			}
			
			m_pNextRepathTime = CoreManager.time + 0.25f;
			m_pNeedRepath = false;
		}

		protected virtual void UpdateAnimation ()
		{
		}

		protected override void UpdateVisibility ()
		{
			Player other = alrato.Player.instance;

			// Hidden immediately when there is no player, when the player is farther than 30
			// units, or when this AI is on a floor above level 0 that does not intersect the
			// player's floors.
			if (other == null || Vector3.Distance (center, other.center) > VISIBILITY_DISTANCE || (m_pFloor != null && m_pFloor.level > 0 && !FloorsIntersects (other))) {
				if (m_pVisibility != VisibilityType.Invisible) {
					SetVisibilityImmediately (false);
				}
				
				return;
			}
			
			// Fog-of-war reveal below revealedInvisibleFactor means hidden. Above
			// revealedCheckVisibilityFactor it means visible with no casts. Values between the two
			// fall through to line-of-sight casts.
			float revealed = FogOfWar.instance.GetRevealed (center);
			bool visible = revealed >= FogOfWar.instance.revealedInvisibleFactor;

			if (visible && revealed <= FogOfWar.instance.revealedCheckVisibilityFactor) {
				visible = false;

				// Casts a 5 by 8 grid of 40 lines between matching points on the two bodies, and
				// one unobstructed line makes the AI visible. Horizontal offsets run from -2 to +2
				// steps of size.z/5 along rightDirection, which is direction rotated by
				// Consts.Q_RIGHT. Vertical offsets run from +4 to -3 steps of size.y/8; for a
				// height of 2 that is +1.0 down to -0.75.
				Bounds myBounds = bounds;
				Bounds otherBounds = other.bounds;
				RaycastHit hit;
				Vector3 otherCenter = other.center, selfCenter = center;
				Vector3 direction = (otherCenter - selfCenter).normalized, rightDirection = Consts.Q_RIGHT * direction;
				float myHDelta = myBounds.size.z / 5f, myVDelta = myBounds.size.y / 8f;
				float otherHDelta = otherBounds.size.z / 5f, otherVDelta = otherBounds.size.y / 8f;
				Vector3 v0, v1;

				for (int i = 0; i < 5; ++i) {
					for (int j = 0; j < 8; ++j) {
						v0 = selfCenter;
						v0.y += (4 - j) * myVDelta;
						v0 += rightDirection * (2 - i) * myHDelta;
						
						v1 = otherCenter;
						v1.y += (4 - j) * otherVDelta;
						v1 += rightDirection * (2 - i) * otherHDelta;

						if (!Physics.Linecast (v0, v1, out hit, Consts.LM_PLAYER_VISIBLE_OBSTACLE)) {
							visible = true;
						}
					}
				}

			}

			// A change of visibility starts a fade rather than switching at once. The invisible
			// shader is needed during the fade so that the alpha takes effect.
			if (visible != visibility) {
				if (visible) {
					if (m_pVisibility == VisibilityType.Invisible || m_pVisibility == VisibilityType.Disappears) {
						if (m_rootRenderer.material.shader != m_invisibleShader) {
							m_rootRenderer.material.shader = m_invisibleShader;
						}

						m_pVisibility = VisibilityType.Appears;
					}
				} else if (m_pVisibility == VisibilityType.Visible || m_pVisibility == VisibilityType.Appears) {
					if (m_rootRenderer.material.shader != m_invisibleShader) {
						m_rootRenderer.material.shader = m_invisibleShader;
					}

					m_pVisibility = VisibilityType.Disappears;
				}
			}

			// Alpha moves by 4 per second, about 0.067 per frame at 60 fps. Appears becomes
			// Visible once alpha passes 1, and the visible shader is restored. Disappears becomes
			// Invisible at 0 or below. The stored alpha is clamped to 0..1.
			if (m_pVisibility == VisibilityType.Appears || m_pVisibility == VisibilityType.Disappears) {
				float alpha = m_rootRenderer.material.color.a;

				if (m_pVisibility == VisibilityType.Appears) {
					alpha += VISIBILITY_SPEED * Time.deltaTime;

					if (alpha > 1f) {
						m_pVisibility = VisibilityType.Visible;

						if (m_rootRenderer.material.shader != m_visibleShader) {
							m_rootRenderer.material.shader = m_visibleShader;
						}
					}
				} else {
					alpha -= VISIBILITY_SPEED * Time.deltaTime;

					if (alpha <= 0f) {
						m_pVisibility = VisibilityType.Invisible;

						if (m_rootRenderer.material.shader != m_invisibleShader) {
							m_rootRenderer.material.shader = m_invisibleShader;
						}
					}
				}
				
				SetInvisibleAlpha (Mathf.Clamp01 (alpha));
			}

			// The renderer is disabled when the body is Invisible, or when m_pVisible is false
			// while the body is not Invisible; otherwise it is re-enabled.
			if ((m_pVisibility != VisibilityType.Invisible && !m_pVisible || m_pVisibility == VisibilityType.Invisible) && m_rootRenderer.enabled) {
				m_rootRenderer.enabled = false;
				m_rootRenderer.material.shader = m_invisibleShader;
			} else if (m_pVisibility != VisibilityType.Invisible && !m_rootRenderer.enabled) {
				m_rootRenderer.enabled = true;
			}
		}

		/// <summary>
		/// Besides the base reset, this drops the current path and stops movement and running.
		/// </summary>
		protected override void ResetTarget ()
		{
			base.ResetTarget ();
			
			m_pPathController.ResetPath ();

			m_pMoveDirection = Vector3.zero;
			m_pRunning = false;
		}

		protected void ResetTarget (FSMStateType state)
		{
			ResetTarget ();
			
			ActivateState (state);
		}

		protected virtual void ResetAttackTarget ()
		{
			SetAttackTarget (null);
		}

		/// <summary>
		/// Same link pattern as the other target setters: the old target's link is released before
		/// the new one is created.
		/// </summary>
		protected virtual void SetAttackTarget (BaseObject target)
		{
			if (m_pAttackTarget != null) {
				ReleaseLink (m_pAttackTarget);
			}

			m_pAttackTarget = target;

			if (m_pAttackTarget != null) {
				Tools.CreateLink (this, m_pAttackTarget);
			}
		}

		protected virtual void ResetActionTarget ()
		{
			SetActionTarget (null);
		}

		protected virtual void SetActionTarget (BaseObject target)
		{
			if (m_pActionTarget != null) {
				ReleaseLink (m_pActionTarget);
			}
			
			m_pActionTarget = target;

			if (m_pActionTarget != null) {
				Tools.CreateLink (this, m_pActionTarget);
			}
		}

		protected void ActivateState (BaseObject obj, FSMStateType state)
		{
			ActivateState (new TargetData (obj), state);
		}

		protected void ActivateState (Vector3 pos, FSMStateType state)
		{
			ActivateState (new TargetData (pos), state);
		}

		/// <summary>
		/// SetTarget runs first, so Repath(true) has already started a path search before the
		/// state's coroutine begins.
		/// </summary>
		protected void ActivateState (TargetData target, FSMStateType state)
		{
			SetTarget (target);
			ActivateState (state);
		}

		protected override void SetTarget (TargetData target)
		{
			base.SetTarget (target);

			Repath (true);
		}

		/// <summary>
		/// Visible only when faded in and sharing floors with the player. Every extra renderer
		/// follows the root renderer. Alpha is reset to 0, so a later fade-in in UpdateVisibility
		/// starts from transparent.
		/// </summary>
		public override void UpdateVisible ()
		{
			bool visible = VisibleByEntity (alrato.Player.instance);

			foreach (Renderer r in m_pRenderers) {
				r.enabled = visible;
			}

			if (m_rootRenderer) {
				m_rootRenderer.enabled = visible;
				m_rootRenderer.material.shader = visible ? m_visibleShader : m_invisibleShader;
				SetInvisibleAlpha (0f);
			}
		}

		/// <summary>
		/// Returns TargetData.none when no character is visible.
		/// </summary>
		protected virtual TargetData TryCaptureTarget ()
		{
			Chr chr = GetVisibleTarget ();
			
			if (chr != null) {
				return new TargetData (chr);
			}
			
			return TargetData.none;
		}

		protected virtual Chr GetVisibleTarget ()
		{
			return ChrTools.GetBestVisible (this, m_pRealFaceDirection, visionDistance, visionNearRadius, visionAngle, Consts.LM_AI_VISIBLE_TARGETS, Consts.LM_AI_VISIBLE_OBSTACLES);
		}

		/// <summary>
		/// The check depends on the type: a Chr gets the full character visibility test, another
		/// Entity gets the simple check, and any other object is tested by position alone.
		/// </summary>
		protected bool CheckVisibleTarget (BaseObject target)
		{
			Chr chr = target as Chr;

			if (chr != null) {
				return ChrTools.CheckVisibility (this, chr, Consts.LM_AI_VISIBLE_OBSTACLES);
			}

			Entity entity = target as Entity;

			if (entity != null) {
				return ObjectTools.SimpleVisibleCheck (this, entity, Consts.LM_AI_VISIBLE_OBSTACLES);
			}

			return ObjectTools.SimpleVisibleCheck (position, target.position, Consts.LM_AI_VISIBLE_OBSTACLES);
		}
		
		protected bool CheckVisibleTarget (TargetData target)
		{
			// An invalid target is never visible. A target with no object, or one that is neither
			// Chr nor Entity, falls back to the position check.
			if (!target.isValid) {
				return false;
			}
			
			if (target.hasTarget) {
				Chr chr = target.target as Chr;
				
				if (chr != null) {
					return ChrTools.CheckVisibility (this, chr, Consts.LM_AI_VISIBLE_OBSTACLES);
				}
				
				Entity entity = target.target as Entity;
				
				if (entity != null) {
					return ObjectTools.SimpleVisibleCheck (this, entity, Consts.LM_AI_VISIBLE_OBSTACLES);
				}
			}
			
			return ObjectTools.SimpleVisibleCheck (position, target.position, Consts.LM_AI_VISIBLE_OBSTACLES);
		}

		protected bool VisibleByEntity (Entity other)
		{
			// An AI with no floor counts as sharing the other entity's floor.
			return visibility && (m_pFloor == null || FloorsIntersects (other));
		}

		/// <summary>
		/// Skips the fade, setting both the state and the alpha directly before refreshing the
		/// renderers.
		/// </summary>
		protected override void SetVisibilityImmediately (bool v)
		{
			m_pVisibility = v ? VisibilityType.Visible : VisibilityType.Invisible;
			SetInvisibleAlpha (v ? 1f : 0f);

			UpdateVisible ();
		}

		protected override void SetEnable (bool v)
		{
			// Repeated calls with the same value do nothing. Disabling stops the FSM and clears
			// the target before the GameObject is deactivated, so that the OnFinishState hooks and
			// target resets run first.
			if (enable == v) {
				return;
			}

			base.SetEnable (v);

			if (!v) {
				StopFSM ();
				ResetTarget ();
			}

			gameObject.SetActive (v);
		}

		protected bool isInNotAttackAction {
			get {
				return m_pAction != ActionType.Idle && m_pAction != ActionType.Attack;
			}
		}

		protected bool isInterruptibleAttack {
			get {
				return m_pAttackType == AttackType.RangedInterruptible;
			}
		}

		protected bool isInAction {
			get {
				return m_pAction != ActionType.Idle;
			}
		}
		
		protected bool isInAttack {
			get {
				return m_pAction == ActionType.Attack;
			}
		}
		
		protected bool isAttack {
			get {
				return m_pAttackType != AttackType.No;
			}
		}

		/// <summary>
		/// Null when the entity data is not AIData; aiInfo reads through this property.
		/// </summary>
		public AIData aiData {
			get {
			 	return entityData as AIData;
			}
		}

		public AIInfo aiInfo {
			get {
				return aiData.aiInfo;
			}
		}

		public override bool canAim {
			get {
				return !isDead && visibility;
			}
		}

		/// <summary>
		/// Only dead AIs can be highlighted.
		/// </summary>
		public override bool canHighlight {
			get {
				return isDead;
			}
		}
		
		public FSMStateType activeState {
			get {
				return m_pActiveState;
			}
		}
	}
}
