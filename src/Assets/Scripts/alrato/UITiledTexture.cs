/*
 * Plays a flipbook animation from a grid texture by moving the material's texture offset from tile
 * to tile. Awake swaps in a private material copy, and Init sets the tile scale. Play runs the
 * UpdateTiling coroutine, which adds up time, turns it into a frame count and calls
 * RecalculatePosition whenever that count changes. RecalculatePosition maps the count onto a
 * column and row, and after m_playIterations passes it pauses, then destroys or disables the
 * object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace alrato
{
	[System.Serializable]
	public class TiledTextureAnimation : MonoBehaviour
	{
		[SerializeField] UITexture 	m_pUITexture = null;
		public int 	m_cols = 1;			// Number of columns in tiled texture
		public int 	m_rows = 1;			// Number of rows in tiled texture
		public bool	m_useRealTime = true; // Should use Real or Game Time
		public int 	m_framesPerSecond = 24;
		public int 	m_startFrame = 1;	// First frame num to play
		public int 	m_endFrame;		// Last frame num to play
		public int	m_playIterations;	// Play 'animation' N times
		public bool m_destroyOnComplete;
		public bool m_disableOnComplete;
		public bool m_playOnEnable;
		public bool m_renderOnPlayOnly;

		int m_pCurPos;
		int	m_pCurPosX;
		int m_pCurPosY;
		int m_pTotalFramesNum;
		bool m_pIsPlaying;
		float m_pPlayingTime;

		/// <summary>
		/// This copy is created in Awake and destroyed in OnDestroy, and this component owns it.
		/// </summary>
		Material m_pMaterialCopy;
		
		public Texture2D tiledTexture {
			get {
				return (Texture2D)m_pMaterialCopy.mainTexture;
			}
			set {
				m_pMaterialCopy.mainTexture = value;
			}
		}
		
		public bool showDebug;
		
		public Rect displayDebugRect = new Rect(0, 0, 160, 160); // Rect in which debug info is shown.

		public float prevRealTime { get; private set; }
		public float realDeltaTime {
			get { 
				Debug.Log(string.Format("Time.realtimeSinceStartup - this.prevRealTime = {0} - {1}", Time.realtimeSinceStartup, prevRealTime));
				return Time.realtimeSinceStartup - prevRealTime; 
			}
		}

		public bool isPlaying { get { return m_pIsPlaying; } }

		private void Awake()
		{
			var renderer = GetComponent<Renderer> ();
			// Installing the copy before Init means the scale and offset change only this
			// renderer. Init writes through renderer.sharedMaterial, which points at the copy only
			// after this assignment.
			m_pMaterialCopy = new Material(renderer.sharedMaterial);
			renderer.sharedMaterial = m_pMaterialCopy;
			Init();
		}

		void OnEnable() {
			Init ();
			if (m_playOnEnable){
				Play();
			}
		}

		void OnDestroy() {
			Destroy(m_pMaterialCopy);
		}

		void OnGUI(){
			if (!showDebug){
				return;
			}
			GUI.BeginGroup(displayDebugRect);
			GUI.Box(new Rect(0, 0, 160, 20), "IsPlaying: " + m_pIsPlaying);
			GUI.Box(new Rect(0, 20, 160, 20), "m_pTotalFramesNum: " + m_pTotalFramesNum);
			GUI.Box(new Rect(0, 40, 160, 20), "m_pPlayingTime: " + m_pPlayingTime);
			GUI.Box(new Rect(0, 60, 160, 20), "m_pCurPos: " + m_pCurPos);
			GUI.Box(new Rect(0, 80, 160, 20), "m_pCurPosX: " + m_pCurPosX);
			GUI.Box(new Rect(0, 100, 160, 20), "m_pCurPosY: " + m_pCurPosY);
			GUI.Box(new Rect(0, 120, 160, 20), "prevRealTime: " + prevRealTime);
			GUI.Box(new Rect(0, 140, 160, 20), "RealTime: " + Time.realtimeSinceStartup);
			GUI.EndGroup();
		}
		
		public void Init() {
			// An unset or inverted range falls back to the whole grid. For example, 4 columns by 2
			// rows gives end frame 8 and a tile scale of (0.25, 0.5).
			if (m_endFrame == 0 || m_startFrame > m_endFrame){
				m_endFrame = m_cols * m_rows;
			}
			// Calculate the texture tile size
			renderer.sharedMaterial.SetTextureScale("_MainTex", new Vector2(1.0f / m_cols, 1.0f / m_rows));
			RecalculatePosition();
		}

		IEnumerator UpdateTiling()	{
			// Default Time.realtimeSinceStartup is 0, so first delta time it's really large value.
			if (Time.frameCount <= 3) {
				yield return null; // Avoid first large Time.realtimeSinceStartup after app start.
			}
			prevRealTime = Time.realtimeSinceStartup;
			while (m_pIsPlaying){
				// Calculate index
				var prevTotalFramesNum = m_pTotalFramesNum;
				
				// Frames come from the time played, not from counting updates. For example, 0.5
				// played at 24 frames per second gives frame 12.
				m_pTotalFramesNum = Mathf.FloorToInt(m_pPlayingTime * m_framesPerSecond);
				if(prevTotalFramesNum != m_pTotalFramesNum){
					RecalculatePosition();
				}
				yield return null;
				// Time is added after the yield, so it covers the frame that just passed;
				// prevRealTime is then reset for the next delta.
				m_pPlayingTime += m_useRealTime ? realDeltaTime : Time.deltaTime;
				prevRealTime = Time.realtimeSinceStartup;
			}
		}

		void RecalculatePosition()
		{
			// Is the 'animation' complete
			if (m_playIterations > 0 && m_pTotalFramesNum >= (m_endFrame - m_startFrame + 1) * m_playIterations)
			{
				// With frames 1 to 8 and 2 iterations, playback completes once the count reaches
				// 16. When the object is destroyed, the method returns before the offset is set.
				m_pCurPos = m_endFrame;
				Pause();
				if (m_destroyOnComplete){
					Destroy(gameObject);
					return;
					
				}else if (m_disableOnComplete){
					gameObject.renderer.enabled = false;
					enabled = false;
				}
			}else{
				// With frames 1 to 8 and a count of 10: div is 8, so the position is 1 + 10 % 8 =
				// 3. The div check keeps the modulo from dividing by zero.
				int div = m_endFrame- m_startFrame + 1;
				m_pCurPos = m_startFrame + (div == 0 ? 0 : m_pTotalFramesNum % div);
			}
			
			// Positions are 1-based and run left to right, row by row. On a 4 by 2 grid, position
			// 3 gives column 3 and row 1, so the offset is (0.5, 0.5). Position 4 gives remainder
			// 0, which moves to column 4 of row 1.
			m_pCurPosX = m_pCurPos%m_cols;
			m_pCurPosY = (m_pCurPos/m_cols + 1);
			if (m_pCurPosX == 0){
				m_pCurPosX = m_cols;
				m_pCurPosY --;
			}
			
			// Build offset
			// v coordinate is the bottom of the image in opengl so we need to invert.
			var texOffset = new Vector2((float)(m_pCurPosX - 1) / m_cols, (float)(m_rows - m_pCurPosY) / m_rows);
			renderer.sharedMaterial.SetTextureOffset("_MainTex", texOffset);
		}
		
		// utility interface:
		public void Play () {
			m_pIsPlaying = true;
			if (m_renderOnPlayOnly){
				if (!gameObject.renderer.enabled) {
					gameObject.renderer.enabled = true;
				}
			}
			// Stopping by name first keeps just one UpdateTiling loop running. Unity's
			// string-based StopCoroutine only stops coroutines that were started by name.
			this.StopCoroutine("UpdateTiling");
			this.StartCoroutine("UpdateTiling");
		}
		
		/// <summary>
		/// Pause keeps m_pPlayingTime, so the next Play resumes where it stopped.
		/// </summary>
		public void Pause() {
			this.StopCoroutine("UpdateTiling");
			m_pIsPlaying = false;
		}

		public void Stop() {
			this.StopCoroutine("UpdateTiling");
			m_pIsPlaying = false;
			if (m_renderOnPlayOnly){
				if (gameObject.renderer.enabled) {
					gameObject.renderer.enabled = false;
				}
			}
			// Resetting both counters and recalculating shows m_startFrame again.
			m_pTotalFramesNum = 0;
			m_pPlayingTime = 0.0f;
			RecalculatePosition();
		}

		/// <summary>
		/// Copies the playback settings only, not m_renderOnPlayOnly or the texture. It does not
		/// call Init, so the material's tile scale keeps the old grid until Init runs.
		/// </summary>
		public void CopyFrom(TiledTextureAnimation other){
			m_cols = other.m_cols;
			m_rows = other.m_rows;
			m_framesPerSecond = other.m_framesPerSecond;
			m_startFrame = other.m_startFrame;
			m_endFrame = other.m_endFrame;
			m_playIterations = other.m_playIterations;
			m_destroyOnComplete = other.m_destroyOnComplete;
			m_disableOnComplete = other.m_disableOnComplete;
			m_playOnEnable = other.m_playOnEnable;
			m_useRealTime = other.m_useRealTime;
		}
	}
}
