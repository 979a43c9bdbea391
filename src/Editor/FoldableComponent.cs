/*
 * Base for an editor component that can collapse into a FoldedPanel, storing its fold state in
 * LevelEditorConfig under the panel name plus _Folded. Subclasses must set myPanel and
 * myComponentPanelName before calling onCreated. ApplyFoldState later shows either the folded or
 * the full panel from the stored flag.
 */
using App;
using EditorEvents2;
using EditorPanels;
using ni.game.based;
using ni.ui;
using Tweening;

namespace Editor
{
    public class FoldableComponent : BaseObject
    {
        protected UIWindowBaseObject myPanel;

        protected FoldedPanel myFoldedPanel;

        protected string myComponentPanelName = string.Empty;

        protected bool myIsFoldable = true;

        /// <summary>
        /// Without a FoldingButton child, the component is marked not foldable and no folded panel
        /// is made.
        /// </summary>
        protected override void onCreated()
        {
            var foldingButtonNew = this.getChildByName<ni.game.based.ui.NIButton>("FoldingButton");
            if (foldingButtonNew != null)
                foldingButtonNew.addListener(this.onFoldPressed);
            else
                this.myIsFoldable = false;

            if (this.myIsFoldable)
            {
                this.myFoldedPanel = FoldedPanel.CreateFoldedPanel(this.myComponentPanelName, this.GetWindowWidth());
                this.addChild(this.myFoldedPanel, default, false);
            }

            this.myPanel.clearHoverCollider();
        }


        public float GetWindowWidth()
        { return this.myPanel.getWindowSize().x; }


        /**
         * returns the height of the expanded or folded component panel
         */
        public float GetPanelHeight()
        {
            // When the flag is set, this reads the folded panel, so it expects a folded panel to
            // exist.
            var folded = LevelEditorConfig.GetBool(this.myComponentPanelName + "_Folded", false);

            if (!folded)
                return this.myPanel.getWindowSize().y;
            else
                return this.myFoldedPanel.GetUnfoldingButtonHeight();
        }


        /**
         * folds or unfolds the component and returns true, if folded
         */
        protected bool ApplyFoldState()
        {
            // Returns the stored flag even when the component is not foldable; in that case no
            // panel is shown or hidden.
            var b = LevelEditorConfig.GetBool(this.myComponentPanelName + "_Folded", false);

            if (this.myIsFoldable)
            {
                this.myFoldedPanel.setActive(b);
                this.myPanel.setActive(!b);
            }

            return b;
        }


        public virtual void OnFoldChanged(bool b)
        { }

        public virtual void apply()
        { }


        #region Events

        /// <summary>
        /// Only stores the flag and fires ComponentFoldedEvent; the panels switch when
        /// ApplyFoldState runs.
        /// </summary>
        private void onFoldPressed(ni.game.based.ui.NIButtonBase pEvent)
        {
            LevelEditorConfig.SetBool(this.myComponentPanelName + "_Folded", true, true);
            GameContext.eventRouter.fireEvent<ComponentFoldedEvent>(new ComponentFoldedEvent(this.myComponentPanelName));
        }

        #endregion Events
    }
}
