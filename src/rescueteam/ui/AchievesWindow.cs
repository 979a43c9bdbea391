/*
 * Lists every achievement in a scrolling grid under a "completed/total" counter. onCreated finds
 * the slider and counter label and runs setup once. setup sets the grid's item template and fills
 * each row from a callback keyed by achievement index. It then writes the counter, scrolls to the
 * start and sizes the wheel step. Completed rows show the achievement's icon and a checked box,
 * other rows a fixed placeholder icon; the logo is hidden on 4:3 or narrower screens.
 */
namespace rescueteam.ui
{
    using ni.animation.mesh;
    using ni.camera;
    using ni.game.achievements;
    using ni.game.based;
    using ni.game.based.text;
    using ni.game.based.ui;
    using ni.ui;
    using ni.utils.str;
    using UnityEngine;
    using UnityEngine.Rendering;

    public class AchievesWindow : UIWindowBase
    {
        private NISlideAreaNew mySlider;
        private TextObjectTMP myCollectedText;

        /// <summary>
        /// Gap, in local units, between the name and description inside a row.
        /// </summary>
        private const float lineSpacing = .03f;

        protected override void onCreated()
        {
            base.onCreated();

            this.mySlider = this.getChildByName<NISlideAreaNew>("NISlideAreaNew");
            this.myCollectedText = this.getChildByName<TextObjectTMP>("CollectedText");

            this.setup();
        }

        private void setup()
        {
            IGridLayout contentContainer = mySlider.getContentContainer();
            contentContainer.setGridItemTemplate("Data/Windows/AchievesBoxItem");
            contentContainer.setParameters(1, 0, 0, 0);
            // Called once per row with its index, which goes straight to
            // AchieveManager.getAchieve. A null achievement gets a plain "not defined" text
            // instead of the normal content.
            contentContainer.setup((uint)AchieveManager.getAchievesCount(), delegate (int id, IWindowControl item)
            {
                Achieve achieve = AchieveManager.getAchieve(id);
                BaseObject baseObject = (BaseObject)item;
                MeshAnimatorObject achieveIcon = baseObject.getChildByName<MeshAnimatorObject>("achieveLogo");
                TextObjectTMP achieveName = baseObject.getChildByName<TextObjectTMP>("achieveName");
                TextObjectTMP achieveDesc = baseObject.getChildByName<TextObjectTMP>("achieveDesc");
                NICheckboxMesh achieveCheckbox = baseObject.getChildByName<NICheckboxMesh>("achieveCheckbox");

                if (achieve != null)
                {
                    achieveName.setText(achieve.getNameKey());
                    achieveDesc.setText(achieve.getDescriptionKey());

                    var nameHeight = achieveName.getTextHeight();
                    var descHeight = achieveDesc.getTextHeight();

                    // Total height of the name-plus-description block. With name 0.1 and
                    // description 0.2 this is 0.33, which puts the name at Y 0.165 - 0.05 = 0.115
                    // and the description at Y -0.05 - 0.03 = -0.08.
                    var middle = nameHeight + descHeight + lineSpacing;

                    achieveName.transform.localPosition = new Vector3(achieveName.transform.localPosition.x, middle / 2f - nameHeight / 2f, achieveName.transform.localPosition.z);
                    achieveDesc.transform.localPosition = new Vector3(0f, -nameHeight / 2f - lineSpacing, -0.01f);

                    if (achieveIcon != null)
                    {
                        // Achievements not yet completed show the fixed "achico0" mesh in place of
                        // their own icon.
                        achieveIcon.setMesh(achieve.getCompleted() ? achieve.getIcon() : Str.create("achico0"));
                        correctStencilMask(achieveIcon.myMeshAnimator);
                    }

                    if (achieveCheckbox != null)
                    {
                        achieveCheckbox.setChecked(achieve.getCompleted());
                        correctStencilMask(achieveCheckbox.myMeshAnimator);
                    }
                }
                else
                {
                    achieveName.setTextAsIs("Achieve" + id + " is not defined");
                    achieveDesc.setTextAsIs("Achieve" + id + " is not defined");
                }
            });

            var achieveCount = AchieveManager.getAchievesCount();

            // An empty label gets a plain "completed/total". Otherwise its text is used as a
            // format template and replaced with the filled result, which works because setup runs
            // only once.
            if (string.IsNullOrEmpty(this.myCollectedText.getText()))
            {
                this.myCollectedText.setText(AchieveManager.getCompletedAchievesCount() + "/" + achieveCount);
            }
            else
            {
                this.myCollectedText.setText(string.Format(this.myCollectedText.getText(), AchieveManager.getCompletedAchievesCount() + "/" + achieveCount));
            }

            mySlider.setContentPosition(0f);

            if (achieveCount > 0)
            {
                // The wheel step shrinks as the list grows, 3 / (2 * count): 20 achievements give
                // 0.075. The count check avoids dividing by zero.
                mySlider.setWheelStep(3f / (2 * (float)achieveCount));
            }
        }

        /// <summary>
        /// Sets the renderer's stencil mask to 255 and the comparison to Equal. updateShader then
        /// applies the new settings to the row graphics.
        /// </summary>
        private static void correctStencilMask(MeshAnimator meshAnimator)
        {
            meshAnimator.rendererHolder.StencilMask = 255;
            meshAnimator.rendererHolder.StencilComp = (int)CompareFunction.Equal;
            meshAnimator.rendererHolder.updateShader();
        }

        protected override void setBackButtonPosition()
        {
            RescueTeamUIHelper.setLeftBottomButtonPosition(this.myBackButtonMesh);
        }

        protected override void setLogoPosition()
        {
            // On 4:3 or narrower aspects the logo is hidden and not positioned.
            if (CameraUtils.isCurrentAspect_4x3_OrLess())
            {
                myLogo.setActive(false);
                return;
            }

            myLogo.setActive(true);

            RescueTeamUIHelper.setSmallLogoPosition(this.myLogo);
        }
    }
}
