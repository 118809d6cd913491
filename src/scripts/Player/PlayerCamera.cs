/*
 * Drives the player's follow camera as one persistent instance: it takes the current player as its
 * target and orbits it at a fixed pitch, with smoothed yaw and zoom distance, pulling in when
 * geometry blocks the view. Each frame, Update first picks the target and eases the screen
 * effects: vignetting from weather visibility, frost from the player's temperature, and the
 * hearing overlay from the hearing manager. LateUpdate then, unless paused, eases distance, yaw
 * and a mouse-driven pan offset, and writes the final pose through UpdateTransform. Video settings
 * set the effects' fixed parameters.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace alrato
{
	[AddComponentMenu("CyroZo/Player/Camera")]
	public sealed class PlayerCamera : Controller
	{
		// implement references in editor
		public Camera m_hearingCamera = null;
		public AnimationCurve m_frostEffectCurve = null;

		// settings
		private float m_pRotationSpeed = 8.0f;
		private float m_pOffsetSpeed = 6.0f;
		private float m_pCollisionSpeed = 2.0f;
		private float m_distanceMin = 9.0f;
		private float m_distanceMax = 12.0f;
		private float m_distance = 9.0f;
		private float m_distanceInBuilding = 9.0f;
		private float m_distanceInVehicle = 16.0f;
		private float m_distanceSpeed = 3.0f;
		private float m_hearingDistanceAdd = -0.5f;
		private float m_xSpeed = 250.0f;
		private float m_angle = 60.0f;
		private float m_buildingAngle = 65.0f;
		private float m_pVignettingSpeed = 4.0f;
		private float m_pFrostSpeed = 4.0f;
		private float m_pVignettingMax = 8.0f;
		private float m_pHearingSpeed = 8.0f;
		private float m_pFrostAmountMax = 0.3f;
		private float m_pMaxOffset = 5.0f;

		// private variables
		private Camera m_pCamera = null;
		private Transform m_pTerrainFOW = null;
		private Camera m_pTerrainFOWCamera = null;
		private HeightDepthOfField m_pHDOF = null;
		private AmbientObscurance m_pAmbientObscurance = null;
		private HighlightingEffect m_pHighlightingEffect = null;
		private Vignetting m_pVignetting = null;
		private GlobalFog m_pGlobalFog = null;
		private HearingEffect m_pHearingEffect = null;
		private FrostEffect m_pFrostEffect = null;
		private float m_pFrostValue = 0.0f;

		private Vector3 m_pMovementStartPos = Vector3.zero;
		private bool m_pMovementStarted = false;
		private Vector3 m_pOffset = Vector3.zero;
		private Vector3 m_pTargetOffset = Vector3.zero;
		private Entity m_pTarget = null;
		private Player m_pPlayer = null;
		private float m_pX = 0.0f, m_pXTarget = 0.0f;
		private float m_pTargetDistance, m_pCurrentDistance;
		private Vector3 m_pTargetPosition = Vector3.zero;
		private Quaternion m_pTargetRotation = Quaternion.identity;
		private bool m_pVisible = true;
		private int m_pCachedCullingMask = 0;

		// shared instance
		private static PlayerCamera s_instance = null;

		/// <summary>
		/// A second instance destroys its own game object and returns early, so s_instance keeps
		/// pointing at the first camera.
		/// </summary>
		protected override void Awake()
		{
			// disallow multiple instances
			if ( s_instance != null )
			{
				Destroy( base.gameObject );
				return;
			}

			DontDestroyOnLoad( this );
			base.Awake();

			s_instance = this;

			// The effect components are looked up on this same object, and the setters and Update
			// use them without null checks, so they must be attached.
			m_pHDOF = GetComponent<HeightDepthOfField>();
			m_pAmbientObscurance = GetComponent<AmbientObscurance>();
			m_pHighlightingEffect = GetComponent<HighlightingEffect>();
			m_pVignetting = GetComponent<Vignetting>();
			m_pHearingEffect = GetComponent<HearingEffect>();
			m_pFrostEffect = GetComponent<FrostEffect>();

			SetVignetting( 0.0f );
			SetFrost( 0.0f );
			m_pFrostValue = 0.0f;
			m_pCamera = GetComponent<Camera>();
			// Current and target distance, yaw, pose and culling mask are seeded from the initial
			// state, so the first frames ease from the existing pose and SetVisible can restore
			// the mask.
			m_pCurrentDistance = m_pTargetDistance = m_distance;
			m_pX = m_pXTarget = m_pTransform.eulerAngles.y;
			m_pTargetPosition = position;
			m_pTargetRotation = rotation;
			m_pCachedCullingMask = m_pCamera.cullingMask;

			// auto-links
			Tools.CreateLink( this, VideoManager.instance );
		}

		protected override void Start()
		{
			base.Start();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		private void Update()
		{
			UpdateTarget();

			if ( WeatherManager.instance != null )
			{
				// The target intensity is (1 - visibility) * 8, so visibility 0.75 eases toward 2
				// at a rate of 4 * deltaTime per frame.
				SetVignetting( Mathf.Lerp( m_pVignetting.intensity, (1.0f - WeatherManager.visibility) * m_pVignettingMax, m_pVignettingSpeed * CoreManager.deltaTime ) );
			}
			else
			{
				SetVignetting( 0.0f );
			}

			if ( m_pPlayer != null )
			{
				// Colder players get more frost: temperature 0.2 eases the value toward 0.8, which
				// SetFrost maps through the curve.
				m_pFrostValue = Mathf.Lerp( m_pFrostValue, 1.0f - m_pPlayer.playerData.temperature, m_pFrostSpeed * CoreManager.deltaTime );
				SetFrost( m_pFrostValue );
			}

			if ( HearingManager.instance != null )
			{
				// The factor eases toward 1 while hearing is active and toward 0 otherwise; below
				// 0.001 the extra hearing camera is switched off.
				float v = Mathf.Lerp( m_pHearingEffect.factor, HearingManager.instance.isHearing ? 1.0f: 0.0f, m_pHearingSpeed * CoreManager.deltaTime );
				SetHearing( v );
				if ( v <= 0.001f && m_hearingCamera.enabled ) m_hearingCamera.enabled = false;
				else if ( v > 0.001f && !m_hearingCamera.enabled ) m_hearingCamera.enabled = true;
			}
			else
			{
				SetHearing( 0.0f );
				if ( m_hearingCamera.enabled ) m_hearingCamera.enabled = false;
			}
		}

		private void LateUpdate()
		{
			// When paused, movement freezes, but Update still eases the effects.
			if ( CoreManager.isPaused ) return;
			UpdateMove();
		}

		private void UpdateMove()
		{
			if ( m_pPlayer != null )
			{
				// Buildings and vehicles force fixed distances of 9 and 16; only on foot does the
				// player's own zoom apply.
				if ( m_pPlayer.isInBuilding )
				{
					m_pTargetDistance = m_distanceInBuilding;
				}
				else if ( m_pPlayer.isInVehicle )
				{
					m_pTargetDistance = m_distanceInVehicle;
				}
				else
				{
					if ( !SceneUIManager.isMouseOverWindow && SceneUIManager.state != UIState.FullScreenMenu )
					{
						if ( Control.cameraUp )
						{
							// Each zoom input steps the distance by 1 within 9 to 12, and the UI
							// guard keeps scrolling over windows from zooming.
							m_distance = Mathf.Clamp( m_distance + 1.0f, m_distanceMin, m_distanceMax );
						}
						if ( Control.cameraDown )
						{
							m_distance = Mathf.Clamp( m_distance - 1.0f, m_distanceMin, m_distanceMax );
						}
					}
					m_pTargetDistance = m_distance;
				}
			}

			// hearing back-off
			if ( m_pPlayer != null && HearingManager.instance != null && HearingManager.instance.isHearing )
			{
				// The negative add brings the camera 0.5 closer while hearing is active; it is
				// reapplied each frame from the freshly chosen target.
				m_pTargetDistance += m_hearingDistanceAdd;
			}

			m_pCurrentDistance = Mathf.Lerp( m_pCurrentDistance, m_pTargetDistance, CoreManager.deltaTime * m_distanceSpeed );

			// reset offset
			m_pTargetOffset = Vector3.zero;

			if ( Control.camera )
			{
				// Each unit of rotation input adds 250 * 0.02 = 5 degrees of target yaw.
				m_pXTarget += Control.cameraRotation * m_xSpeed * 0.02f;
			}

			if ( !SceneUIManager.isMouseOverWindow && SceneUIManager.state != UIState.FullScreenMenu && Control.cameraMovement )
			{
				// The target's screen position is captured only on the first frame of a drag, so
				// the pan follows how far the mouse has moved since then.
				if ( !m_pMovementStarted && m_pTarget != null )
				{
					m_pMovementStartPos = m_pCamera.WorldToScreenPoint( m_pTarget.center );
				}

				m_pMovementStarted = true;

				if ( m_pTarget != null )
				{
					// The mouse offset is capped at the pixel length of 0.4 units and scaled so a
					// full-length drag gives a pan of 5 world units: half the cap gives 2.5. The
					// pan is then turned by the camera's yaw so it follows screen directions on
					// the ground plane.
					float max_length = UIManager.UnitsToPixels( 0.4f );
					Vector2 diff = (Vector2)(Input.mousePosition - m_pMovementStartPos);
					if ( diff.magnitude > max_length )
					{
						diff = diff.normalized * max_length;
					}
					float factor = diff.magnitude * m_pMaxOffset / max_length;
					diff.Normalize();
					m_pTargetOffset = Quaternion.Euler( 0.0f, m_pTransform.eulerAngles.y, 0.0f ) * new Vector3( Mathf.Clamp( diff.x * factor, -max_length, max_length ), 0.0f, Mathf.Clamp( diff.y * factor, -max_length, max_length ) );
				}
			}
			else
			{
				m_pMovementStarted = false;
			}
			// With no drag, the target offset stays zero, so the pan eases back to the target.
			m_pOffset = Vector3.Lerp( m_pOffset, m_pTargetOffset, CoreManager.deltaTime * m_pOffsetSpeed );

			// LerpAngle takes the short way round, so easing from 350 to 10 passes through 0
			// instead of sweeping back through 180.
			m_pX = Mathf.LerpAngle( m_pX, m_pXTarget, CoreManager.deltaTime * m_pRotationSpeed );
			UpdateTransform();
		}

		public void SetVignetting( float v )
		{
			// Clamps the intensity to 0 to 8 so any input stays within the vignetting range.
			m_pVignetting.intensity = Mathf.Clamp( v, 0.0f, m_pVignettingMax );
		}

		public void SetFrost( float v )
		{
			// The raw frost value is not applied directly; the editor curve decides the actual
			// amount.
			m_pFrostEffect.FrostAmount = m_frostEffectCurve.Evaluate( v );
		}

		public void SetHearing( float v )
		{
			m_pHearingEffect.factor = v;

			// The effect is disabled outright below 0.001, so a faded-out overlay costs no
			// rendering.
			if ( m_pHearingEffect.factor < 0.001f && m_pHearingEffect.enabled ) m_pHearingEffect.enabled = false;
			else if ( m_pHearingEffect.factor >= 0.001f && !m_pHearingEffect.enabled ) m_pHearingEffect.enabled = true;
		}

		public void SetVisible( bool v )
		{
			m_pVisible = v;
			// A mask of 0 renders no layers; the mask cached in Awake restores the original view.
			m_pCamera.cullingMask = m_pVisible ? m_pCachedCullingMask : 0;
		}

		/// <summary>
		/// Moves the link from the old target to the new one. m_pPlayer stays null for non-player
		/// entities, which skips all player-specific distance, angle and frost handling.
		/// </summary>
		public void SetTarget( Entity entity )
		{
			// remove old link
			if ( m_pTarget != null )
			{
				Tools.DestroyLink( this, m_pTarget );
			}

			// make new link
			if ( entity != null )
			{
				Tools.CreateLink( this, entity );
			}

			m_pTarget = entity;
			m_pPlayer = m_pTarget as Player;
		}

		public void SetRotationImmediately( Quaternion rot )
		{
			// Setting both current and target yaw skips the easing, and only the yaw of rot is
			// used.
			m_pXTarget = m_pX = rot.eulerAngles.y;
			UpdateTransform();
		}

		// linkable
		public override void OnCreateLink( ILinkable another )
		{
			base.OnCreateLink( another );
		}

		public override void OnDestroyLinks( List<ILinkable> links )
		{
			base.OnDestroyLinks( links );
		}

		public override bool OnApplySettings( SettingsType settingsType, Value settings )
		{
			// Only video settings are handled, but true is returned for every settings type.
			if ( settingsType == SettingsType.Video )
			{
				// HDOF
				m_pHDOF.enabled = ( Video.hdof != QualityType.Disabled );
				switch( Video.hdof )
				{
				case QualityType.VeryLow:
				case QualityType.Low:
				// Levels not listed, including Disabled, fall through to Low resolution; the
				// effect itself is disabled separately above.
				default:
					m_pHDOF.resolution = DofResolution.Low;
					break;
				case QualityType.Medium:
				case QualityType.High:
					m_pHDOF.resolution = DofResolution.Medium;
					break;
				case QualityType.VeryHigh:
				case QualityType.Maximum:
					m_pHDOF.resolution = DofResolution.High;
					break;
				}

				// SSAO
				m_pAmbientObscurance.enabled = ( Video.ssao != QualityType.Disabled );
				m_pAmbientObscurance.intensity = 0.5f;
				m_pAmbientObscurance.radius = 0.55f;
				m_pAmbientObscurance.blurIterations = 2;
				m_pAmbientObscurance.blurFilterDistance = 2.07f;
				m_pAmbientObscurance.downsample = 0;

				// LFX
				m_pHighlightingEffect._downsampleFactor = 1;
				m_pHighlightingEffect.iterations = 3;
				m_pHighlightingEffect.blurMinSpread = 0.0f;
				m_pHighlightingEffect.blurSpread = 0.0f;
				m_pHighlightingEffect._blurIntensity = 0.35f;

				// Vignetting
				m_pVignetting.mode = Vignetting.AberrationMode.Simple;
				m_pVignetting.intensity = 0.0f;
				m_pVignetting.blur = 0.2f;
				m_pVignetting.blurSpread = 1.0f;
				m_pVignetting.chromaticAberration = 0.2f;

				// Frost
				m_pFrostEffect.EdgeSharpness = 1.46f;
				m_pFrostEffect.minFrost = 0.12f;
				m_pFrostEffect.maxFrost = 0.28f;
				m_pFrostEffect.seethroughness = 1.12f;
				m_pFrostEffect.distortion = -1.1f;
			}

			return true;
		}
			
		public void UpdateTarget()
		{
			// A target that is already set is kept, so Player.instance is used only once none is
			// set.
			if ( m_pTarget != null ) return;

			Player player = Player.instance;
			if ( player != null )
			{
				SetTarget( player );
			}
		}

		private void UpdateTransform()
		{
			// With no target, the camera orbits the world origin.
			Vector3 origin = (m_pTarget != null) ? m_pTarget.center: Vector3.zero;
			float angle = (m_pPlayer != null && m_pPlayer.isInBuilding) ? m_buildingAngle: m_angle;
			m_pTargetRotation = Quaternion.Euler( angle, m_pX, 0.0f );
			// The camera sits behind the target along the pitched view: at 60 degrees and distance
			// 9, it is about 7.79 above and 4.5 back horizontally.
			Vector3 position = (m_pTargetRotation * new Vector3( 0.0f, 0.0f, -m_pCurrentDistance )) + origin;
			position += m_pOffset;
			float y = position.y;
			Vector3 reverseDir = (position - origin).normalized;

			RaycastHit hitInfo;
			// A thin sphere cast from the target toward the camera finds the nearest obstacle. The
			// camera moves to the hit point but keeps its original height, so walls pull it in
			// without lowering it.
			if ( Physics.SphereCast( origin, 0.02f, reverseDir, out hitInfo, Vector3.Distance( origin, position ), Consts.LM_CAMERA_OBSTACLE ) )
			{
				position = hitInfo.point;
				position.y = y;
			}

			if ( m_pPlayer != null && m_pPlayer.isInBuilding )
			{
				// Inside a building, the camera is held 0.1 below the building's limit height.
				if ( position.y > m_pPlayer.building.minLimitPosition.y )
				{
					position.y = m_pPlayer.building.minLimitPosition.y - 0.1f;
				}
			}

			m_pTargetPosition = position;
			this.rotation = m_pTargetRotation;
			this.position = m_pTargetPosition;
		}

		// properties
		public override int type { get{ return (int)ControllerType.Camera; } }
		public Entity target { get{ return m_pTarget; } }
		public new Camera camera { get{ return m_pCamera; } }
		public Camera hearingCamera { get{ return m_hearingCamera; } }
		public bool isVisible { get{ return m_pVisible; } }

		public static PlayerCamera instance{ get{ return s_instance; } }
	}
}
