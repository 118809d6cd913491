using UnityEngine;

namespace alrato
{
	/// <summary>
	/// The player's listening: while the player holds "hearing" (not in a vehicle) the hearing camera shows the enemies'
	/// hearing objects within the player's hearing range.
	/// </summary>
	[AddComponentMenu("CyroZo/Managers/Hearing Manager")]
	public sealed class HearingManager : Manager
	{
		private static HearingManager s_instance = null;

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

		#region Methods
		// The listening player hears the point.
		public bool CanHear(Vector3 point)
		{
			Player player = Player.instance;
			if (!isHearing || player.playerData == null)
			{
				return false;
			}

			return Vector3.Distance(player.center, point) <= player.playerData.hearingRange;
		}
		#endregion

		#region Properties
		public static HearingManager instance
		{
			get { return s_instance; }
		}

		public bool isHearing
		{
			get
			{
				Player player = Player.instance;
				return player != null && !player.isDead && player.isHearing;
			}
		}

		public override int type
		{
			get { return alrato.Manager.Hearing; }
		}
		#endregion
	}
}
