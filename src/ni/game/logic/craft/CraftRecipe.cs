/*
 * Loads a crafting recipe from JSON: its name, type, minimum level and a list of features built by
 * FeatureFabric. The feature named "craft" supplies the recipe's cost list, and the variables of
 * its change-variables action serve as the product list. completeCraft first checks that every
 * feature can run its actions. Only then does it have each feature spend and act, in list order,
 * and fire CraftCompleteEvent. The three event classes carry either a recipe name or a recipe
 * object to listeners of the event router.
 */
using Tweening;
using ni.events;
using ni.game.logic.features;
using ni.game.logic.actions;
using ni.game.spots;
using ni.serialization;
using ni.utils;
using ni.utils.calc;
using ni.utils.str;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using UDict = System.Collections.Generic.Dictionary<string, object>;

namespace ni.game.logic.craft
{
    public class CraftRecipe : ISerializable
    {
        private readonly List<FeatureBase> myFeatures = new List<FeatureBase>();
        private List<CalcVarBase> myCost = new List<CalcVarBase>();
        private List<CalcVarBase> myTargetResources = new List<CalcVarBase>();
        
        private Str myName;
        private Str myType;
        private int myMinLevel;
        private bool myIsOpenByUser;

        private static readonly Str str_craft = Str.create("craft");

        public Str getName()
        {
            return myName;
        }

        public Str getType()
        {
            return myType;
        }

        public int getMinLevel()
        {
            return myMinLevel;
        }

        /// <summary>
        /// The recipe is available if the user opened it, or if the access level is at least the
        /// minimum level. For example, with minLevel 5 and accessLevel 3 it is available only when
        /// isOpenByUser is true.
        /// </summary>
        public bool isAvailable(int accessLevel)
        {
            return isOpenByUser() || (getMinLevel() <= accessLevel);
        }

        public bool isOpenByUser()
        {
            return myIsOpenByUser;
        }

        public void setIsOpenByUser(bool isOpen)
        {
            myIsOpenByUser = isOpen;
        }

        public void unSerialize(JsonSerializer jsonCraft)
        {
            myName = jsonCraft.getStr("recipe");
            myType = jsonCraft.getStr("type");
            // minLevel falls back to 0, so a recipe without the key is available at any access
            // level of 0 or more.
            myMinLevel = jsonCraft.getInt("minLevel", 0);

            var arr = jsonCraft.getArray("features");
            for (int j = 0; j < arr.size(); j++)
            {
                var f = FeatureFabric.loadFromJson(arr.getItem(j));
                myFeatures.Add(f);

                // If several features are named "craft", the last one sets cost and product. If
                // none is, both lists stay the empty lists created with the fields.
                if (f.getName() == str_craft)
                {
                    myCost = f.getCost();
                    var action = (ChangeVariablesAction)f.getActionByType(SystemStrings.str_changeVariables);
                    // The product list is the action's own list object, so later changes to the
                    // action's variables show up in getCraftProduct.
                    myTargetResources = action.myVariables;
                }
            }
        }

        public void serialize(JsonSerializer serializer)
        {
        }

        /// <summary>
        /// Returns false without spending anything when any feature cannot act. Otherwise each
        /// feature spends, then runs its actions with a null argument, and the completion event
        /// goes out once after all of them.
        /// </summary>
        public bool completeCraft()
        {
            if (canBeCompletedCraft())
            {
                for (int i = 0; i < myFeatures.Count; i++)
                {
                    FeatureBase feature = myFeatures[i];
                    feature.canDoActionsAndSpend();
                    feature.doActions(null);
                }

                GameContext.eventRouter.fireEvent(new CraftCompleteEvent(this));
                return true;
            }
            return false;
        }

        public bool canBeCompletedCraft()
        {
            // Stops at the first feature that cannot act; an empty feature list yields true.
            for (int i = 0; i < myFeatures.Count; i++)
            {
                if (!myFeatures[i].canDoActions(null))
                {
                    return false;
                }
            } 
            return true;
        }

        /// <summary>
        /// Returns the live list, not a copy, so callers that modify it change the recipe.
        /// </summary>
        public List<CalcVarBase> getCraftCost()
        {
            return myCost;
        }

        public List<CalcVarBase> getCraftProduct()
        {
            return myTargetResources;
        }
    }

    public class CraftRecipeOpenEvent : AbstractEvent
    {
        public string myCraftRecipeName;

        public CraftRecipeOpenEvent(string craftRecipeName)
        {
            myCraftRecipeName = craftRecipeName;
        }
    }

    public class CraftCompleteEvent : AbstractEvent
    {
        public CraftRecipe myCraftRecipe;

        public CraftCompleteEvent(CraftRecipe craftRecipe)
        {
            myCraftRecipe = craftRecipe;
        }
    }

    public class CraftRecipeTimeToUseEvent : AbstractEvent
    {
        public CraftRecipe RECIPE;
        public CraftRecipeTimeToUseEvent(CraftRecipe recipe)
        {
            RECIPE = recipe;
        }
    }
}
