using System.Collections.Generic;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.game.logic;
using ni.game.logic.craft;
using ni.ui;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;
using Tweening;

namespace rescueteam.ui
{
    /// <summary>
    ///     A level panel of resource components ("ResourceComponent0"..., each an "Icon", an "Amount" text and a
    ///     "ProgressBar"), shown while taken. The craft panel gives them to the craft products, the boosters panel
    ///     to the running boosters (special components, found by icon and told their value and time left) and to
    ///     the level's logic resources; the amounts of resources follow their variables.
    /// </summary>
    public class LevelCraftPanel : UIWindowBase
    {
        /// <summary>Icons take the mouse (it does not reach the level through them).</summary>
        public bool isHoverableIcons;

        private readonly List<ResourceComponent> myComponents = new List<ResourceComponent>();

        protected override void onCreated()
        {
            base.onCreated();
            for (BaseObject component = getChildByName("ResourceComponent0"); component != null; component = getChildByName("ResourceComponent" + myComponents.Count))
            {
                myComponents.Add(new ResourceComponent(component));
            }
            reset();
        }

        /// <summary>A component for each craft product, its amount kept up to date.</summary>
        public void initialize()
        {
            foreach (CraftRecipe recipe in GameContext.gameObjectDescriptorManager.getCraftRecipes())
            {
                bindAmount(recipe.getCraftProduct()[0]);
            }
        }

        /// <summary>A component for each of the level's logic resources, its amount kept up to date.</summary>
        public void createVerySpecialResourcesAmountUpdaters()
        {
            foreach (CalcVarBase variable in GameContext.logicManager.getVariables(SystemStrings.str_levelLogicResource))
            {
                bindAmount(variable);
            }
        }

        /// <summary>The component of the icon (a free one takes it) shows the value; it is shown while the value is above zero.</summary>
        public void setSpecialResourceComponentValue(Str iconName, int value)
        {
            ResourceComponent component = getComponent(iconName);
            if (component != null)
            {
                component.setAmount(value);
                component.myObject.setActive(value > 0);
            }
        }

        public void setSpecialResourceComponentProgressBarValue(Str iconName, float value)
        {
            ResourceComponent component = getComponent(iconName);
            if (component != null && component.myProgressBar != null)
            {
                component.myProgressBar.setValue(value);
            }
        }

        public void setSpecialResourceComponentProgressBarVisible(Str iconName, bool isVisible)
        {
            ResourceComponent component = getComponent(iconName);
            if (component != null && component.myProgressBar != null)
            {
                component.myProgressBar.setActive(isVisible);
            }
        }

        /// <summary>Every component is freed and hidden.</summary>
        public override void reset()
        {
            foreach (ResourceComponent component in myComponents)
            {
                component.free();
            }
        }

        private void bindAmount(CalcVarBase variable)
        {
            ResourceComponent component = getComponent(LogicHelper.getIconName(variable.getName()));
            if (component != null)
            {
                component.bind(variable);
            }
        }

        /// <summary>The component showing the icon, else the first free one, given the icon.</summary>
        private ResourceComponent getComponent(Str iconName)
        {
            ResourceComponent free = null;
            foreach (ResourceComponent component in myComponents)
            {
                if (component.myIconName == iconName)
                {
                    return component;
                }
                if (free == null && component.myIconName == null)
                {
                    free = component;
                }
            }
            if (free != null)
            {
                free.setIcon(iconName, isHoverableIcons);
            }
            return free;
        }

        private class ResourceComponent
        {
            public readonly BaseObject myObject;
            public readonly NIProgressbarMesh myProgressBar;
            public Str myIconName;
            private readonly MeshAnimatorObject myIcon;
            private readonly TextObjectTMP myAmount;
            private CalcVarBase myVariable;
            private ulong myListenerId;

            public ResourceComponent(BaseObject component)
            {
                myObject = component;
                myIcon = component.getChildByName<MeshAnimatorObject>("Icon");
                myAmount = component.getChildByName<TextObjectTMP>("Amount");
                myProgressBar = component.getChildByName<NIProgressbarMesh>("ProgressBar");
            }

            public void setIcon(Str iconName, bool isHoverable)
            {
                myIconName = iconName;
                if (myIcon != null)
                {
                    myIcon.setMesh(iconName);
                    if (isHoverable)
                    {
                        myIcon.addCollider(null);
                    }
                }
            }

            public void setAmount(float amount)
            {
                if (myAmount != null)
                {
                    myAmount.setTextAsIs(StringUtils.formatAsInt(amount));
                }
            }

            /// <summary>The component shows the variable's amount from now on.</summary>
            public void bind(CalcVarBase variable)
            {
                myVariable = variable;
                myListenerId = variable.addValueListener((calcVar, oldValue, newValue) => setAmount(newValue));
                setAmount(TypeConvert.asFloat(variable.getValue()));
                myObject.setActive(true);
                if (myProgressBar != null)
                {
                    myProgressBar.setActive(false);
                }
            }

            public void free()
            {
                if (myVariable != null)
                {
                    myVariable.removeValueListener(myListenerId);
                    myVariable = null;
                }
                myIconName = null;
                myObject.setActive(false);
            }
        }
    }
}
