/*
 * Gives an object four float calc variables (x, y, width, height) and a list of links to rules it
 * shares with other holders. Each link stores one CalcRule and the two holders it joins, and the
 * same link object goes into the lists of both holders, so either side can find it. Removal takes
 * the link out of both lists and calls removeRule on its rule. The list is created lazily by
 * getAlignmentLinks, so holders that never get a rule allocate none.
 */
using System.Collections.Generic;
using ni.utils.calc;
using ni.utils.str;

namespace ni.ui.alignment {
    public class AlignmentHolder {

        /// <summary>
        /// These instance initializers can use the static names declared below because C# runs
        /// static initializers before the first instance is built.
        /// </summary>
        private readonly CalcVarFloat myCalcVarX = new CalcVarFloat(str_x, 0, 0, "");
        private readonly CalcVarFloat myCalcVarY = new CalcVarFloat(str_y, 0, 0, "");
        private readonly CalcVarFloat myCalcVarHeight = new CalcVarFloat(str_height, 0, 0, "");
        private readonly CalcVarFloat myCalcVarWidth = new CalcVarFloat(str_width, 0, 0, "");

        private static readonly Str str_x = Str.create("x");
        private static readonly Str str_y = Str.create("y");
        private static readonly Str str_width = Str.create("width");
        private static readonly Str str_height = Str.create("height");

        private List<RuleLink> myAlignmentLinks;

        /// <summary>
        /// One shared link object is appended to both lists, so the later reference-based Remove
        /// calls find it from either side.
        /// </summary>
        public void addAlignmentRule(AlignmentHolder linkedObject, CalcRule rule) {
            RuleLink link = new RuleLink();
            link.myCalcRule = rule;
            link.Origin = this;
            link.Other = linkedObject;
            _addAlignmentRule(link);
            linkedObject._addAlignmentRule(link);
        }

        private class RuleLink {
            public AlignmentHolder Origin, Other;
            public CalcRule myCalcRule;
        }

        public void removeAlignmentRules(AlignmentHolder linkedObject) {
            List<RuleLink> links = getAlignmentLinks();
            // Removing a link from this holder's list shifts later entries down by one, so the i--
            // makes the loop read the same index again instead of skipping an entry.
            for(int i = 0; i < links.Count; i++) {
                RuleLink link = links[i];
                if(link.Origin == linkedObject || link.Other == linkedObject) {
                    _removeAlignmentRule(link);
                    linkedObject._removeAlignmentRule(link);
                    link.myCalcRule.removeRule();
                    i--;
                }
            }
        }

        /// <summary>
        /// Links are matched by reference to the rule object, so every link that carries this exact
        /// rule is removed from both of its holders.
        /// </summary>
        public void removeAlignmentRule(CalcRule rule) {
            List<RuleLink> links = getAlignmentLinks();
            for(int i = 0; i < links.Count; i++) {
                RuleLink link = links[i];
                if(link.myCalcRule == rule) {
                    link.Origin._removeAlignmentRule(link);
                    link.Other._removeAlignmentRule(link);
                    link.myCalcRule.removeRule();
                    i--;
                }
            }
        }

        public bool hasAlignmentRule(AlignmentHolder linkedObject) {
            List<RuleLink> links = getAlignmentLinks();
            for(int i = 0; i < links.Count; i++) {
                RuleLink link = links[i];
                if(link.Origin == linkedObject || link.Other == linkedObject) {
                    return true;
                }
            }
            return false;
        }

        public void removeAlignmentRules() {
            List<RuleLink> links = getAlignmentLinks();
            // The other holder's list is trimmed on every step, but this list keeps all its
            // entries until the single Clear after the loop, so the indices stay valid while
            // iterating.
            for(int i = 0; i < links.Count; i++) {
                RuleLink link = links[i];
                link.myCalcRule.removeRule();
                if(link.Origin == this) {
                    link.Other._removeAlignmentRule(link);
                } else{
                    link.Origin._removeAlignmentRule(link);
                }
            }
            links.Clear();
        }

        public CalcVarFloat getWidthCalcVar() {
            return myCalcVarWidth;
        }

        public CalcVarFloat getHeightCalcVar() {
            return myCalcVarHeight;
        }

        public CalcVarFloat getAbsoluteX() {
            return myCalcVarX;
        }

        public CalcVarFloat getAbsoluteY() {
            return myCalcVarY;
        }

        /// <summary>
        /// Every list access in the class goes through here, so the null field is replaced on first
        /// use and never read directly.
        /// </summary>
        private List<RuleLink> getAlignmentLinks() {
            if (myAlignmentLinks == null) {
                myAlignmentLinks = new List<RuleLink>();
            }
            return myAlignmentLinks;
        }

        private void _addAlignmentRule(RuleLink link) {
            getAlignmentLinks().Add(link);
        }

        private void _removeAlignmentRule(RuleLink link) {
            getAlignmentLinks().Remove(link);
        }
    }
}
