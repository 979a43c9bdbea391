/*
 * Shows one FBI file page by index with left and right paging and scrollable description text.
 * Each page change calls setup again with the new index. Setup rebinds the buttons, clears the
 * slide area and rebuilds its single item, sizing it from the localized text length. The right
 * button stays locked until the player's progress reaches the level configured for the next file,
 * except in debug mode.
 */
using UnityEngine;
using ni.ui;
using ni.core;
using ni.utils.str;
using ni.utils.calc;
using ni.utils.math;

using ni.game.based;
using ni.game.based.ui;
using ni.animation.mesh;
using ni.game.logic;
using ni.game.based.text;
using Tweening;

namespace rescueteam.ui.extra
{
    public class FbiFileWindow: UIWindowBase
    {
        //--------------------------------------------------------------
        public void setup(int index)
        {
            // Title and text keys are built from the index, e.g. index 2 gives "%fbiFile2%".
            setText("secondTitleText", "%fbiFile" + index + "%");
            setText("leftDataText", "%secretData%");

            NIButtonMesh leftButton = getChildByName<NIButtonMesh>("LeftButton");
            // Listeners are cleared first because setup runs again on every page turn; without
            // this each turn would add another handler.
            leftButton.removeAllListeners();
            leftButton.setEnabled(index > GameConfig.FbiFilesMinIndex);
            leftButton.addListener((NIButtonBaseMesh b) => {
                setup(index - 1);
            });

            NIButtonMesh rightButton = getChildByName<NIButtonMesh>("RightButton");
            rightButton.removeAllListeners();
            int firstNotPassedLevel = LogicHelper.getFirstNotPassedLevel();
            // Right is enabled below the max index when debug mode is on or firstNotPassedLevel is
            // not below the next file's "AllowedFromLevel" value. With fbiFile3AllowedFromLevel =
            // 10, index 2 unlocks at firstNotPassedLevel 10 but not at 9.
            rightButton.setEnabled(index < GameConfig.FbiFilesMaxIndex && (GameSettings.DebugMode()
                || !(firstNotPassedLevel < GameConfig.LookupIntByName("fbiFile" + (index + 1) + "AllowedFromLevel"))));
            rightButton.addListener((NIButtonBaseMesh b) => {
                setup(index + 1);
            });

            NISlideAreaNew slideArea = getChildByName<NISlideAreaNew>("SlideArea");
            // Clears the previous page's item before the layout is rebuilt.
            slideArea.resetContent();
            IGridLayout layout = slideArea.getContentContainer();
            layout.setGridItemTemplate("Data/Windows/ExtraBoxFbiFileItem");
            layout.setParameters(1, 0, 0.1f, 0.1f);
            string textString = GameContext.locale.Localize("%fbiFileDescription" + index + "%");
            // Item height is estimated from the character count, with a larger factor for Korean.
            // For 500 characters that is 7.1 + 2.0 = 9.1 in Korean and 7.1 + 0.004 × 500 = 9.1
            // otherwise? No: 7.1 + 2.0 = 9.1 for others and 7.1 + 10.0 = 17.1 for Korean.
            if (GameSettings.Locale() == SystemStrings.str_koLocaleKey)
            {
                layout.setItemHeight(7.1f + (textString.Length * 0.02f));
            } else {
                layout.setItemHeight(7.1f +(textString.Length * 0.004f));
            }
            
            // One item is created, and the callback fills its description and header icon.
            layout.setup(1, (int id, IWindowControl control)=>{
                BaseObject windowControl = (BaseObject)control;
                windowControl.setText("descriptionText", textString);
                MeshAnimatorObject topIcon = windowControl.getChildByName<MeshAnimatorObject>("topIcon");
                if (topIcon!=null)
                {
                    topIcon.setMesh(Str.create("headerencyclopedia" + index));
                    correctStencilMask(topIcon.myMeshAnimator);
                }
            });
            
            slideArea.setWheelEnabled(true);
        }
        //--------------------------------------------------------------
        protected override void setBackButtonPosition()
        {
            RescueTeamUIHelper.setLeftBottomButtonPosition(myBackButtonMesh);
        }
        //--------------------------------------------------------------
        static void correctStencilMask(MeshAnimator meshAnimator)
        {
            // Sets fixed stencil values on the renderer and rebuilds its shader so they take
            // effect; every mesh placed in the slide area goes through this.
            meshAnimator.rendererHolder.StencilMask = 255;
            meshAnimator.rendererHolder.StencilComp = 3;
            meshAnimator.rendererHolder.updateShader();
        }
    }
}
