using ni.game.based;

namespace ni.ui.tooltip
{
    /// <summary>A tooltip: the content it makes (getContent) lies under it, set up for the object it tells about.</summary>
    public abstract class TooltipBase : BaseObject
    {
        protected abstract BaseObject getContent();

        /// <summary>Called once the content is in place.</summary>
        protected virtual void onSetup(BaseObject tooltipOwner)
        {
        }

        public virtual void setup(BaseObject tooltipOwner)
        {
            addChild(getContent());
            onSetup(tooltipOwner);
        }
    }
}
