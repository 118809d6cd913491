/*
 * Lists manual topics from the manual/topics JSON resource as topic widgets in a grid and shows
 * the selected topic's text in a label. The widgets are built on the first enable only, and the
 * static UIManualTopic.OnSelect event is subscribed only while the panel is enabled.
 */
using UnityEngine;

namespace alrato
{
    public class UIPanelJournal : UILUCHPanel
    {
        #region Inspector fields

        [SerializeField] private UIGrid m_pTopics;                  //Grid that holds the manual's topics
        [SerializeField] private UILabel m_pText;                   //Label showing the selected topic's text
        [SerializeField] private UIManualTopic m_pTopicPrefab;      //Prefab an instance of which is added for each topic

        #endregion

        #region MoBehaviour functions

        protected override void Awake()
        {
            base.Awake();
        }

        private void OnEnable()
        {
            UIManualTopic.OnSelect += OnSelectTopic;
            // The subscription comes first, so it is made on every enable even when the topics
            // already exist and the build is skipped.
            if (m_pTopics.transform.childCount > 0)
                return;

            ValueDictionary topics = (ValueDictionary)JSON.LoadResource("manual/topics");
            foreach (string name in topics.Keys)
            {
                GameObject go = NGUITools.AddChild(m_pTopics.gameObject, m_pTopicPrefab.gameObject);
                // AddChild has already parented the new object, so the child count includes it and
                // naming starts from one.
                go.name = UITools.AddZeroes(m_pTopics.transform.childCount, 2);
                ValueDictionary info = (ValueDictionary)topics[name];
                go.GetComponent<UIManualTopic>().Init(info["name"], info["text"], info["topics"]);
            }
        }

        private void OnDisable()
        {
            // Balances the subscription in OnEnable so a disabled panel ignores topic selections.
            UIManualTopic.OnSelect -= OnSelectTopic;
        }

        private void OnSelectTopic()
        {
            m_pText.text = UIManualTopic.selected.text;
        }

        #endregion

        #region Property getters

        public override PanelSide side { get { return PanelSide.Right; } }

        public override bool oneSidePanel { get { return true; } }

        public override string panelName { get { return "Journal"; } }

        #endregion
    }
}
