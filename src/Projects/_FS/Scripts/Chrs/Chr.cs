/*
 * Holds the state and behavior shared by all characters on top of Entity. This covers health and
 * death through chrData, facing and movement fields, vision and noise values scaled by weather,
 * and the current target. The target is kept together with a link to the targeted object. Awake
 * picks the standing bounds collider, and Spawn sets facing from the transform. Subclasses drive
 * per-frame work through UpdateData, UpdateTimers and UpdateAudio. Death runs through Die and then
 * OnDie, which clears the target and emits ON_DIE. Melee attacks first look for a hittable entity
 * and otherwise push nearby rigidbodies.
 */
namespace alrato
{
    public abstract class Chr : Entity, IHidable
    {
        //===============================================================================
        // Consts
        //===============================================================================
        public const int ON_DIE = 100;

        //===============================================================================
        // Variable
        //===============================================================================

        public UnityEngine.Animator m_animator = null;

        /// <summary>
        /// Starts disabled in Awake. It is only enabled when passed to SetBoundsCollider.
        /// </summary>
        public UnityEngine.BoxCollider m_boundsCrouchCollider = null;

        public UnityEngine.AudioSource m_baseAudioSource = null;

        public UnityEngine.AudioSource m_actionAudioSource = null;

        public UnityEngine.AudioSource m_footStepsAudioSource = null;

        public System.Collections.Generic.List<UnityEngine.Transform> m_legsPivots = new System.Collections.Generic.List<UnityEngine.Transform>();

        public System.Collections.Generic.List<UnityEngine.Transform> m_handsPivots = new System.Collections.Generic.List<UnityEngine.Transform>();

        /// <summary>
        /// These ragdoll lists are null by default and must be assigned before EnableRagdoll runs.
        /// m_ragdollJointsRigidbody matches m_ragdollJoints by index.
        /// </summary>
        public System.Collections.Generic.List<UnityEngine.Rigidbody> m_ragdollBodies = null;

        public System.Collections.Generic.List<UnityEngine.Collider> m_ragdollColliders = null;

        public System.Collections.Generic.List<UnityEngine.CharacterJoint> m_ragdollJoints = null;

        public System.Collections.Generic.List<UnityEngine.Rigidbody> m_ragdollJointsRigidbody = null;

        public UnityEngine.Vector3 m_footPrintSize = new UnityEngine.Vector3(0.2f, 0.5f, 0.3f);

        //===============================================================================
        // Property
        //===============================================================================
        public ChrData chrData { get { return this.entityData as ChrData; } }

        public ChrInfo chrInfo { get { return this.chrData.chrInfo; } }

        public float health { get { return this.chrData.health; } }

        public float maxHealth { get { return this.chrData.maxHealth; } }

        public UnityEngine.AudioSource footStepAudioSource { get { return this.m_footStepsAudioSource; } }

        public UnityEngine.AudioSource actionAudioSource { get { return this.m_actionAudioSource; } }

        public override bool isDead { get { return this.chrData.isDead; } }

        public override bool canHit { get { return !this.isDead; } }

        public virtual bool isMoving { get { return this.m_pMovementType != MovementType.Idle; } }

        public MovementType movementType { get { return this.m_pMovementType; } }

        public virtual bool isHidden { get { return false; } }

        public virtual float hiddenLevel { get { return 0.0f; } }

        public float notMoveTime { get { return this.m_pNotMoveTimer.duration; } }

        public override bool canUse { get { return true; } }

        /// <summary>
        /// The vision and noise values each subtract a phase limit scaled by how far
        /// WeatherManager.vision is below 1, then pass the result through Tools.ClampNoneZero.
        /// Example: visionDistance 20, limit 10 and vision 0.3 give 20 - 10*0.7 = 13. With vision
        /// at 1 the limit has no effect.
        /// </summary>
        public virtual float visionDistance { get { return Tools.ClampNoneZero(this.chrData.visionDistance - this.chrData.phaseVisionDistanceLimit * (1.0f - WeatherManager.vision)); } }

        public virtual float visionAngle { get { return Tools.ClampNoneZero(this.chrData.visionAngle - this.chrData.phaseVisionAngleLimit * (1.0f - WeatherManager.vision)); } }

        public virtual float visionNearRadius { get { return Tools.ClampNoneZero(this.chrData.visionNearRadius - this.chrData.phaseVisionNearRadiusLimit * (1.0f - WeatherManager.vision)); } }

        public virtual UnityEngine.Vector3 moveNoise { get { return Tools.ClampNoneZero(this.chrData.moveNoise - this.chrData.phaseMoveNoiseLimit * (1.0f - WeatherManager.vision)); } }

        public UnityEngine.Vector3 faceDirectionForward { get { return this.m_pRealFaceForward; } }

        public UnityEngine.Vector3 faceDirectionRight { get { return this.m_pRealFaceRight; } }

        public System.Collections.Generic.List<UnityEngine.Transform> legs { get { return this.m_legsPivots; } }

        public UnityEngine.Vector3 footPrintSize { get { return this.m_footPrintSize; } }

        public virtual int money { get { return this.chrData.money; } }

        //===============================================================================
        // Variable
        //===============================================================================

        //---------------------------------------------
        // Protected
        //---------------------------------------------
        protected UnityEngine.CapsuleCollider m_pCapsuleCollider = null;

        protected UnityEngine.Vector3 m_pFaceDirection = UnityEngine.Vector3.zero;

        protected UnityEngine.Vector3 m_pMoveDirection = UnityEngine.Vector3.zero;

        protected UnityEngine.Vector3 m_pRealBodyDirection = UnityEngine.Vector3.zero;

        protected UnityEngine.Vector3 m_pRealFaceDirection = UnityEngine.Vector3.zero;

        protected UnityEngine.Vector3 m_pRealFaceForward = UnityEngine.Vector3.zero;

        protected UnityEngine.Vector3 m_pRealFaceRight = UnityEngine.Vector3.zero;

        protected MovementType m_pMovementType = MovementType.Idle;

        protected TargetData m_pTarget = TargetData.none;

        protected UnityEngine.Vector3 m_pVelocity = UnityEngine.Vector3.zero;

        protected UnityEngine.Vector3 m_pLocalVelocity = UnityEngine.Vector3.zero;

        protected UnityEngine.Vector3 m_pLastPosition = UnityEngine.Vector3.zero;

        protected float m_pSpeed = 0.0f;

        protected AudioItemInfo m_pSwingMeleeSound = null;

        protected AudioItemInfo m_pSwingUnarmedSound = null;

        /// <summary>
        /// Counts up in UpdateTimers while speed stays under chrInfo.minSpeedThreshold and is reset
        /// once the character moves. notMoveTime reads it.
        /// </summary>
        protected UpdatableTimer m_pNotMoveTimer = new UpdatableTimer(float.PositiveInfinity);

        private UnityEngine.AnimatorStateInfo m_pAnimStateInfo;

        //===============================================================================
        // MonoBehaviour API
        //===============================================================================

        protected Chr()
        {
        }

        protected override void Awake()
        {
            base.Awake();

            if (this.m_animator == null)
            {
                this.m_animator = this.GetComponent<UnityEngine.Animator>();
            }

            this.m_pCapsuleCollider = this.GetComponent<UnityEngine.CapsuleCollider>();

            // The general collider reference points at the CharacterController, not the capsule.
            this.m_pCollider = this.m_pCharacterController;

            // Both bounds colliders are disabled first so that, after SetBoundsCollider, only the
            // standing one is enabled.
            if (this.m_boundsCollider != null)
            {
                this.m_boundsCollider.enabled = false;
            }

            if (this.m_boundsCrouchCollider != null)
            {
                this.m_boundsCrouchCollider.enabled = false;
            }

            this.SetBoundsCollider(this.m_boundsCollider);
        }

        public override void Spawn(BaseEntityData data)
        {
            base.Spawn(data);

            // Stored facing and the previous position are set to the spawn transform, so per-frame
            // values start from where the character appears.
            this.m_pFaceDirection = this.m_pRealFaceDirection = this.m_pTransform.forward;

            this.m_pLastPosition = this.m_pTransform.position;
        }

        //===============================================================================
        // Functions
        //===============================================================================

        protected void SetBoundsCollider(UnityEngine.BoxCollider col)
        {
            if (this.m_pBoundsCollider != null)
            {
                this.m_pBoundsCollider.enabled = false;
                this.m_pBoundsCollider = null;
            }

            if (col != null)
            {
                this.m_pBoundsCollider = col;
                this.m_pBoundsCollider.enabled = true;
            }
        }

        /// <summary>
        /// Clears the target first, which releases its link, and then emits ON_DIE to listeners.
        /// </summary>
        public virtual void OnDie()
        {
            this.ResetTarget();

            this.EmitSignal(Chr.ON_DIE);
        }

        public virtual bool Die()
        {
            return this.chrData.Die();
        }

        public virtual void OnFootStep(int leg)
        {
            FootStepManager.FootStep(this, leg, false, true);
        }

        /// <summary>
        /// When any destroyed link is the current target, the target is set straight to none rather
        /// than going through SetTarget.
        /// </summary>
        public override void OnDestroyLinks(System.Collections.Generic.List<ILinkable> links)
        {
            base.OnDestroyLinks(links);

            {
                ILinkable o = null;

                for (int i = 0; i < links.Count; ++i)
                {
                    o = links[i];

                    if (this.m_pTarget.hasTarget && o == this.m_pTarget.target)
                    {
                        this.m_pTarget = TargetData.none;
                    }
                }
            }
        }

        /// <summary>
        /// Pushes any non-kinematic rigidbody the controller runs into. It sets the body's velocity
        /// to the horizontal move direction times chrInfo.pushBodyForce.
        /// </summary>
        protected virtual void OnControllerColliderHit(UnityEngine.ControllerColliderHit hit)
        {
            var rigidBody = hit.collider.attachedRigidbody;

            if (rigidBody == null || rigidBody.isKinematic)
            {
                return;
            }

            // A move direction with y below -0.3 means the character is moving down onto the body,
            // for example standing on it, so the body is not pushed.
            if (hit.moveDirection.y < -0.3f)
            {
                return;
            }

            var pushDir = new UnityEngine.Vector3(hit.moveDirection.x, 0, hit.moveDirection.z);

            rigidBody.velocity = pushDir * this.chrInfo.pushBodyForce;
        }

        protected virtual void ResetTarget()
        {
            this.SetTarget(TargetData.none);
        }

        /// <summary>
        /// Releases the link to the old target before replacing it, then links to the new one. Each
        /// target held therefore has exactly one link made through this method.
        /// </summary>
        protected virtual void SetTarget(TargetData target)
        {
            if (this.m_pTarget.hasTarget)
            {
                this.ReleaseLink(this.m_pTarget.target);
            }

            this.m_pTarget = target;

            if (this.m_pTarget.hasTarget)
            {
                Tools.CreateLink(this, this.m_pTarget.target);
            }
        }

        protected void SetTarget(UnityEngine.Vector3 pos)
        {
            this.SetTarget(new TargetData(pos));
        }

        protected void SetTarget(BaseObject obj)
        {
            this.SetTarget(new TargetData(obj));
        }

        // Ragdoll

        protected void EnableRagdoll()
        {
            this.m_animator.enabled = false;

            this.m_pCharacterController.enabled = false;

            if (this.m_pRigidbody != null)
            {
                this.m_pRigidbody.useGravity = false;
                this.m_pRigidbody.isKinematic = true;
            }

            if (this.m_pCapsuleCollider != null)
            {
                this.m_pCapsuleCollider.enabled = false;
            }

            this.m_pCharacterController.enabled = false;

            this.m_pCollider = this.m_pCharacterController;

            for (int i = 0; i < this.m_ragdollColliders.Count; ++i)
            {
                if (this.m_ragdollColliders[i].gameObject.layer != Consts.L_OBJECT)
                {
                    this.m_ragdollColliders[i].gameObject.layer = Consts.L_OBSTACLE;
                }

                this.m_ragdollColliders[i].enabled = true;
            }

            for (int i = 0; i < this.m_ragdollBodies.Count; ++i)
            {
                this.m_ragdollBodies[i].useGravity = true;

                this.m_ragdollBodies[i].isKinematic = false;
            }

            for (int i = 0; i < this.m_ragdollJoints.Count; ++i)
            {
                this.m_ragdollJoints[i].connectedBody = this.m_ragdollJointsRigidbody[i];
            }
        }

        // Attack

        protected virtual bool MeleeAttack(UnityEngine.Transform attackPivot, int layer, BaseObject target)
        {
            if (this.chrData.armedType == ArmedType.Melee && this.m_pSwingMeleeSound != null)
            {
                AudioManager.PlayEffect(this.m_pSwingMeleeSound, this.center);
            }
            else if (this.chrData.armedType == ArmedType.Unarmed && this.m_pSwingUnarmedSound != null)
            {
                AudioManager.PlayEffect(this.m_pSwingUnarmedSound, this.center);
            }

            var e = default(Entity);

            if (target != null)
            {
                e = target as Entity;

                HitObject<Entity> hitObj;

                if (e != null && !ChrTools.CanMeleeHit(this, attackPivot.position, e, Consts.LM_MELEE_OBSTACLES, out hitObj))
                {
                    e = null;
                }
            }

            if (e == null)
            {
                // Hit entity

                var hits = ChrTools.GetMeleeHits(
                    this,
                    attackPivot.position,
                    layer,
                    Consts.LM_MELEE_OBSTACLES
                );

                if (hits != null)
                {
                    for (int i = 0; i < hits.Count; ++i)
                    {
                        if (hits[i].obj.canHit)
                        {
                            e = hits[i].obj;

                            break;
                        }
                    }
                }
            }

            if (e != null)
            {
                var hitData = new HitData();

                hitData.type = HitType.Damage;

                hitData.damage = this.chrData.damage;

                hitData.sender = this;

                // The impact point is the spot on the target's bounds closest to the attack pivot.
                // The normal points from the attacker's center to the target's center, and it is
                // also used as the hit direction.
                hitData.point = e.boundsCollider.ClosestPointOnBounds(attackPivot.position);

                hitData.normal = (e.center - this.center).normalized;

                hitData.direction = hitData.normal;

                hitData.pushBodyForce = this.chrData.meleePushBodyForce;

                hitData.pushBodyRadius = this.chrInfo.meleePivotHitRadius;

                e.OnHit(hitData);

                var mInfo = InfoManager.GetMaterialInfo(e.materialType);

                // Materials of type BlackHole play no impact sound, but the impact effect below is
                // still spawned.
                if (mInfo.type != MaterialType.BlackHole)
                {
                    AudioManager.PlayEffect(mInfo.GetRandomArmedImpactSound(this.chrData.armedType), attackPivot.position);
                }

                // Only the player makes noise from attacks. Inside a building the noise distance
                // is scaled by Tools.CalcAverageBuildingNoise over the active floors.
                if (this.type == DataType.Player)
                {
                    float n = this.chrData.attackNoiseDistance;

                    if (this.isInBuilding)
                    {
                        n *= Tools.CalcAverageBuildingNoise(this.activedFloors);
                    }

                    NoiseManager.NoiseEvent(new NoiseData(attackPivot.position, n));
                }

                Impact.Spawn(hitData.point, hitData.normal, mInfo);

                return true;
            }
            else
            {
                return this.MeleeAttackRigidbody(attackPivot, layer);
            }
        }

        /// <summary>
        /// Works on every collider in the overlap sphere. Sound and noise are played for each
        /// collider before the rigidbody check, so static colliders also make noise. Each
        /// non-kinematic body gets an impulse directed from the attacker's center toward its
        /// nearest bounds point.
        /// </summary>
        protected virtual bool MeleeAttackRigidbody(UnityEngine.Transform attackPivot, int layer)
        {
            var cs = UnityEngine.Physics.OverlapSphere(attackPivot.position, this.chrInfo.meleePivotHitRadius, layer);

            for (int i = 0; i < cs.Length; ++i)
            {
                var mInfo = InfoManager.GetMaterialInfo(cs[i].sharedMaterial);

                if (mInfo.type != MaterialType.BlackHole)
                {
                    AudioManager.PlayEffect(mInfo.GetRandomArmedImpactSound(this.chrData.armedType), attackPivot.position);
                }

                if (this.type == DataType.Player)
                {
                    float n = this.chrData.attackNoiseDistance;

                    if (this.isInBuilding)
                    {
                        n *= Tools.CalcAverageBuildingNoise(this.activedFloors);
                    }

                    NoiseManager.NoiseEvent(new NoiseData(attackPivot.position, n));
                }

                var r = cs[i].attachedRigidbody;

                if (r == null || r.isKinematic)
                {
                    continue;
                }

                var dir = (cs[i].ClosestPointOnBounds(attackPivot.position) - this.center).normalized;

                r.AddForce((dir) * this.chrData.meleePushBodyForce, UnityEngine.ForceMode.Impulse);
            }

            return true;
        }

        //===============================================================================
        // Internal API
        //===============================================================================

        protected void ResetFloors()
        {
            this.m_pFloor = null;
            this.m_pActivedFloors.Clear();
        }

        /// <summary>
        /// Disables each audio source that is enabled but no longer playing.
        /// </summary>
        protected virtual void UpdateAudio()
        {
            if (this.m_baseAudioSource != null && this.m_baseAudioSource.enabled && !this.m_baseAudioSource.isPlaying)
            {
                this.m_baseAudioSource.enabled = false;
            }

            if (this.m_actionAudioSource != null && this.m_actionAudioSource.enabled && !this.m_actionAudioSource.isPlaying)
            {
                this.m_actionAudioSource.enabled = false;
            }

            if (this.m_footStepsAudioSource != null && this.m_footStepsAudioSource.enabled && !this.m_footStepsAudioSource.isPlaying)
            {
                this.m_footStepsAudioSource.enabled = false;
            }
        }

        protected void UpdateData()
        {
            this.chrData.Update();
        }

        /// <summary>
        /// Any speed at or above the threshold resets the timer, so notMoveTime only builds up
        /// during continuous slow or stopped frames.
        /// </summary>
        protected void UpdateTimers()
        {
            if (this.m_pSpeed < this.chrInfo.minSpeedThreshold)
            {
                this.m_pNotMoveTimer.Update();
            }
            else
            {
                this.m_pNotMoveTimer.Reset();
            }
        }

        // Environment

        public override void SetFloor(BuildingFloor f)
        {
            // Visibility depends on the floor, so it is recomputed right after the floor changes.
            this.m_pFloor = f;

            this.UpdateVisible();
        }
    }
}
