/*
 * Specializes Enemy into a melee creature that can also spit. Spawn loads its sounds. Each
 * UpdateFSM call has a small random chance to reset the number of spit attempts, and bullet hits
 * raise that chance. Follow switches to RangedAttack while attempts remain and the target is
 * visible within the ranged band, and each RangedAttack spawns a bullet and spends one attempt.
 * Idle is shorter and more restless than the base version, and idle and footstep sounds are
 * throttled.
 */
namespace alrato
{

using UnityEngine;
using System.Collections;


[AddComponentMenu("CyroZo/Enemy/Gaunt")]
public class Gaunt : Enemy
{
	#region Private data

		/// <summary>
		/// Flips on every leg-1 footstep, so only every other one plays a sound.
		/// </summary>
		private bool m_pCoupleSteps	= true;

		/// <summary>
		/// Remaining spits. Random.Range(0, 5) on ints gives 0 to 4, so a reset can also remove
		/// every attempt.
		/// </summary>
		private int m_pSpitAttempts;
		/// <summary>
		/// Bonus added to the per-frame spit-reset chance. It is capped at 0.04, and nothing here
		/// lowers it.
		/// </summary>
		private float m_pAggressiveSpitChance;
		
	#endregion

	#region Sound data

		private float m_pNextIdleSoundTime;

		private AudioItemInfo m_pSpitSound;
		
	#endregion

	#region Methods

	#region Base
	
		public override void Spawn( BaseEntityData data )
		{
			base.Spawn( data );

			m_pMelee1Sound	= InfoManager.GetEnemyAudioInfo("gaunt_melee");
			m_pSpitSound	= InfoManager.GetEnemyAudioInfo("gaunt_spit");

			m_pDeathSound	= InfoManager.GetEnemyAudioInfo("gaunt_death");
			m_pIdleSound	= InfoManager.GetEnemyAudioInfo("gaunt_idle");
			m_pWalkSound	= InfoManager.GetEnemyAudioInfo("gaunt_walk");
			m_pWalkRoarSound= InfoManager.GetEnemyAudioInfo("gaunt_walk_roar");
		}

	#endregion

	#region Attack

		protected override void PlayAttackAnimation()
		{
			switch( m_pAttackType )
			{
				default:
				case AttackType.Melee:
				case AttackType.MeleeWeapon:
				case AttackType.RangedInterruptible:
				{
					m_animator.Play("melee_1", AL_ATTACK);

					AudioManager.PlayEffect(m_actionAudioSource, m_pMelee1Sound);

					break;
				}
				case AttackType.RangedNotInterruptible:
				{
					m_animator.Play(AT_RANGED_ATTACK, AL_ATTACK);

					AudioManager.PlayEffect(m_actionAudioSource, m_pSpitSound);

					break;
				}
			}
		}

	#endregion
	
	#region FSM

		protected override void UpdateFSM()
		{
			base.UpdateFSM();

			// The base chance is 0.0005 to 0.001 per call, which at 60 fps is roughly one reset
			// every 20 to 30 seconds. At the 0.04 cap it happens about 2 to 3 times a second.
			if( Probability.Occurrence(Random.Range(0.0005f, 0.0010f) + m_pAggressiveSpitChance) )
			{
				m_pSpitAttempts = Random.Range(0, 5);
			}
		}

	#endregion

	#region Audio

		protected override void UpdateAudio()
		{
			base.UpdateAudio();

			// Plays only in Idle, only after m_pNextIdleSoundTime, and then with an 8% chance per
			// call. The sound plays at the body's center.
			if( m_pActiveState == FSMStateType.Idle )
			{
				if( m_pIdleSound != null )
				{
					if( m_pNextIdleSoundTime < CoreManager.time )
					{
						if( Probability.Occurrence(0.08f) )
						{
							m_pNextIdleSoundTime = CoreManager.time + Tools.RandomRangeDeviation(3.5f, 7.5f, 1.0f);
							AudioManager.PlayEffect(m_pIdleSound, center);
						}
					}
				}
			}
		}

	#endregion
	
	#region IHitable

		public override void OnHit( HitData hit )
		{
			base.OnHit(hit);

			if( hit.bulletData != null )
			{
				// Each bullet hit adds 0.0075. Five hits give 0.0375, and the sixth reaches the
				// 0.04 cap.
				m_pAggressiveSpitChance = Mathf.Clamp(m_pAggressiveSpitChance + 0.0075f, 0.0f, 0.04f);
			}
		}

	#endregion

	#region IAnimationEvents

		public override void OnFootStep( int leg )
		{
			if( leg == 1 )
			{
				if( m_pCoupleSteps )
				{
					// While following, 80% of the played steps use the roar variant.
					AudioItemInfo sound = ( m_pActiveState == FSMStateType.Follow && Probability.Occurrence(0.8f) ) ? m_pWalkRoarSound : m_pWalkSound;
				 	AudioManager.PlayFootStep(m_footStepsAudioSource, sound);
				}
				m_pCoupleSteps = !m_pCoupleSteps;
			}
		}
		
	#endregion

	#endregion

	#region States
		
		#region Idle

		protected override IEnumerator UpdateIdle()
		{
			// Set movement.
			yield return null;
		
			// Same flow as the base Idle, but with a 3 to 5 second interval and a 70% chance to
			// start walking.
			UpdatableTimer timer = new UpdatableTimer(Tools.RandomRangeDeviation(3.0f, 5.0f, 1.0f));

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

				if( !timer.Update(true, Tools.RandomRangeDeviation(3.0f, 5.0f, 1.0f)) )
				{
					yield return null;
					continue;
				}

				if( Probability.Occurrence(0.7f) )
				{
					ActivateState(FSMStateType.Walk);

					yield break;
				}
			
				yield return null;
			}
		}
		
		#endregion

		#region Ranged attack

		/// <summary>
		/// Stands still, waits out the current spit, and then leaves the state: with no attack
		/// target, no attempts left, loss of sight, a dead target, distance beyond
		/// rangedAttackRange + 0.25, or a 5% random bail each frame. Otherwise it requests another
		/// spit.
		/// </summary>
		protected override IEnumerator UpdateRangedAttack()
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

				if( m_pAttackTarget == null )
				{
					if( m_pTarget.isValid )
					{
						ActivateState(FSMStateType.Follow);
					}
					else
					{
						ResetTarget(FSMStateType.Idle);
					}

					yield break;
				}

				if( m_pSpitAttempts <= 0 )
				{
					ActivateState(FSMStateType.Follow);
					yield break;
				}

				if( !CheckVisibleTarget(m_pTarget) )
				{
					ActivateState(m_pTarget.position, FSMStateType.Seek);
					yield break;
				}

				Chr chr = m_pTarget.chr;
				if( chr == null ||
					chr.isDead )
				{
					ResetTarget(FSMStateType.Idle);
					yield break;
				}
				
				m_pFaceDirection = Tools.HorizontalNormalize(m_pTarget.position - position);

				if( !isInAttack )
				{
					float dist = ObjectTools.Distance(m_pTarget.target, this);
					if( dist > ( chrData.rangedAttackRange + 0.25f ) )
					{
						ActivateState(FSMStateType.Follow);
						yield break;
					}

					if( Probability.Occurrence(0.05f) )
					{
						ActivateState(FSMStateType.Follow);
						yield break;
					}

					// Try attack.
					Attack(AttackType.RangedNotInterruptible, m_pAttackTarget);
				}


				yield return null;
			}
		}

		/// <summary>
		/// Aims at the target when there is one, and otherwise fires along the face direction. An
		/// attempt is spent even when CreateBulletData returns null, the count never goes below 0,
		/// and the method always reports success.
		/// </summary>
		protected override bool RangedAttack( BaseObject target )
		{
			BulletData bullet = chrData.CreateBulletData(null);
			if( bullet != null )
			{
				if( target != null )
				{
					alrato.Bullet.Spawn(bullet, new TargetData(target), this, m_barrel.position);
				}
				else
				{
					TargetData td = new TargetData();
					td.SetDirectionTarget(faceDirectionForward);
					alrato.Bullet.Spawn(bullet, td, this, m_barrel.position);
				}
			}

			m_pSpitAttempts--;
			if( m_pSpitAttempts < 0 )
			{
				m_pSpitAttempts = 0;
			}
			
			return true;
		}

		#endregion
		
		#region Follow
		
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

				// Visibility is checked once per frame and shared by the spit check and the Seek
				// fallback.
				bool targetIsVisible = CheckVisibleTarget(m_pTarget);

				// Try get near target.
				if( m_pTarget.hasTarget )
				{
					float dist = ObjectTools.Distance(m_pTarget.target, this);

					// Melee range wins first. A spit needs attempts left, a distance between
					// rangedAttackRangeMin and rangedAttackRange, and a visible target.
					if( dist <= chrData.meleeAttackRange )
					{
						m_pMoveDirection = Vector3.zero;

						SetAttackTarget(m_pTarget.target);
						ActivateState(FSMStateType.MeleeAttack);

						yield break;
					}
					else
					if( m_pSpitAttempts > 0 && dist <= chrData.rangedAttackRange && dist >= chrData.rangedAttackRangeMin && targetIsVisible )
					{
						m_pMoveDirection = Vector3.zero;

						SetAttackTarget(m_pTarget.target);
						ActivateState(FSMStateType.RangedAttack);

						yield break;
					}
				}

				// If target not valid or no movement then go to idle.
				if( !m_pTarget.isValid ||
					( notMoveTimer.duration > 5.0f ) )
				{
					ResetTarget(FSMStateType.Idle);
					yield break;
				}

				if( !targetIsVisible )
				{
					ActivateState(m_pTarget.position, FSMStateType.Seek);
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
	
	#endregion

	#region Properties
		
		public override int subType { get { return (int)EntitySubType.Gaunt; } }

		/// <summary>
		/// The as-cast is null when entityData is not GauntData.
		/// </summary>
		public GauntData gauntData { get { return entityData as GauntData; } }

	#endregion
}

}
