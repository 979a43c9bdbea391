/*
 * Shows the collection of found criminal tags with a found/total counter and a progress bar. On
 * creation it lays out the logo, the bottom text panel and the back button. It then shows each tag
 * child whose tag is found, and fades in, once only, those not yet marked as shown. Screen size
 * changes run the panel and back-button layout again.
 */
using ni.game.based;
using ni.game.based.ui;
using ni.game.based.text;
using ni.utils.str;
using ni.ui;
using ni.game.gameresources.events;
using ni.manuscript;
using ni.logic;
using rescueteam.logic;
using ni.camera;
using ni.events;
using UnityEngine;
using Tweening;

namespace rescueteam.ui
{
    public class CriminalTagsWindowFabric : BaseObjectFabric<CriminalTagsWindow>
    {
        public CriminalTagsWindowFabric() : base(false, true)
        {
        }
    }

    public class CriminalTagsWindow : UIWindowBase
    {
        protected override void onCreated()
        {
            base.onCreated();
            
            myTextBarMultiline = getChildByName<ni.ui.Multiline>("TextBarMultiline");
            myInfoText = getChildByName<TextObjectTMP>("InfoText");
            
            setLogoPosition();
            RescueTeamUIHelper.setBottomPanelPositionAndSize(myTextBarMultiline, myInfoText);
            setBackButtonPosition();

            int foundCriminalTagsCount = 0;
            
            // Tag i maps to the child "criminalTag" + i, so the layout needs one child per
            // configured tag.
            for(int i = 0, l = GameConfig.CriminalTagsAmount(); i < l; i++)
            {
                var criminalTag = getChildByName<MeshAnimatorObject>("criminalTag" + i.ToString());

                if(!RescueTeamLogicHelper.isCriminalTagFound(i))
                {
                    criminalTag.setActive(false);
                    
                    continue;
                }
                else
                {
                    criminalTag.setActive(true);  
                }

                // The tag is marked shown right after its fade starts, so the fade plays only the
                // first time a found tag appears in this window.
                if(!RescueTeamLogicHelper.isCriminalTagWasShown(i))
                {
                    var tween = TweenFactory.BuildAlphableFadeTween(criminalTag, false, 0f, 1f, 2f, EaseFunctions.Smooth);
                    
                    TweenManager.addTween(tween);
                    
                    // The fade is stopped and destroyed together with the window, so closing the
                    // window mid-fade leaves no running tween.
                    addDestroyHandler(delegate ()
                    {
                        tween.Stop(false);
                        tween.destroy();
                    });
                    
                    RescueTeamLogicHelper.setCriminalTagShown(i);
                }
                
                ++foundCriminalTagsCount;
            }
            
            myCriminalTagsCounterText = getChildByName<TextObjectTMP>("criminalTagsCounterText");
            
            if(myCriminalTagsCounterText != null)
            {
                // For example, 3 found of 8 gives "3/8" here and a progress of 0.375.
                myCriminalTagsCounterText.setTextAsIs(foundCriminalTagsCount.ToString() + "/" + GameConfig.CriminalTagsAmount().ToString());
            }
            
            myCriminalTagsProgress = getChildByName<NIProgressbarMesh>("criminalTagsProgress");
            
            if(myCriminalTagsProgress != null)
            {
                myCriminalTagsProgress.setValue(foundCriminalTagsCount/(float)GameConfig.CriminalTagsAmount());
            }
        }

        protected override void setLogoPosition()
        {
            // At 4:3 or narrower the logo is hidden; otherwise it gets the small-logo position.
            if(CameraUtils.isCurrentAspect_4x3_OrLess())
            {
                myLogo.setActive(false);
            }
            else
            {
                myLogo.setActive(true);
                RescueTeamUIHelper.setSmallLogoPosition(myLogo);            
            }
        }
        
        protected override void onChangeScreenSize(EditorEvents2.GameEventOne evt)
        {
            // Base handling runs first, then the panel and back button are laid out again for the
            // new size.
            base.onChangeScreenSize(evt);

            RescueTeamUIHelper.setBottomPanelPositionAndSize(myTextBarMultiline, myInfoText);
            setBackButtonPosition();
        }
        
        protected override void setBackButtonPosition()
        {
            RescueTeamUIHelper.setLeftBottomButtonPosition(myBackButtonMesh);
        }

        private ni.ui.Multiline myTextBarMultiline;
        private TextObjectTMP myInfoText;
        private TextObjectTMP myCriminalTagsCounterText;
        private NIProgressbarMesh myCriminalTagsProgress;
    }
}
