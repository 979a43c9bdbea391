/*
 * Shows a paged biography for one person by index, built into a single scrollable item. Texts,
 * counts and icons come from keys and config entries named with the index. Blocks are stacked by
 * moving each element to sit below the measured height of the text above it. Star ratings are
 * written inline as "{n}" in two text blocks: the markers are stripped and replaced by rows of
 * star meshes beside the text. Paging calls setup again with the neighbouring index.
 */
using System;
using System.Linq;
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
using ni.animation;
using Tweening;

namespace rescueteam.ui.extra
{
    public class PersonBiographyWindow : UIWindowBase
    {
        //--------------------------------------------------------------
        public void setup(int index)
        {
            setText("secondTitleText", "%biographyPerson" + index + "%");
            setText("leftDataText", "%networkProfile%");

            NIButtonMesh leftButton = getChildByName<NIButtonMesh>("LeftButton");
            // Listeners are cleared first because setup runs again on each page turn.
            leftButton.removeAllListeners();
            leftButton.setEnabled(index > GameConfig.PersonBiographyMinIndex);
            leftButton.addListener((NIButtonBaseMesh b) => {
                setup(index - 1);
            });

            NIButtonMesh rightButton = getChildByName<NIButtonMesh>("RightButton");
            rightButton.removeAllListeners();
            rightButton.setEnabled(index < GameConfig.PersonBiographyMaxIndex);
            rightButton.addListener((NIButtonBaseMesh b) => {
                setup(index + 1);
            });

            NISlideAreaNew slideArea = getChildByName<NISlideAreaNew>("SlideArea");
            // Clears the previous person's item before rebuilding.
            slideArea.resetContent();
            IGridLayout layout = slideArea.getContentContainer();
            layout.setGridItemTemplate("Data/Windows/ExtraBoxPersonBiographyItem");
            layout.setParameters(1, 0, 0.1f, 0.1f);
            
            // Blocks 3 and 5 are localized up front because the item height depends on their
            // lengths.
            string text3 = GameContext.locale.Localize("%biographyPerson" + index + "TextBlock3%");
            string text5 = GameContext.locale.Localize("%biographyPerson" + index + "TextBlock5%");
            int textCharsCount = text3.Length + text5.Length;
            
            // Height grows with the character count of blocks 3 and 5. For 1000 characters that is
            // 40 in Korean and 22 otherwise.
            if (GameSettings.Locale() == SystemStrings.str_koLocaleKey)
            {
                layout.setItemHeight(20f + (textCharsCount * 0.02f));
            } else {
                layout.setItemHeight(18f + (textCharsCount * 0.004f));
            }
            
            // Fills the single item top to bottom; each title or block is moved using the measured
            // height of the text above it.
            layout.setup(1, (int id, IWindowControl control)=>{
                BaseObject windowControl = (BaseObject)control;
                
                MeshAnimatorObject topIcon = windowControl.getChildByName<MeshAnimatorObject>("topIcon");
                topIcon.setMesh(Str.create("headerprofile" + index));
                correctStencilMask(topIcon.myMeshAnimator);
                
                // Friend, follower and group counts come from config entries named with the index.
                windowControl.setText("friendsCountText", GameConfig.LookupIntByName("biographyFriends" + index).ToString());
                windowControl.setText("followersCountText", GameConfig.LookupIntByName("biographyFollowers" + index).ToString());
                windowControl.setText("groupsCountText", GameConfig.LookupIntByName("biographyGroups" + index).ToString());
                
                MeshAnimatorObject secondIcon = windowControl.getChildByName<MeshAnimatorObject>("secondIcon");
                secondIcon.setMesh(Str.create("extrarprofileint" + index));
                correctStencilMask(secondIcon.myMeshAnimator);
                
                TextObjectTMP textBlock1 = windowControl.getChildByName<TextObjectTMP>("textBlock1");
                textBlock1.setText("%biographyPerson" + index + "TextBlock1%");
                
                TextObjectTMP textBlock2 = windowControl.getChildByName<TextObjectTMP>("textBlock2");
                textBlock2.setText("%biographyPerson" + index + "TextBlock2%");
                
                float distance = 0.33f;
                TextObjectTMP title1 = windowControl.getChildByName<TextObjectTMP>("title1");
                title1.setText("%biographyPerson" + index + "Title1%");
                Vector3 position = title1.transform.localPosition;
                // Title 1 sits below the taller of the two first blocks. If the taller is 2.1
                // high, y becomes -2.1 - 0.33 = -2.43.
                title1.transform.localPosition = ComponentUtils.changeY(position, -Mathf.Max(textBlock1.getTextHeight(), textBlock2.getTextHeight()) - distance);
                
                TextObjectTMP textBlock3 = windowControl.getChildByName<TextObjectTMP>("textBlock3");
                textBlock3.setText(text3);
                Vector3 position2 = textBlock3.transform.localPosition;
                textBlock3.transform.localPosition = ComponentUtils.changeY(position2, -title1.getTextHeight() - distance);
                
                TextObjectTMP title2 = windowControl.getChildByName<TextObjectTMP>("title2");
                title2.setText("%biographyPerson" + index + "Title2%");
                Vector3 position3 = title2.transform.localPosition;
                title2.transform.localPosition = ComponentUtils.changeY(position3, -textBlock3.getTextHeight() - distance);
                
                MeshAnimatorObject achieveIcon0 = windowControl.getChildByName<MeshAnimatorObject>("achieveIcon0");
                achieveIcon0.setMesh(GameConfig.LookupStringByName("biographyAchieveIcon0_" + index));
                correctStencilMask(achieveIcon0.myMeshAnimator);
                MeshAnimatorObject achieveIcon1 = windowControl.getChildByName<MeshAnimatorObject>("achieveIcon1");
                achieveIcon1.setMesh(GameConfig.LookupStringByName("biographyAchieveIcon1_" + index));
                correctStencilMask(achieveIcon1.myMeshAnimator);
                MeshAnimatorObject achieveIcon2 = windowControl.getChildByName<MeshAnimatorObject>("achieveIcon2");                
                achieveIcon2.setMesh(GameConfig.LookupStringByName("biographyAchieveIcon2_" + index));
                correctStencilMask(achieveIcon2.myMeshAnimator);
                
                windowControl.setText("title3", "%biographyPerson" + index + "Title3%");
                TextObjectTMP textBlock4 = windowControl.getChildByName<TextObjectTMP>("textBlock4");
                // The text is split at '{'. Each later segment starts with a count ending at '}',
                // so every '{' needs a matching '}', or Substring gets length -1 and throws. For
                // "A{3}\nB{2}", row 0 gets 3 stars and row 1 gets 2. Stars sit 0.31 apart and rows
                // 0.33 apart, and the shown text becomes "A\nB".
                string[] splittedText = GameContext.locale.Localize("%biographyPerson" + index + "TextBlock4%").Split(new char[]{'{'});
                DisplayObject starsHolder1 = windowControl.getChildByName<DisplayObject>("starsHolder1");
                for(int i=1; i<splittedText.Length; i++)
                {
                    string current = splittedText[i];
                    int pos = current.IndexOf('}');
                    int count = NIMathUtils.ParseToInt(current.Substring(0, pos));
                    splittedText[i] = current.Substring(pos + 1);
                    for(int c=0; c<count; c++)
                    {
                        MeshAnimator star = createStar();
                        starsHolder1.addChild(star, new Vector3(c * 0.31f, -(i - 1) * 0.33f, 0));
                    }
                }
                textBlock4.setText(string.Join("", splittedText));
                Vector3 textBlockPosition = starsHolder1.transform.localPosition;
                // The star holder moves to 0.5 past the stripped text's width and keeps its y and
                // z.
                starsHolder1.transform.localPosition = new Vector3(textBlock4.getTextWidth() + 0.5f, textBlockPosition.y, textBlockPosition.z);
                
                TextObjectTMP title4 = windowControl.getChildByName<TextObjectTMP>("title4");
                title4.setText("%biographyPerson" + index + "Title4%");
                Vector3 position4 = title4.transform.localPosition;
                title4.transform.localPosition = ComponentUtils.changeY(position4, -textBlock4.getTextHeight() - distance);
                
                TextObjectTMP textBlock5 = windowControl.getChildByName<TextObjectTMP>("textBlock5");
                textBlock5.setText(text5);
                
                TextObjectTMP textBlock6 = windowControl.getChildByName<TextObjectTMP>("textBlock6");
                Vector3 position5 = textBlock6.transform.localPosition;
                // Block 6 is placed below block 5 with a 0.45 gap, then parsed for stars the same
                // way as block 4.
                textBlock6.transform.localPosition = ComponentUtils.changeY(position5, -textBlock5.getTextHeight() - 0.45f);
                string[] splittedStarsText = GameContext.locale.Localize("%biographyPerson" + index + "TextBlock6%").Split(new char[]{'{'});
                DisplayObject starsHolder2 = windowControl.getChildByName<DisplayObject>("starsHolder2");
                for(int i=1; i<splittedStarsText.Length; i++)
                {
                    string current = splittedStarsText[i];
                    int pos = current.IndexOf('}');
                    int count = NIMathUtils.ParseToInt(current.Substring(0, pos));
                    splittedStarsText[i] = current.Substring(pos + 1);
                    for(int c=0; c<count; c++)
                    {
                        MeshAnimator star = createStar();
                        starsHolder2.addChild(star, new Vector3(c * 0.31f, -(i - 1) * 0.33f, 0));
                    }
                }
                textBlock6.setText(string.Join("", splittedStarsText));
                Vector3 starPosBlock5 = starsHolder2.transform.localPosition;
                starsHolder2.transform.localPosition = new Vector3(textBlock6.getTextWidth() + 0.5f, starPosBlock5.y, starPosBlock5.z);
                
                
                TextObjectTMP title5 = windowControl.getChildByName<TextObjectTMP>("title5");
                title5.setText("%biographyPerson" + index + "Title5%");
                Vector3 position6 = title5.transform.localPosition;
                // Title 5 sits below block 6 with a wider 0.72 gap.
                title5.transform.localPosition = ComponentUtils.changeY(position6, -textBlock6.getTextHeight() - 0.72f);
                
            });
            
            slideArea.setWheelEnabled(true);
        }
        //--------------------------------------------------------------
        static Str str_smallstartimer1 = Str.create("smallstartimer1");
        //--------------------------------------------------------------
        private MeshAnimator createStar()
        {
            // Each star is created from the resource, given the stencil settings, held on frame 0
            // of idle0, and named "star".
            MeshAnimator star = ni.animation.AnimatorRegistry.createFromResource<MeshAnimator>(str_smallstartimer1, false, false, null, false);
            correctStencilMask(star);
            star.setSequence(SystemStrings.str_idle0, SequenceSwitchType.Normal);
            star.setFrame(0);
            star.name = "star";
            return star;
        }
        //--------------------------------------------------------------
        protected override void setBackButtonPosition()
        {
            RescueTeamUIHelper.setLeftBottomButtonPosition(myBackButtonMesh);
        }
        //--------------------------------------------------------------
        static void correctStencilMask(MeshAnimator meshAnimator)
        {
            // Same stencil setup as in the other extra windows: fixed mask and comparison values,
            // then a shader rebuild so they apply.
            meshAnimator.rendererHolder.StencilMask = 255;
            meshAnimator.rendererHolder.StencilComp = 3;
            meshAnimator.rendererHolder.updateShader();
        }
    }
}
