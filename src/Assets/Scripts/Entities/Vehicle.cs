/*
 * Drives a hovering vehicle with Rigidbody forces and a small engine state machine. Each physics
 * step first picks a driving state from the stored input when the engine runs, then ProcessEngine
 * applies drag, thrust, torque and fuel use for that state. Hover then pushes up at each hover
 * point and checks for a flipped craft, and the step ends by measuring speed from the change in
 * position. StartEngine and StopEngine go through timed StartEngine and StopEngine states before
 * driving is possible or the engine is off. FindOutPosition looks for a clear standing spot beside
 * the vehicle.
 */
using UnityEngine;

namespace alrato
{
	public abstract class Vehicle : Entity
	{
		public enum State
		{
			EngineDisable = -1,

			StartEngine,
			StopEngine,

			FreeRunning,
			Forward,
			Back,
			Brake
		}

		private const int C_OUT_ANGLE_STEP = 10;

		private const float C_CAPSULE_CAST_START = 0.7f;
		private const float C_CAPSULE_CAST_RADIUS = 0.5f;
		private const float C_RAYOUT_DOWN_LEN = 1.5f;

		public float m_engineStartTime = 1.0f;
		public float m_engineStopTime = 2.0f;

		public float m_disel;
		public float m_diselTank;
		public float m_fuelRate;

		public AudioSource m_audio;
		public AudioClip m_startEngine;
		public AudioClip m_stopEngine;

		public GameObject[] m_hoverPoints;
		public float m_hoverDistance = 1.0f;
		public float m_hoverForce = 30000.0f;
		public float m_stopDrag;
		public float m_brakeDrag;
		public float m_moveDrag;

		public float m_turnSpeed = 25000.0f;
		public float m_forwardSpeed = 50.0f;
		public float m_backSpeed = 2.0f;

		public float m_resetTime = 2.0f;

		public Vector3[] m_doors;

		private Vector2 m_pMovementDirection = Vector2.zero;

		private float m_pEngineTimer;

		private State m_pState = State.EngineDisable;

		private Vector3 m_pHoverForceApplied = new Vector3(0.0f, 0.0f, 0.0f);
		private float m_pResetTimer;

		private float m_pCurrentHeight;
		private float m_pHoverForceMultiplier;

		private float m_pCurrentSpeed;
		private float m_pSpeedClimp = 1.5f;

		private float m_pSpeed;
		private Vector3 m_pVelocity = Vector3.zero;
		private Vector3 m_pLocalVelocity = Vector3.zero;
		private Vector3 m_pLastPosition = Vector3.zero;

		public bool engineIsStarted
		{
			// True only in FreeRunning, Forward, Back or Brake, so the start and stop phases count
			// as not started.
			get { return m_pState != State.EngineDisable && m_pState != State.StartEngine && m_pState != State.StopEngine; }
		}
		public VehicleData vehicleData
		{
			get { return entityData as VehicleData; }
		}
		public override int type
		{
			get { return (int)EntityType.Vehicle; }
		}
		public override bool canHighlight
		{
			get { return true; }
		}
		public override bool canUse
		{
			get { return true; }
		}
		public float temperatureBonus
		{
			get { return vehicleData.temperatureBonus; }
		}
		public float speed
		{
			get { return m_pSpeed; }
		}
		public float speedKmH
		{
			get { return Tools.MStoKmH(speed); }
		}

		protected Vehicle()
		{
		}

		protected override void Awake()
		{
			base.Awake();
		}

		protected override void Start()
		{
			base.Start();
		}

		public override void Spawn(BaseEntityData data)
		{
			base.Spawn(data);

			// Seeds the last position so the first speed sample is not measured from a stale
			// point.
			m_pLastPosition = position;
			m_pCurrentSpeed = m_forwardSpeed;

			Tools.CreateLink(AudioManager.instance, this);
		}

		public override void Despawn()
		{
			// Undoes the link made in Spawn before the base teardown.
			Tools.DestroyLink(AudioManager.instance, this);

			base.Despawn();
		}

		private void FixedUpdate()
		{
			if (CoreManager.isPaused) return;

			// Driving states are chosen only while running; ProcessEngine still runs every step so
			// the start and stop timers can advance.
			if (engineIsStarted) ProcessState();
			ProcessEngine();

			Hover();

			// Speed comes from the distance moved this step, not from the Rigidbody, and the local
			// vertical part is dropped. It is capped at 40 m/s, which is 144 km/h through
			// speedKmH.
			m_pVelocity = (m_pTransform.position - m_pLastPosition) / Time.deltaTime;
			m_pLocalVelocity = m_pTransform.InverseTransformDirection(m_pVelocity);
			m_pLocalVelocity.y = 0.0f;

			m_pSpeed = Mathf.Clamp(m_pLocalVelocity.magnitude, 0, 40.0f);

			m_pLastPosition = m_pTransform.position;
		}

		public void EngineToggle()
		{
			if (engineIsStarted) StopEngine();
			else StartEngine();
		}

		public override void Highlight()
		{
			base.Highlight(Consts.HC_VEHICLE);
		}

		public virtual void StartEngine()
		{
			// Starts only from a fully stopped engine with fuel left, so a call during the stop
			// phase does nothing.
			if (m_pState != State.EngineDisable) return;
			if (m_disel <= 0.0f) return;

			m_pState = State.StartEngine;
			m_audio.PlayOneShot(m_startEngine);

			m_pEngineTimer = 0.0f;
		}

		public void StopEngine()
		{
			if (!engineIsStarted) return;

			m_pState = State.StopEngine;
			// Clears input so the vehicle coasts under stop drag while the engine winds down.
			m_pMovementDirection = Vector2.zero;

			if (m_audio.isPlaying) m_audio.Stop();
			m_audio.PlayOneShot(m_stopEngine);

			m_pEngineTimer = 0.0f;
		}

		public override bool OnApplySettings(SettingsType settingsType, Value settings)
		{
			if (settingsType == SettingsType.Audio) AudioManager.SetupAudioEffect(m_audio);

			return true;
		}

		public virtual bool FindOutPosition(out Vector3 position)
		{
			position = Vector3.zero;

			for (int i = 0; i < m_doors.Length; i++)
			{
				// Door offsets are local: x along the vehicle's right and z along its forward; y
				// is not used.
				Vector3 rayStart = this.position + m_pTransform.right * m_doors[i].x + m_pTransform.forward * m_doors[i].z;

				if (CheckOutPosition(out position, rayStart)) return true;
			}

			// If no door spot works, samples an ellipse 3.7 ahead and 2.6 to the side, every 10
			// degrees from 0 to 360 inclusive, 37 tries.
			for (float rayAngle = 0.0f; rayAngle <= 360.0f; rayAngle += C_OUT_ANGLE_STEP)
			{
				Vector3 rayStart = this.position + m_pTransform.forward * Mathf.Cos(rayAngle * Mathf.Deg2Rad) * 3.7f + m_pTransform.right * Mathf.Sin(rayAngle * Mathf.Deg2Rad) * 2.6f;

				if (CheckOutPosition(out position, rayStart)) return true;
			}

			return false;
		}

		public override bool Activate(ActivationData data)
		{
			m_pMovementDirection = Vector2.zero;

			return true;
		}

		public virtual void UpdateControl(MovementData data)
		{
			// Input x turns the vehicle and input z is the throttle.
			m_pMovementDirection = new Vector2(data.movementDirection.x, data.movementDirection.z);
		}

		protected virtual void ProcessState()
		{
			float dotVelocity = Vector3.Dot(m_pRigidbody.velocity, m_pTransform.forward);

			if (m_pMovementDirection.y < 0)
			{
				// Pulling back while still moving forward faster than 0.1 m/s brakes; once stopped
				// or already reversing it drives backward.
				if (m_pRigidbody.velocity.magnitude > 0.1 && dotVelocity > 0) m_pState = State.Brake;
				else m_pState = State.Back;
			}
			else if (m_pMovementDirection.y == 0) m_pState = State.FreeRunning;
			else if (m_pMovementDirection.y > 0) m_pState = State.Forward;
		}

		protected virtual void ProcessEngine()
		{
			float turn = m_pMovementDirection.x * m_turnSpeed;
			float move = m_pMovementDirection.y;

			switch (m_pState)
			{
				case State.StartEngine:
					m_pEngineTimer += Time.deltaTime;
					if (m_pEngineTimer >= m_engineStartTime)
					{
						m_pState = State.FreeRunning;
						m_audio.Play();
					}
					break;

				case State.StopEngine:
					m_pEngineTimer += Time.deltaTime;
					if (m_pEngineTimer >= m_engineStopTime) m_pState = State.EngineDisable;

					m_pRigidbody.drag = m_stopDrag;

					break;

				case State.Brake:
					m_pRigidbody.drag = m_brakeDrag;
					AddForce(turn, 0);
					ProcessDiesel();
					break;

				case State.FreeRunning:
					m_pRigidbody.drag = m_stopDrag;
					AddForce(turn, 0);
					ProcessDiesel();
					break;
				case State.Forward:
					move *= m_pCurrentSpeed;
					m_pRigidbody.drag = m_moveDrag;
					AddForce(turn, move);
					ProcessDiesel();
					break;

				case State.Back:
					move *= m_backSpeed;
					m_pRigidbody.drag = m_moveDrag;
					// Turn is negated so steering keeps the same feel while reversing.
					AddForce(-turn, move);
					ProcessDiesel();
					break;
				default:
					break;
			}
		}

		public override BuildingFloor ActivateFloor(BuildingFloorArea area, bool v)
		{
			return base.ActivateFloor(area, v);
		}

		/// <summary>
		/// Adds forward acceleration and yaw torque, then keeps only the horizontal velocity along
		/// forward while the Rigidbody's own vertical velocity is kept, so sideways sliding is
		/// removed each step.
		/// </summary>
		protected void AddForce(float h, float v)
		{
			m_pRigidbody.AddForce(m_pTransform.forward * v, ForceMode.Acceleration);
			m_pRigidbody.AddTorque(m_pTransform.up * h);

			Vector3 velocity = Vector3.Project(m_pRigidbody.velocity, m_pTransform.forward);

			m_pRigidbody.velocity = new Vector3(velocity.x, m_pRigidbody.velocity.y, velocity.z);
		}

		protected void ProcessDiesel()
		{
			// Burns a base rate plus a share that grows with speed: rate 0.01 at 25 m/s uses 0.01
			// + 0.01*25/50 = 0.015 per step. An empty tank stops the engine.
			m_disel -= m_fuelRate + Mathf.Abs(m_fuelRate * m_pRigidbody.velocity.magnitude / 50.0f);
			
			if (m_disel <= 0.0f)
			{
				m_disel = 0.0f;
				StopEngine();
			}
		}

		protected void Hover()
		{
			RaycastHit hit;

			foreach (var point in m_hoverPoints)
			{
				if (Physics.Raycast(point.transform.position, Vector3.down, out hit, Mathf.Infinity, Consts.LM_VEHICLE_OBSTACLE))
				{
					// Height is the hit distance plus its sine, so a 0.3 hit reads as about 0.595.
					m_pCurrentHeight = hit.distance + Mathf.Sin(hit.distance);

					if (m_pCurrentHeight < (m_hoverDistance - Time.deltaTime))
					{
						// Below the hover height the push grows with the gap: hover distance 1 and
						// height 0.5 give a multiplier of 0.5, so 15000 plus 9.8 with the default
						// force.
						m_pHoverForceMultiplier = (m_hoverDistance - m_pCurrentHeight) / m_hoverDistance;
						m_pHoverForceApplied = (Vector3.up * m_hoverForce * m_pHoverForceMultiplier) + (Vector3.up * 9.8f);
						m_pRigidbody.AddForceAtPosition(m_pHoverForceApplied, point.transform.position);
					}
					else if ((m_pCurrentHeight - m_hoverDistance - Time.deltaTime) < (m_hoverDistance / 2))
					{
						// Slightly above the hover height a small push fades with height: hover
						// distance 1 and height 1.2 give 9.8*0.8 = 7.84.
						m_pHoverForceApplied = Vector3.up * 9.8f * ((m_hoverDistance - (m_pCurrentHeight - m_hoverDistance)) / m_hoverDistance);
						m_pRigidbody.AddForceAtPosition(m_pHoverForceApplied, point.transform.position);
					}

					Debug.DrawRay(point.transform.position, point.transform.TransformDirection(Vector3.down) * hit.distance, Color.red);
					// Runs once per hover point that hits ground, so the last such point decides
					// the speed limit.
					AdjustVehicleSpeed();
				}
			}

			Check_If_Craft_Is_Flipped();
		}

		protected void Check_If_Craft_Is_Flipped()
		{
			// A roll between 80 and 280 degrees counts as flipped; the timer must run past
			// m_resetTime without a break to right the craft.
			if (m_pTransform.localEulerAngles.z > 80 &&
				m_pTransform.localEulerAngles.z < 280)
				m_pResetTimer += Time.deltaTime;
			else
				m_pResetTimer = 0;

			if (m_pResetTimer > m_resetTime) FlipOver();
		}

		protected void FlipOver()
		{
			// LookRotation with the default world up keeps the heading but drops roll and pitch;
			// the small lift keeps the righted craft from starting inside the ground.
			m_pTransform.rotation = Quaternion.LookRotation(m_pTransform.forward);
			m_pTransform.position += Vector3.up * 0.5f;

			m_pRigidbody.velocity = Vector3.zero;
			m_pRigidbody.angularVelocity = Vector3.zero;

			m_pResetTimer = 0;
		}

		protected void AdjustVehicleSpeed()
		{
			// More than three hover distances above ground, forward thrust drops to m_pSpeedClimp
			// instead of m_forwardSpeed.
			if (m_pCurrentHeight > m_hoverDistance * 3) m_pCurrentSpeed = m_pSpeedClimp;
			else m_pCurrentSpeed = m_forwardSpeed;
		}

		protected bool CheckOutPosition(out Vector3 position, Vector3 rayStart)
		{
			position = Vector3.zero;

			// First checks that nothing blocks the way from just above the vehicle's center out to
			// the candidate point.
			Ray ray = new Ray(center + m_pTransform.up, rayStart - center);

			if (Physics.Raycast(ray, (rayStart - center).magnitude, Consts.LM_VEHICLE_OUT_STEP_1)) return false;

			// The downward ray starts 1.5 above the point and reaches 3, so ground up to 1.5 below
			// the point is accepted.
			rayStart.y += C_RAYOUT_DOWN_LEN;
			ray = new Ray(rayStart, Vector3.down);

			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, 3.0f, Consts.LM_VEHICLE_OUT_STEP_2))
			{
				Vector3 start = hit.point + (Vector3.up * C_CAPSULE_CAST_START);
				Vector3 end = start + (Vector3.up * 2.0f);

				// A capsule of radius 0.5 from 0.7 to 2.7 above the hit must be empty for the spot
				// to fit.
				if (!Physics.CheckCapsule(start, end, C_CAPSULE_CAST_RADIUS, Consts.LM_VEHICLE_OUT_STEP_2))
				{
					position = hit.point + Vector3.up * 0.2f;

					return true;
				}
			}

			return false;
		}
	}
}
