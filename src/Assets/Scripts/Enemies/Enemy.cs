/*
 * Drives an enemy as a finite state machine on top of the AI base. Each state is a coroutine that
 * sets m_pMoveDirection and m_pFaceDirection every frame and hands off to another state through
 * ActivateState. Update finishes attacks once the attack layer is back on idle, ticks the FSM,
 * picks idle, walk or run, pushes blend weights to the animator and then clears the per-frame
 * attack flag. FixedUpdate measures velocity and moves the body, and LateUpdate turns it toward
 * the face direction. Hits and noises arrive from outside and switch the enemy to Seek or
 * SeekNoise.
 */
namespace alrato
{

using UnityEngine;
using System.Collections;


/** Base of Enemy. 
 */
[RequireComponent(typeof(Highlightable))]
public abstract class Enemy : AI
{
	#region Constants

		/// <summary>
		/// 270 degrees expressed in radians (about 4.71). UpdateBody multiplies it by deltaTime to
		/// get the Slerp factor.
		/// </summary>
		protected const float C_ROTATION_SPEED = 270.0f * Mathf.Deg2Rad;

		// Animation layers
		protected const int AL_ATTACK	= 1;
		/// <summary>
		/// Animator layer indices. Layer 0 carries the walk weight, AL_ATTACK the attack clips and
		/// AL_RUN the run weight, all set in UpdateAnimation.
		/// </summary>
		protected const int AL_RUN	= 3;

		// Animation tags
		protected const string AT_MELEE_ATTACK	= "melee_attack";
		protected const string AT_RANGED_ATTACK	= "ranged_attack";
		/// <summary>
		/// AT_IDLE is passed both to IsTag and to Play, so the attack layer needs an idle state
		/// that has this name and also this tag.
		/// </summary>
		protected const string AT_IDLE			= "idle";

	#endregion

	#region Private constants

		/// <summary>
		/// Per-second rates for the run-weight lerp in UpdateAnimation. Each is multiplied by
		/// deltaTime.
		/// </summary>
		private const float C_WEIGHT_RUN_LERP_SPEED = 6.0f;
		private const float C_WEIGHT_CROUCH_LERP_SPEED = 8.0f;
		/// <summary>
		/// Snap thresholds for the run weight. The exponential lerp only approaches 0 or 1, so
		/// within 0.001 of either end the weight is set to that end exactly.
		/// </summary>
		private const float C_WEIGHT_LERP_MIN = 0.001f;
		private const float C_WEIGHT_LERP_MAX = 0.999f;

	#endregion
	
	#region Protected data

		protected AudioItemInfo m_pMelee1Sound;

		/// <summary>
		/// Sounds are filled in by subclasses in Spawn. Here only m_pDeathSound is null-checked
		/// before it plays.
		/// </summary>
		protected AudioItemInfo m_pDeathSound;
		protected AudioItemInfo m_pIdleSound;
		protected AudioItemInfo m_pWalkSound;
		protected AudioItemInfo m_pWalkRoarSound;
		
	#endregion

	#region Methods

	#region Base

		/// <summary>
		/// Leaves exactly one movement body enabled: the CharacterController, plus the separate
		/// collider only when it is that same component. UpdateMove chooses its movement path by
		/// which one is enabled.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			m_pCharacterController.enabled = true;
			if( m_pCollider != m_pCharacterController )
			{
				m_pCollider.enabled = false;
			}

			// For the controller path, gravity is added by hand in UpdateMove instead.
			m_pRigidbody.useGravity = false;
		}

	#endregion

	#region AI

		/// <summary>
		/// Registers with NoiseManager as a listener and starts in Init. UpdateFSM turns Init into
		/// Idle on the next Update.
		/// </summary>
		public override void Spawn( BaseEntityData data )
		{
		    base.Spawn( data );

			NoiseManager.ManageListener(this);

			SetActiveState(FSMStateType.Init);
		}
		
		/// <summary>
		/// Null-tolerant wrapper. It returns false only for a null enemy; otherwise it calls the
		/// instance Despawn and returns true.
		/// </summary>
		public static bool Despawn( Enemy enemy )
		{
			if( enemy == null )
			{
				return false;
			}

			enemy.Despawn();

			return true;
		}

	#endregion
	
	#region Entity

		/// <summary>
		/// Clears the attack flag, the target and the noise target, stops listening for noise, and
		/// then parks the FSM in Dead.
		/// </summary>
		public override void OnDie()
		{
			base.OnDie();

			// Reset all actions
		    FrameReset();
		    ResetTarget();
			ResetNoiseTarget();

			NoiseManager.UnmanageListener(this);

			// Assigned directly instead of through ActivateState, and UpdateDead is started by
			// name on the next line.
			m_pActiveState	= FSMStateType.Dead;

			StartCoroutine("UpdateDead");
											
			if( m_pDeathSound != null )
			{
				AudioManager.PlayEffect(m_baseAudioSource, m_pDeathSound);
			}
		}

	#endregion

	#region MonoBehaviour

		/// <summary>
		/// The order matters. The FSM sets the move direction before the movement type is
		/// classified from it, and FrameReset runs last so m_pAttack is cleared at the end of each
		/// Update.
		/// </summary>
		protected override void Update()
		{
			if( CoreManager.isPaused )
			{
				return;
			}

			base.Update();

			if( isDead )
			{
				return;
			}

			// An attack action ends when the attack layer is not transitioning and its current
			// state is tagged idle. The layer is then replayed on its idle state.
			if( m_pAction == ActionType.Attack )
			{	
				if( !m_animator.IsInTransition(AL_ATTACK) )
				{
					if( m_animator.GetCurrentAnimatorStateInfo(AL_ATTACK).IsTag(AT_IDLE) )
					{
					    FinishAction();
                        m_animator.Play(AT_IDLE, AL_ATTACK);
					}
				}
			}
			
			// Update froutine functions.
			UpdateFSM();
		
			// Movement type
				if( m_pMoveDirection == Vector3.zero || m_pSpeed < chrInfo.crouchSpeed / 2.0f )
				{
				    // Speeds below half of crouchSpeed count as Idle even when a direction is set.
				    // For example, with crouchSpeed 2 any speed under 1 is Idle.
				    m_pMovementType = MovementType.Idle;
				}
				else
				{
				    m_pMovementType = m_pRunning ? MovementType.Run : MovementType.Walk;
				}

		    UpdateAnimation();
		    
			FrameReset();
		}

		/// <summary>
		/// Movement runs in the fixed step, and it is skipped while paused or dead.
		/// </summary>
		protected virtual void FixedUpdate()
		{
			if( CoreManager.isPaused )
			{
				return;
			}

			if( isDead )
			{
				return;
			}
		
			UpdateMove();
		}

		/// <summary>
		/// Turns the body after base.LateUpdate, and never while paused or dead.
		/// </summary>
		protected override void LateUpdate()
		{
			if( CoreManager.isPaused )
			{
				return;
			}

			base.LateUpdate();
			if( isDead )
			{
				return;
			}

			UpdateBody();
		}

	#endregion

	#region IBody

		protected virtual void UpdateBody()
		{
			// Face direction
			if( m_pFaceDirection != Vector3.zero )
			{
				// The factor is deltaTime × 4.71. At 60 fps that is about 0.079, so each frame
				// covers roughly 8% of the remaining angle. A zero face direction keeps the
				// previous facing.
				m_pRealFaceDirection = Vector3.Slerp(m_pRealFaceDirection, m_pFaceDirection, CoreManager.deltaTime * C_ROTATION_SPEED);
				m_pRealFaceDirection.Normalize();
			}

			m_pRealFaceForward	= m_pRealFaceDirection;
			m_pRealFaceRight	= Consts.Q_RIGHT * m_pRealFaceForward;
			// Only the yaw from the horizontal angle is used, so a face direction with a vertical
			// component does not tilt the body.
			rotation = Quaternion.Euler(0.0f, Tools.HorizontalAngle(m_pRealFaceForward), 0.0f);
		}

	#endregion

	#region IMove

		/// <summary>
		/// Velocity comes from the displacement since the last call, divided by
		/// CoreManager.deltaTime. For example, 0.05 units over 0.02 s gives 2.5. Zeroing local y
		/// makes m_pSpeed horizontal only.
		/// </summary>
		protected virtual void UpdateMove()
		{
			// Get velocity.
			m_pVelocity			= ( m_pTransform.position - m_pLastPosition ) / CoreManager.deltaTime;
			m_pLocalVelocity	= m_pTransform.InverseTransformDirection( m_pVelocity );
			m_pLocalVelocity.y	= 0.0f;
			m_pSpeed			= m_pLocalVelocity.magnitude;
			m_pLastPosition		= m_pTransform.position;

			if( isDead )
			{
				return;
			}

			UpdateTimers();

			// Scale movement
			float speed = m_pRunWeight * chrInfo.runSpeed + m_pWalkWeight * chrInfo.walkSpeed;

			if( m_pCharacterController.enabled )
			{
				Vector3 movement = Vector3.zero;

				if( m_pMoveDirection != Vector3.zero )
				{
					movement = m_pMoveDirection;

					// Normalize and multiply by deltaTime and speed
					movement	= movement.normalized * Time.fixedDeltaTime * speed;
				}
				
				// Gravity is added as a displacement of gravity × step each call rather than
				// accumulated as a velocity, so the downward push stays constant.
				movement += Physics.gravity * Time.fixedDeltaTime; 
				movement += new Vector3(0.0f, 0.000001f, 0.0f) * CoreManager.fixedDeltaTime; 

				m_pCharacterController.Move(movement);
			}
			else
			if( m_pCollider.enabled )
			{
				// Rigidbody path. The gap between the wanted and current velocity is applied as
				// acceleration scaled by 50. The vertical part is dropped when rigidbody gravity
				// is on, so gravity alone governs y.
				Vector3 wantedVelocity	= m_pMoveDirection * speed;
				Vector3 velocityChange	= wantedVelocity - m_pRigidbody.velocity;
				if( m_pRigidbody.useGravity )
				{
					velocityChange.y = 0;
				}
				m_pRigidbody.AddForce( velocityChange * 50, ForceMode.Acceleration );	
			}
		}

	#endregion

	#region Animations
		
		/// <summary>
		/// The run-weight target is 1 only when moving as Run faster than walkSpeed, and 0
		/// otherwise; InverseLerp over 0..1 leaves 0 and 1 unchanged. At 60 fps the factor is 0.1,
		/// so the weight closes 10% of the gap each frame.
		/// </summary>
		protected override void UpdateAnimation()
		{
			// Weights
			m_pRunWeight = Mathf.Lerp(m_pRunWeight, Mathf.InverseLerp(0.0f, 1.0f, (m_pMovementType == MovementType.Run && m_pSpeed > chrInfo.walkSpeed) ? 1.0f : 0.0f), CoreManager.deltaTime * C_WEIGHT_RUN_LERP_SPEED);
			if( m_pRunWeight < C_WEIGHT_LERP_MIN )
			{
				m_pRunWeight = 0.0f;								
			}
			else
			if( m_pRunWeight > C_WEIGHT_LERP_MAX )
			{
				m_pRunWeight = 1.0f;
			}

			m_pWalkWeight = Mathf.Clamp01(1.0f - m_pRunWeight);

			if( m_animator != null && m_animator.enabled )
			{
				m_animator.SetBool(AT_DEAD, isDead);
				m_animator.SetBool(AT_MOVING, isMoving);

				m_animator.SetLayerWeight(0, m_pWalkWeight);
				m_animator.SetLayerWeight(AL_RUN, m_pRunWeight);
				// The attack layer is fully on during an attack and fully off otherwise, with no
				// blending.
				m_animator.SetLayerWeight(AL_ATTACK, isInAttack ? 1.0f : 0.0f);
			}

			base.UpdateAnimation();
		}

	#endregion

	#region Attack
		
		#region Ranged attack

		/// <summary>
		/// The base enemy has no ranged attack and reports failure. Gaunt overrides this method.
		/// </summary>
		protected virtual bool RangedAttack( BaseObject target )
		{
			return false;
		}
		
		#endregion

		#region Melee attack

		/// <summary>
		/// Uses the melee layer mask from Consts for the hit test.
		/// </summary>
		protected virtual bool MeleeAttack( Transform hand, BaseObject target )
			{ return MeleeAttack(hand, Consts.LM_AI_MELEE, target); }
		
		#endregion

		/// <summary>
		/// Every type except RangedNotInterruptible plays the "melee_1" state.
		/// </summary>
		protected virtual void PlayAttackAnimation()
		{
			switch( m_pAttackType )
			{
				default:
				case AttackType.Melee:
				case AttackType.MeleeWeapon:
				case AttackType.RangedInterruptible:
				{
					m_animator.Play("melee_1", AL_ATTACK);
					break;
				}
				case AttackType.RangedNotInterruptible:
				{
					m_animator.Play(AT_RANGED_ATTACK, AL_ATTACK);
					break;
				}
			}
		}

		/// <summary>
		/// Refused during a non-attack action or an uninterruptible attack. Only Melee and
		/// RangedNotInterruptible pass the type check, so other types are ignored.
		/// m_pLastActionTime feeds the cooldown in UpdateMeleeAttack.
		/// </summary>
		protected virtual void Attack( AttackType type, BaseObject target )
		{
			if( isInNotAttackAction || ( isInAttack && !isInterruptibleAttack ) )
			{
				return;
			}
			
			if( type != AttackType.Melee &&
				type != AttackType.RangedNotInterruptible )
			{
				return;
			}

			m_pAttack		= true;
			m_pAttackType	= type;
			m_pAction		= ActionType.Attack;
			SetActionTarget(target);

			PlayAttackAnimation();

			m_pLastActionTime = CoreManager.time;
		}
		
		protected void FrameReset()
		{
			m_pAttack = false;
		}

		#region Animation events

		/// <summary>
		/// Animation event. For melee attacks, i must be a valid index into m_handsPivots. Both
		/// branches strike m_pActionTarget, which Attack set through SetActionTarget.
		/// </summary>
		private void OnAttack( int i )
		{
		   if( m_pAttackType == AttackType.Melee || m_pAttackType == AttackType.MeleeWeapon) 
		   {
			    MeleeAttack(m_handsPivots[i], m_pActionTarget);
		   }
			else
			if( m_pAttackType == AttackType.RangedNotInterruptible ||
				m_pAttackType == AttackType.RangedInterruptible )
		   {
			    RangedAttack(m_pActionTarget);
		   }
		}
			
		private void OnAttackFinish( int i )
		{
		}

		#endregion

	#endregion

	#region IHitable

		/// <summary>
		/// While the enemy is alive, a hit from a sender other than the current target drops the
		/// target and seeks toward the sender's position. The decal splat happens in every case,
		/// even when dead.
		/// </summary>
		public override void OnHit( HitData hit )
		{
			base.OnHit(hit);

			if( !chrData.isDying && !isDead && hit.sender != null && !m_pTarget.IsSameTarget(hit.sender) )
			{
				ResetTarget();
				ActivateState(hit.sender.position, FSMStateType.Seek);
			}

			DecalManager.Splat(this, hit);
		}

	#endregion

	#region Noise

		public override void OnNoise( NoiseData noise )
		{
			// A repeat from the same source that is already tracked is ignored.
			if( noise.type == NoiseType.Source && m_pNoiseTarget.type == NoiseType.Source && m_pNoiseTarget.source == noise.source )
			{
				return;
			}

			// A new noise is taken only when there is no valid noise target or it is closer to
			// center than the current one.
			if( !m_pNoiseTarget.isValid ||
				( m_pNoiseTarget.isValid && noise.Distance(center) < m_pNoiseTarget.Distance(center) ) )
			{
				// Passive states, or Follow without a target, switch to SeekNoise. In SeekNoise
				// the target is just retargeted. Attack, PathObstacle and Dead states ignore the
				// noise.
				if(	m_pActiveState == FSMStateType.Idle ||
					m_pActiveState == FSMStateType.Walk ||
					m_pActiveState == FSMStateType.Init ||
					m_pActiveState == FSMStateType.Seek ||
					( m_pActiveState == FSMStateType.Follow && !m_pTarget.hasTarget ))
				{
					m_pNoiseTarget = noise;
					ActivateState( m_pNoiseTarget.CreateTarget(), FSMStateType.SeekNoise );
				}
				else
				if( m_pActiveState == FSMStateType.SeekNoise )
				{
					m_pNoiseTarget = noise;
					SetTarget( m_pNoiseTarget.CreateTarget() );
				}
			}
		}

	#endregion

	#endregion


	#region FSM

		#region Base

		/// <summary>
		/// Only Init is handled here, by moving straight to Idle. Every other state is driven by
		/// its coroutine.
		/// </summary>
		protected override void UpdateFSM()
		{
		    switch( m_pActiveState )
			{
				case FSMStateType.Init:
				{
					ActivateState(FSMStateType.Idle);	
					break;
				}
			}
		}
		
		#endregion
		
		#region Noise

		/// <summary>
		/// The nearest source not in m_pIgnoredNoiseSources goes through OnNoise, so all of
		/// OnNoise's filters still apply.
		/// </summary>
		public override void UpdateNoiseSearch()
		{
			NoiseData maxNoiseSource = new NoiseData();
			if( NoiseManager.TryGetNearNoiseSource(center, m_pIgnoredNoiseSources, out maxNoiseSource) )
			{
				OnNoise(maxNoiseSource);
			}
		}
		
		#endregion
		
		#region States

			#region Path obstacle

			/// <summary>
			/// Approaches the closest point on the obstacle's bounds until within melee range, and
			/// then attacks it. When the obstacle is gone or dead, it returns to Follow if the
			/// target is still valid and to Idle if not.
			/// </summary>
			protected override IEnumerator UpdatePathObstacle()
			{
				// Set movement.
				yield return null;
			
				// Search timer.
				UpdatableTimer notMoveTimer	= new UpdatableTimer(Mathf.Infinity);

				while( true )
				{
					// Movement.
					m_pMoveDirection = Vector3.zero;

					if( m_pPathObstacleTarget == null ||
						m_pPathObstacleTarget.isDead )
					{
						if( m_pTarget.isValid )
						{
							ActivateState(FSMStateType.Follow);
						}
						else
						{
							ActivateState(FSMStateType.Idle);
						}
						
						ResetPathObstacleTarget();

						yield break;
					}

					if( !isInAttack )
					{
						float dist = ObjectTools.Distance(m_pPathObstacleTarget, this);
						if( dist > chrData.meleeAttackRange )
						{
							// Aims at the closest point on the bounds rather than the centre, so
							// large obstacles are reached at their surface.
							m_pMoveDirection = Tools.HorizontalNormalize(m_pPathObstacleTarget.boundsCollider.ClosestPointOnBounds(center) - center);
						}
							
						if( ObjectTools.Distance(m_pPathObstacleTarget, this) <= chrData.meleeAttackRange )
						{
							Attack(AttackType.Melee, m_pPathObstacleTarget);
						}

						UpdatePath();
					}
					else
					{
						// During an attack the enemy stands still and only keeps facing the
						// obstacle.
						m_pFaceDirection = Tools.HorizontalNormalize( m_pPathObstacleTarget.position - position );
					}

					yield return null;
				}
			}

			#endregion

			#region Idle

			/// <summary>
			/// Waits one interval drawn by Tools.RandomRangeDeviation(6, 9, 1), unless a target is
			/// captured first. Each time timer.Update reports the interval done, with a fresh
			/// random length passed in, there is a 40% chance to start Walk. That is about 2.5
			/// intervals on average.
			/// </summary>
			protected override IEnumerator UpdateIdle()
			{
				// Set movement.
				yield return null;
			
				UpdatableTimer timer = new UpdatableTimer(Tools.RandomRangeDeviation(6.0f, 9.0f, 1.0f));

				while(true)
				{
					// Movement.
					m_pMoveDirection = Vector3.zero;

					if( !m_pTarget.hasTarget )
					{
						TargetData td = TryCaptureTarget();
						if( td.hasTarget )
						{
							ActivateState(td, FSMStateType.Follow);

							yield break;
						}
					}

					if( !timer.Update(true, Tools.RandomRangeDeviation(6.0f, 9.0f, 1.0f)) )
					{
						yield return null;
						continue;
					}

					if( Probability.Occurrence(0.4f) )
					{
						ActivateState(FSMStateType.Walk);

						yield break;
					}
				
					yield return null;
				}
			}
			
			#endregion

			#region Dead

			/// <summary>
			/// The dead state keeps a coroutine alive that does nothing each frame.
			/// </summary>
			protected override IEnumerator UpdateDead()
			{
				// Set movement.
				yield return null;
			
				while(true)
				{
					// Do nothing.

					yield return null;
				}
			}

			#endregion

			#region Sleep

			/// <summary>
			/// Sleep is not supported here. After one frame the FSM goes to None.
			/// </summary>
			protected override IEnumerator UpdateSleep()
			{
				// Set movement.
				yield return null;
			
				// Do nothing
				ActivateState(FSMStateType.None);

				yield break;
			}
			
			#endregion

			#region Patrol

			/// <summary>
			/// Patrol is not supported here and falls through to None.
			/// </summary>
			protected override IEnumerator UpdatePatrol()
			{
				// Set movement.
				yield return null;
			
				// Do nothing
				ActivateState(FSMStateType.None);

				yield break;
			}
			
			#endregion
			
			#region Defend

			/// <summary>
			/// Defend is not supported here and falls through to None.
			/// </summary>
			protected override IEnumerator UpdateDefend()
			{
				// Set movement.
				yield return null;
			
				// Do nothing
				ActivateState(FSMStateType.None);

				yield break;
			}
			
			#endregion
		
			#region Follow

			/// <summary>
			/// Stands still while an action runs or a path search has no valid path yet.
			/// notMoveTimer has infinite length, so only its accumulated duration matters: it grows
			/// while speed is below minSpeedThreshold and resets on movement. Once it exceeds 5.0
			/// the target is dropped.
			/// </summary>
			protected override IEnumerator UpdateFollow()
			{
				// Set movement.
				yield return null;
			
				// Search timer.
				UpdatableTimer notMoveTimer	= new UpdatableTimer(Mathf.Infinity);

				while( true )
				{
					// Check if in action.
					while( isInAction || ( !m_pPathController.isValid && m_pPathController.isSearching ) )
					{
						m_pMoveDirection = Vector3.zero;
						
						yield return null;
					}

					// Update timer.
					if( m_pSpeed < chrInfo.minSpeedThreshold )
					{
						notMoveTimer.Update();
					}
					else
					{
						notMoveTimer.Reset();
					}

					// Try get near target.
					if( m_pTarget.hasTarget && ObjectTools.Distance(m_pTarget.target, this) <= chrData.meleeAttackRange )
					{
						m_pMoveDirection = Vector3.zero;

						SetAttackTarget(m_pTarget.target);
						ActivateState(FSMStateType.MeleeAttack);

						yield break;
					}

					// If target not valid or no movement then go to idle.
					if( !m_pTarget.isValid ||
						( notMoveTimer.duration > 5.0f ) )
					{
						ResetTarget(FSMStateType.Idle);
						yield break;
					}

					// Check visible target.
					if( !CheckVisibleTarget(m_pTarget) )
					{
						ActivateState(m_pTarget.position, FSMStateType.Seek);
						yield break;
					}
					
					// Path check obstacle.
					Line currentPath = m_pPathController.isValid ? m_pPathController.currentPathSegment : new Line(position, m_pTarget.position);
					// The obstacle is tested along the current path segment, or along a straight
					// line to the target when there is no path. Only hittable Entities divert to
					// PathObstacle; anything else is walked into.
					BaseEntity obstacle = ChrTools.GetMovementObstacle(this, currentPath);
					if( obstacle != null )
					{
						Entity entity = obstacle as Entity;
						if( entity != null && entity.canHit )
						{
							SetPathObstacleTarget(entity);
							ActivateState(FSMStateType.PathObstacle);
							yield break;
						}
					}

					// If path is valid change direction to path target direction.
					m_pMoveDirection	= m_pPathController.isValid ? m_pPathController.targetDirection : Tools.HorizontalNormalize(m_pTarget.position - position);
					if( m_pMoveDirection != Vector3.zero )
					{
						m_pFaceDirection = m_pMoveDirection;
					}

					UpdatePath();
				
					yield return null;
				}
			}

			#endregion

			#region Seek noise

			/// <summary>
			/// Like Seek, but it updates the stuck timer before waiting out actions and also
			/// handles the noise source. Arrival means having no path and being within 1 unit
			/// horizontally.
			/// </summary>
			protected override IEnumerator UpdateSeekNoise()
			{
				// Set movement.
				yield return null;
			
				// Search timer.
				UpdatableTimer notMoveTimer	= new UpdatableTimer(Mathf.Infinity);

				while( true )
				{
					if( !m_pTarget.hasTarget )
					{
						TargetData td = TryCaptureTarget();
						if( td.hasTarget )
						{
							ActivateState(td, FSMStateType.Follow);

							yield break;
						}
					}

					if( m_pSpeed < chrInfo.minSpeedThreshold )
					{
						notMoveTimer.Update();
					}
					else
					{
						notMoveTimer.Reset();
					}
					
					// Check if in action.
					while( isInAction || ( !m_pPathController.isValid && m_pPathController.isSearching ) )
					{
						m_pMoveDirection = Vector3.zero;
						
						yield return null;
					}

					if( ( !m_pPathController.isValid && Vector3.Distance(Tools.HorizontalPosition(m_pTarget.position), Tools.HorizontalPosition(position)) < 1.0f ) ||
						( !m_pTarget.isValid || notMoveTimer.duration > 5.0f ) )
					{
						ResetTarget(FSMStateType.Idle);
						
						yield break;
					}
					
					// Path check obstacle.
					Line currentPath = m_pPathController.isValid ? m_pPathController.currentPathSegment : new Line(position, m_pTarget.position);
					BaseEntity obstacle = ChrTools.GetMovementObstacle(this, currentPath);
					if( obstacle != null )
					{
						Entity entity = obstacle as Entity;
						if( entity != null && entity.canHit )
						{
							SetPathObstacleTarget(entity);
							ActivateState(FSMStateType.PathObstacle);
							yield break;
						}
					}


					// Noise source can be other chr.
					if( m_pNoiseTarget.type == NoiseType.Source &&
						( m_pNoiseTarget.source as Chr == null ) &&
						ObjectTools.SimpleVisibleCheck(this, m_pNoiseTarget.source as Entity, Consts.LM_AI_VISIBLE_OBSTACLES) )
					{
						ManageIgnoredNoiseSource(m_pNoiseTarget.source);

						SetTarget( m_pNoiseTarget.position );
						m_pNoiseTarget = NoiseData.none;
					}

					// Update target noise.
					if( m_pNoiseTarget.type == NoiseType.Source )
					{
						// Noise changed by loud.
						float dist = Vector3.Distance(m_pNoiseTarget.position, center);
						// A source farther than 50 units from center, or beyond the noise's own
						// distance value, is likewise turned into a fixed position target.
						if( dist > 50.0f ||
							dist > m_pNoiseTarget.distance )
						{
							SetTarget( m_pNoiseTarget.position );
							m_pNoiseTarget = NoiseData.none;
						}
					}

					// If path is valid change direction to path target direction.
					m_pMoveDirection	= m_pPathController.isValid ? m_pPathController.targetDirection : Tools.HorizontalNormalize(m_pTarget.position - position);
					if( m_pMoveDirection != Vector3.zero )
					{
						m_pFaceDirection = m_pMoveDirection;
					}

					UpdatePath();

					yield return null;
				}
			}

			#endregion

			#region Seek

			/// <summary>
			/// Walks to a remembered position, switching to Follow if a target is captured on the
			/// way. It gives up at arrival (no path, within 1 unit), on an invalid target, or after
			/// being stuck past 5.0.
			/// </summary>
			protected override IEnumerator UpdateSeek()
			{
				// Set movement.
				yield return null;
			
				// Search timer.
				UpdatableTimer notMoveTimer	= new UpdatableTimer(Mathf.Infinity);

				while( true )
				{
					if( !m_pTarget.hasTarget )
					{
						TargetData td = TryCaptureTarget();
						if( td.hasTarget )
						{
							ActivateState(td, FSMStateType.Follow);

							yield break;
						}
					}

					// Check if in action.
					while( isInAction || ( !m_pPathController.isValid && m_pPathController.isSearching ) )
					{
						m_pMoveDirection = Vector3.zero;
						
						yield return null;
					}

					// Update timer.
					if( m_pSpeed < chrInfo.minSpeedThreshold )
					{
						notMoveTimer.Update();
					}
					else
					{
						notMoveTimer.Reset();
					}
					
					if( ( !m_pPathController.isValid && Vector3.Distance(Tools.HorizontalPosition(m_pTarget.position), Tools.HorizontalPosition(position)) < 1.0f ) ||
						( !m_pTarget.isValid || notMoveTimer.duration > 5.0f ) )
					{
						ResetTarget(FSMStateType.Idle);
						
						yield break;
					}
					
					// Path check obstacle.
					Line currentPath = m_pPathController.isValid ? m_pPathController.currentPathSegment : new Line(position, m_pTarget.position);
					BaseEntity obstacle = ChrTools.GetMovementObstacle(this, currentPath);
					if( obstacle != null )
					{
						Entity entity = obstacle as Entity;
						if( entity != null && entity.canHit )
						{
							SetPathObstacleTarget(entity);
							ActivateState(FSMStateType.PathObstacle);
							yield break;
						}
					}
				

					// If path is valid change direction to path target direction.
					m_pMoveDirection	= m_pPathController.isValid ? m_pPathController.targetDirection : Tools.HorizontalNormalize(m_pTarget.position - position);
					if( m_pMoveDirection != Vector3.zero )
					{
						m_pFaceDirection = m_pMoveDirection;
					}

					UpdatePath();

					yield return null;
				}
			}

			#endregion

			#region Walk

			protected override IEnumerator UpdateWalk()
			{
				// Set movement.
				yield return null;
			
				// Search timer.
				UpdatableTimer notMoveTimer	= new UpdatableTimer(Mathf.Infinity);
					
				// Search position.
				Vector3 pos, dir;
				// Picks a random destination 2 to 8 units away, faces the returned direction and
				// waits one frame before walking.
				ChrTools.GetRandomMovePosition(this, Random.Range(2.0f, 8.0f), out pos, out dir);
				m_pFaceDirection = dir;
				m_pMoveDirection = Vector3.zero;
				SetTarget(pos);
				yield return null;

				while(true)
				{
					if( !m_pTarget.hasTarget )
					{
						TargetData td = TryCaptureTarget();
						if( td.hasTarget )
						{
							ActivateState(td, FSMStateType.Follow);

							yield break;
						}
					}

					while( isInAction || ( !m_pPathController.isValid && m_pPathController.isSearching ) )
					{
						m_pMoveDirection = Vector3.zero;
						
						yield return null;
					}

					if( m_pSpeed < chrInfo.minSpeedThreshold )
					{
						notMoveTimer.Update();
					}
					else
					{
						notMoveTimer.Reset();
					}
				
					if( ( !m_pPathController.isValid && Vector3.Distance(Tools.HorizontalPosition(m_pTarget.position), Tools.HorizontalPosition(position)) < 1.0f ) ||
						( !m_pTarget.isValid || notMoveTimer.duration > 5.0f ) )
					{
						ResetTarget(FSMStateType.Idle);
						
						yield break;
					}

					// Path check.
					m_pMoveDirection = m_pPathController.targetDirection;
					if( m_pMoveDirection != Vector3.zero )
					{
						m_pFaceDirection = m_pMoveDirection;
					}
				
					yield return null;
				}
			}

			#endregion

			#region Ranged attack

			/// <summary>
			/// The base enemy has no ranged attack state and drops to None.
			/// </summary>
			protected override IEnumerator UpdateRangedAttack()
			{
				yield return null;

				ActivateState(FSMStateType.None);

				yield break;
			}

			#endregion

			#region Melee attack

			/// <summary>
			/// Waits out any running attack, then leaves on an invalid target (Idle), loss of sight
			/// (Seek), or a dead or non-character target (Idle). Otherwise it faces the target and
			/// attacks at most once every 2 seconds after the last action.
			/// </summary>
			protected override IEnumerator UpdateMeleeAttack()
			{
				yield return null;

				while(true)
				{
					m_pMoveDirection = Vector3.zero;

					if( isInAttack )
					{
						yield return null;
						continue;
					}

					// Update target position.
					if( !m_pTarget.isValid )
					{
						ResetTarget(FSMStateType.Idle);
						yield break;
					}

					if( !CheckVisibleTarget(m_pTarget) )
					{
						ActivateState(m_pTarget.position, FSMStateType.Seek);
						yield break;
					}

					if( !isInAttack )
					{
						float dist = ObjectTools.Distance(m_pTarget.target, this);
						// The extra 0.25 adds hysteresis. With meleeAttackRange 1.5, Follow enters
						// this state at ≤ 1.5 but it leaves only beyond 1.75, so small jitters do
						// not flip states.
						if( dist > ( chrData.meleeAttackRange + 0.25f ) )
						{
							ActivateState(FSMStateType.Follow);
							yield break;
						}
					}

					Chr chr = m_pTarget.chr;
					if( chr == null ||
						chr.isDead )
					{
						ResetTarget(FSMStateType.Idle);
						yield break;
					}
					
					m_pFaceDirection = Tools.HorizontalNormalize(m_pTarget.position - position);

					// Try attack.
					if( !isInAttack )
					{
						if( m_pLastActionTime < ( CoreManager.time - 2.0f ) )
						{
							Attack(AttackType.Melee, m_pAttackTarget);
						}
					}


					yield return null;
				}
			}

			#endregion

		#endregion

	#endregion
		
	#region Properties

		public override int type { get { return (int)EntityType.Enemy; } }

		/// <summary>
		/// The as-cast yields null when entityData is not EnemyData, and enemyInfo then
		/// dereferences that null.
		/// </summary>
		public EnemyData enemyData { get { return entityData as EnemyData; } }
		public EnemyInfo enemyInfo { get { return enemyData.enemyInfo; } }

	#endregion
}

}
