namespace alrato
{
	/// <summary>
	/// Static description of a game object, read from "objects": its id, name, prefab and whether it is saved.
	/// </summary>
	public class ObjectInfo
	{
		protected int m_pID;
		protected string m_pName;
		protected string m_pPrefab;
		protected bool m_pIsSaveable;
		protected ValueDictionary m_pParameters;

		public ObjectInfo(int id, ValueDictionary parameters)
		{
			m_pID = id;
			m_pParameters = parameters;
			m_pName = parameters.GetValue<string>("name", string.Empty);
			m_pPrefab = parameters.GetValue<string>("prefab", string.Empty);
			m_pIsSaveable = parameters.GetValue<bool>("saveable", true);
		}

		public T GetValue<T>(string name, T d)
		{
			return m_pParameters.GetValue<T>(name, d);
		}

		public int id
		{
			get { return m_pID; }
		}

		public string name
		{
			get { return m_pName; }
		}

		// Resources path of the prefab
		public string prefab
		{
			get { return m_pPrefab; }
		}

		public bool isSaveable
		{
			get { return m_pIsSaveable; }
		}
	}
}
