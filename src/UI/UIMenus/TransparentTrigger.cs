/*
 * Fades a set of renderers between opaque and a partial alpha by swapping their materials to a
 * transparent shader and back. Activate drives four states: Inactive, Activation, Active and
 * Deactivation. Active and Inactive apply at once, while Activation and Deactivation start the
 * Process coroutine, which steps the alpha each frame and then settles the state. When no normal
 * shader is assigned, Awake captures the original shaders so they can be restored on the return to
 * opaque.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace alrato {

	[AddComponentMenu("LansaRix Studio/Triggers/Transparent")]
	public sealed class TransparentTrigger : Trigger {

		/// <summary>
		/// Alpha change per unit of CoreManager.deltaTime. Fading from 1 down to the default 0.35
		/// takes about 0.65 / 6 ≈ 0.11 s.
		/// </summary>
		private const float ACTIVATION_SPEED = 6f;
		private const float ALPHA_MIN = 0.01f;
		private const float ALPHA_MAX = 0.99f;

		/// <summary>
		/// Target alpha while active; m_pAlpha holds the current, animated value.
		/// </summary>
		public float m_alpha = 0.35f;
		private float m_pAlpha = 0.35f;

		public List<Renderer> m_renderers = new List<Renderer>();

		public Shader m_normalShader;
		public Shader m_transparentShader;
		/// <summary>
		/// For each renderer, the shaders its materials had in Awake, in material order. These are
		/// used for restoring only when m_normalShader is unset.
		/// </summary>
		private Dictionary<Renderer, List<Shader>> m_pRenderersShaders = new Dictionary<Renderer, List<Shader>>();


		/// <summary>
		/// Seconds to wait once before fading back up; values below ALPHA_MIN mean no wait.
		/// </summary>
		public float m_deferredDeactivation = 0f;

		private Coroutine m_pCoroutine;
		private ActivationType m_pState;


		protected override void Awake() {
			base.Awake();

			// With no renderers assigned, every renderer under this object is collected.
			if(m_renderers.IsEmpty())
				m_renderers.AddRange(GetComponentsInChildren<Renderer>());

			// Restoring shaders by index later needs m_renderers, and each renderer's material
			// count, to stay as they are here; a renderer not recorded here has no dictionary
			// entry.
			if(!m_normalShader) {
				List<Shader> shaders;

				foreach(Renderer r in m_renderers) {
					shaders = new List<Shader>();
					for(int i=0;i<r.materials.Length;i++) {
						shaders.Add(r.materials[i].shader);
					}
					m_pRenderersShaders[r] = shaders;
				}
			}

			m_pAlpha = m_alpha;
		}

		public override bool Activate(ActivationData data) {
			// Toggle becomes a concrete request based on the current state: a fade-in in progress
			// reverses to Deactivation, while Active, Deactivation and Inactive switch instantly
			// to the opposite end state.
			if(data.type == ActivationType.Toggle) {
				if(m_pState == ActivationType.Activation) {
					data.type = ActivationType.Deactivation;
				}
				else if(m_pState == ActivationType.Active) {
					data.type = ActivationType.Inactive;
				}
				else if(m_pState == ActivationType.Deactivation) {
					data.type = ActivationType.Inactive;
				}
				else if(m_pState == ActivationType.Inactive) {
					data.type = ActivationType.Active;
				}
			}


			// Requests that would change nothing return early, including Deactivation while
			// already opaque.
			if(
				(m_pState == ActivationType.Active && data.type == ActivationType.Active) ||
				(m_pState == ActivationType.Inactive && data.type == ActivationType.Inactive) ||
				(m_pState == ActivationType.Activation && data.type == ActivationType.Activation) ||
				(m_pState == ActivationType.Inactive && data.type == ActivationType.Deactivation)
			) return true;

			if(data.type == ActivationType.Activation || data.type == ActivationType.Deactivation) {
				// Switches to the transparent shader. Alpha is reset to 1 only when starting from
				// opaque, so a reversal mid-fade continues from the current alpha.
				SetShader(true, true, m_pState == ActivationType.Inactive, 1f);

				m_pState = data.type;
				// Process re-reads m_pState every frame. A run still in process therefore follows
				// the new direction, and no second run starts.
				if((m_pCoroutine == null || !m_pCoroutine.isInProcess))
					m_pCoroutine = Coroutine.StartCoroutineWithResult(this, Process());
			}
			else if(data.type == ActivationType.Active) {
				SetShader(true, true, true, m_alpha);
				m_pState = ActivationType.Active;
			}
			else if(data.type == ActivationType.Inactive) {
				SetShader(true, false, true, 1f);
				m_pState = ActivationType.Inactive;
			}

			return true;
		}


		/// <summary>
		/// setShader swaps shaders, transparent picks which shader to swap to, and setAlpha stores
		/// alpha in m_pAlpha and writes it to every material. When going opaque, the alpha is
		/// written before the normal shader returns.
		/// </summary>
		private void SetShader(bool setShader, bool transparent, bool setAlpha, float alpha) {
			if(setAlpha)
			m_pAlpha = alpha;

			if(transparent) {
				foreach(Renderer r in m_renderers) {

					if(setShader) {
						for(int i=0;i<r.materials.Length;i++) {
							r.materials[i].shader = m_transparentShader;
						}
					}

					if(setAlpha) {
						for(int i=0;i<r.materials.Length;i++) {
							Tools.SetAlpha(r.materials[i], m_pAlpha);
						}
					}
				}
			}
			else {
				foreach(Renderer r in m_renderers) {

					if(setAlpha) {
						for(int i=0;i<r.materials.Length;i++) {
							Tools.SetAlpha(r.materials[i], m_pAlpha);
						}
					}

					if(setShader) {
						if(m_normalShader) {
							for(int i=0;i<r.materials.Length;i++) {
								r.materials[i].shader = m_normalShader;
							}
						}
						else {
							List<Shader> shaders = m_pRenderersShaders[r]; 
							for(int i=0;i<r.materials.Length;i++) {
								r.materials[i].shader = shaders[i];
							}
						}
					}
				}
			}
		}


		private IEnumerator Process() {
			bool deferred = false;

			while(true) {
				ActivationType atype = m_pState;
				if(m_deferredDeactivation >= ALPHA_MIN && m_pState == ActivationType.Deactivation && m_pAlpha > m_alpha + ALPHA_MIN) {
					atype = ActivationType.Activation;
				}

				if(m_pState == ActivationType.Activation) {
					// Clearing the flag means a later deactivation waits the deferred delay again.
					deferred = false;
					// Fading in: alpha drops each frame until it is within ALPHA_MIN of m_alpha,
					// then snaps to m_alpha, the state becomes Active and the coroutine ends.
					m_pAlpha -= CoreManager.deltaTime * ACTIVATION_SPEED;
					if(m_pAlpha <= m_alpha + ALPHA_MIN) {
						m_pAlpha = m_alpha;

						if(m_pState == atype) {
							m_pState = ActivationType.Active;
							SetShader(false, true, true, m_pAlpha);
							break;
						}
					}
					SetShader(false, true, true, m_pAlpha);
				}
				else if(m_pState == ActivationType.Deactivation) {
					// The delay happens once per deactivation, before the first step up.
					if(m_deferredDeactivation >= ALPHA_MIN && !deferred) {
						deferred = true;
						yield return new WaitForSeconds(m_deferredDeactivation);
					}

					m_pAlpha += CoreManager.deltaTime * ACTIVATION_SPEED;
					// Within ALPHA_MIN of opaque, alpha snaps to 1 and the normal shaders are
					// restored, ending in Inactive.
					if(m_pAlpha >= ALPHA_MAX) {
						m_pAlpha = 1f;
						m_pState = ActivationType.Inactive;
						SetShader(true, false, true, 1f);
						break;
					}
					SetShader(false, true, true, m_pAlpha);
				}
				else {
					// Any other state ends the fade in the opaque Inactive state.
					m_pState = ActivationType.Inactive;
					SetShader(true, false, true, 1f);
					break;
				}

				yield return null;
			}

		}


		public override int type {
			get { return alrato.Trigger.Transparent; }
		}

	}

}
