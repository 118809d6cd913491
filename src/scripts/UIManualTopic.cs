/*
 * Builds one node of a foldable manual tree. Init sets the topic's name and text and creates a
 * child node from the prefab for each nested subtopic entry; each child initialises itself the
 * same way, so the whole tree is built recursively. Clicking a node with text makes it the one
 * selection shared by all nodes, and the static OnSelect event fires only when that selection
 * changes. Nodes without subtopics turn off their fold tween and sign. Destroying a node clears
 * the selection if it points at that node and destroys its subtopics.
 */
using System.Collections.Generic;
using UnityEngine;

namespace alrato
{
    public class UIManualTopic : MonoBehaviour
    {
        #region fields
        [SerializeField] private UILabel m_pLabelPlusMinus;         //Label widget displaying a sign indicating tree status "folded/unfolded"
        [SerializeField] private UILabel m_pLabelName;              //Label widget displaying the name of the topic
        [SerializeField] private UIGrid m_pSubtopicsList;           //Grid widget that holds all subtopics
        [SerializeField] private UIPlayTween m_pPlayTween;          //Tween for folding selection
        [SerializeField] private UIManualTopic m_pSubtopicPrefab; 	//Prefab an instance of which will be added as subtopic

        //Inner fields
        private static UIManualTopic s_selected = null;             //Selected UIManualTopic
        private string m_pName = string.Empty;                      //Localized name
        private string m_pText = string.Empty;                      //Text for reading
        private List<UIManualTopic> m_pSubTopics = new List<UIManualTopic>();
        #endregion
        #region private
        //Event delegates
        void OnDestroy()
        {
            // Clearing the static selection keeps it from pointing at a destroyed node.
            if (s_selected == this)
                s_selected = null;

            ClearSubtopics();
        }

        private void OnClick()
        {
            // Topics with empty text cannot become selected, so clicking them changes nothing.
            if (!string.IsNullOrEmpty(m_pText))
                selected = this;
        }

        public void OnFold()
        {
            if (m_pSubtopicsList != null && m_pLabelPlusMinus != null)
                m_pLabelPlusMinus.text = Tools.EqualFloat(m_pSubtopicsList.transform.localScale.y, 1) ? "-" : "+";
        }
        #endregion
        #region public
        //Splits tName and tText
        public void Init(string tName, string tText, ValueDictionary subtopics)
        {
            m_pName = tName;
            if (m_pLabelName != null)
                m_pLabelName.text = m_pName;

            m_pText = tText;

            //Subtopics init
            ClearSubtopics(); //If old ones exists

            if (subtopics != null && subtopics.Count > 0)
                foreach (string name in subtopics.Keys)
            {
                // Each value must be a ValueDictionary with "name", "text" and "topics" entries,
                // since AddSubTopic reads those three keys.
                AddSubTopic((ValueDictionary)subtopics[name]);
            }
            else
            {
                //item has no subtopics, disable toggle
                if (m_pPlayTween != null)
                    m_pPlayTween.enabled = false;

                //and sign
                if (m_pLabelPlusMinus != null)
                    NGUITools.SetActive(m_pLabelPlusMinus.gameObject, false);
            }
        }

        public void SetSelected()
        { selected = this; }

        private void AddSubTopic(ValueDictionary info)
        {
            if (m_pSubtopicPrefab == null || m_pSubtopicsList == null || info == null)
                return;

            //Additing item list
            GameObject go = NGUITools.AddChild(m_pSubtopicsList.gameObject, m_pSubtopicPrefab.gameObject);

            // The count is read after AddChild, so it already includes the new child and the names
            // follow insertion order.
            go.name = UITools.AddZeroes(m_pSubtopicsList.transform.childCount, 2);

            UIManualTopic umt = go.GetComponent<UIManualTopic>();

            umt.Init((string)info["name"], (string)info["text"], (ValueDictionary)info["topics"]);

            m_pSubTopics.Add(umt);
        }

        private void ClearSubtopics()
        {
            if (m_pSubTopics.Count == 0)
                return;

            for (int i = 0; i < m_pSubTopics.Count; i++)
            {
                // Destroy takes effect only at the end of the frame, so the child is first moved
                // out from under the list to stop it being counted or laid out in the meantime.
                m_pSubTopics[i].transform.parent = m_pSubTopics[i].transform.root;
                Destroy(m_pSubTopics[i].gameObject);
            }
            m_pSubTopics.Clear();
        }
        #endregion

        #region public
        public static event EventDelegate.Callback OnSelect;
        #endregion

        #region properties
        public static UIManualTopic selected
        {
            get { return s_selected; }
            private set 
            {
                // Equal values return early, so OnSelect is not raised when the same topic is
                // selected again.
                if (s_selected == value)
                    return;

                s_selected = value;
                if (OnSelect != null)
                    OnSelect();
            }
        }

        public string topicName
        { get { return m_pName; } }

        public string text
        { get { return m_pText; } }
        #endregion
    }
}
