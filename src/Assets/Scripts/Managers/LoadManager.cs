using System;

using UnityEngine;

namespace alrato
{
	/// <summary>
	/// The loader: loads a scene of the world (or the main menu scene), prepares the managers for it and emits
	/// ON_LOAD_SCENE_COMPLETED (1) when the scene is ready.
	/// </summary>
	[AddComponentMenu("CyroZo/Managers/Load Manager")]
	public sealed class LoadManager : Manager
	{
		#region Signals
		public const int ON_LOAD_SCENE_COMPLETED = 1;
		#endregion

		private static LoadManager s_instance = null;

		#region Instance
		protected override void Awake()
		{
			if (s_instance != null)
			{
				Destroy(this);
				return;
			}

			base.Awake();

			s_instance = this;

			DontDestroyOnLoad(gameObject);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			if ((object)s_instance == this)
			{
				s_instance = null;
			}
		}
		#endregion

		#region Loading
		// Loads the scene of the data and puts the player at its entry (or the saved position).
		public bool StartLoadWorldScene(LoadSceneData data)
		{
			throw new NotImplementedException("LoadManager.StartLoadWorldScene: the loader (issue #6)");
		}

		// Leaves the game for the main menu scene.
		public bool StartLoadMainScene()
		{
			throw new NotImplementedException("LoadManager.StartLoadMainScene: the loader (issue #6)");
		}
		#endregion

		#region Properties
		public static LoadManager instance
		{
			get { return s_instance; }
		}

		public override int type
		{
			get { return alrato.Manager.Load; }
		}
		#endregion
	}
}
