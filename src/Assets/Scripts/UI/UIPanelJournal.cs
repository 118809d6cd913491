using UnityEngine;

namespace alrato
{
    public class UIPanelJournal : UILUCHPanel
    {
        #region MoBehaviour functions

        protected override void Awake()
        {
            base.Awake();
        }

        #endregion

        #region Property getters

        public override PanelSide side { get { return PanelSide.Right; } }

        public override bool oneSidePanel { get { return true; } }

        public override string panelName { get { return "Journal"; } }

        #endregion
    }
}
