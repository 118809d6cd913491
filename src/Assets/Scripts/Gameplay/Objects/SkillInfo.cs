/*
 * Holds a skill's id, supplied by the caller, and its name and description read from the parameter
 * dictionary.
 */
namespace alrato
{
    public class SkillInfo
    {
        protected string m_pID;
        protected string m_pName;
        protected string m_pDescription;

        public SkillInfo(string id, ValueDictionary parameters) {
            m_pID 			= id;
			m_pName			= (string)parameters["name"];
			m_pDescription	= (string)parameters["description"];
         }
		
		public string id {
			get { return m_pID; }
		}
		
		public string name {
			get { return m_pName; }
		}

		public string description {
			get { return m_pDescription; }
		}
    }
}
