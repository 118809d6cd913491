/*
 * Base classes for scene services, controllers and handlers that each report their kind through
 * objectType, a table of manager type numbers, and a singleton built on first use. Manager adds
 * empty Prepare and Reset hooks for subclasses to fill.
 */
using UnityEngine;

namespace alrato
{
	/// <summary>
	/// A scene service. The loader calls Prepare when a scene is ready and Reset before it is torn down.
	/// </summary>
	public abstract class Manager : CoreObject
	{
		// Manager types
		public const int Core			= 1;
		public const int Scene			= 2;
		public const int Info			= 3;
		public const int Load			= 4;
		public const int Path			= 5;
		public const int Weather		= 6;
		public const int Terrain		= 7;
		public const int SnowDust		= 8;
		public const int Pool			= 9;
		public const int Noise			= 10;
		public const int Input			= 11;
		public const int Video			= 12;
		public const int Hearing		= 13;
		public const int BuildingFloor	= 14;
		public const int Building		= 15;
		public const int Audio			= 16;
		public const int FootStep		= 18;
		public const int Decal			= 19;
		public const int Ui				= 20;

		public virtual void Prepare()
		{
		}

		public virtual void Reset()
		{
		}

		public override int objectType
		{
			get { return CoreObject.Manager; }
		}
	}

	public abstract class Controller : CoreObject
	{
		public override int objectType
		{
			get { return CoreObject.Controller; }
		}
	}

	public class ManagerNode
	{
		public enum NodeType
		{
			UIHANDLER
		}
	}

	public abstract class Handler : CoreObject
	{
		/// <summary>
		/// new hides the inherited member named type rather than overriding it, so code holding a
		/// CoreObject reference does not see this value.
		/// </summary>
		public new virtual ManagerNode.NodeType type
		{
			get { return ManagerNode.NodeType.UIHANDLER; }
		}

		public override int objectType
		{
			get { return CoreObject.Handler; }
		}
	}

	public abstract class Singleton<T> where T : Singleton<T>, new()
	{
		private static T s_instance;

		public static T instance
		{
			get
			{
				if (s_instance == null)
				{
					// Stored before Init runs, so reading instance from inside Init returns this
					// object instead of building a second one.
					s_instance = new T();
					s_instance.Init();
				}

				return s_instance;
			}
		}

		protected virtual void Init()
		{
		}
	}
}
