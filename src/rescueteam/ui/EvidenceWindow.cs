/*
 * Shows which evidences are found, with hover popups naming each one, a found/total counter and a
 * progress bar. Evidence i counts as found when its unlock level from evidenceUnlockLevels is
 * completed. A found evidence has its "evidenceTag" icon shown and its "gmstandartsectwoitm" back
 * icon hidden. A per-game-mode count in the user profile plays a sound whenever the found count
 * rises above the stored value. One static popup is shared by all windows of this class.
 */
using System.Collections.Generic;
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
    public class EvidenceWindowFabric : BaseObjectFabric<EvidenceWindow>
    {
        public EvidenceWindowFabric() : base(false, true)
        {
        }
    }

    public class EvidenceWindow : UIWindowBase
    {
        protected override void onCreated()
        {
            base.onCreated();
            for(int i = 0, l = GameConfig.EvidencesAmount(); i < l; i++)
            {
                // Each icon gets hover delegates that show its own title in the shared popup.
                MeshAnimatorObject evidenceIcon = getChildByName<MeshAnimatorObject>("evidenceTag" + i.ToString());
                
                myEvidenceIcons.Add(evidenceIcon);
                
                setupPopup(evidenceIcon, i);
            }

            for(int i = 0, l = GameConfig.EvidencesAmount(); i < l; i++)
            {
                // Back icons are kept by index alongside the front icons, so both lists line up
                // for hideBackEvidence.
                var icon = getChildByName<MeshAnimatorObject>("gmstandartsectwoitm" + i.ToString());
                
                myEvidenceIconsBack.Add(icon);
            }
            
            // The popup is static, so it is created and added to GameContext only for the first
            // window; later windows reuse it.
            if(myEvidenceInfoPopup == null)
            {                
                myEvidenceInfoPopup = ni.game.based.BaseObject.createObject<MapInfoPopup>();
                myEvidenceInfoPopup.initialize(GameConfig.MapInfoPopupShowTimeout(), GameConfig.MapInfoPopupHideTimeout(), 0.25f);

                GameContext.addObject(myEvidenceInfoPopup);
            }
            
            // The popup is hidden right away and again on destroy, so the shared popup never stays
            // up after the window closes.
            myEvidenceInfoPopup.hidePopup(true);
            
            addDestroyHandler(delegate ()
            {
                myEvidenceInfoPopup.hidePopup(true);
            });
            
            myTextBarMultiline = getChildByName<ni.ui.Multiline>("TextBarMultiline");
            myInfoText = getChildByName<TextObjectTMP>("InfoText");
            
            setLogoPosition();
            RescueTeamUIHelper.setBottomPanelPositionAndSize(myTextBarMultiline, myInfoText);
            setBackButtonPosition();

            int foundEvidenceCount = 0;
            
            // Reads evidenceUnlockLevels[i], which holds five levels, so the configured amount
            // must not exceed five.
            for(int i = 0, l = GameConfig.EvidencesAmount(); i < l; i++)
            {
                if(ni.game.logic.LogicHelper.isLevelWasCompletedFullNumber(evidenceUnlockLevels[i]))
                {
                    showEvidence(i);
                    hideBackEvidence(i);
                    ++foundEvidenceCount;
                }
            }

            var profileId = GameContext.gameMode().String;

            // The stored count only grows. With 2 stored and 3 found, 3 is saved and the sound
            // plays; reopening with 3 found plays nothing.
            if(GameContext.userProfile.getIntValue(profileId + "_EVIDENCE_COUNT") < foundEvidenceCount)
            {
                GameContext.userProfile.putIntValue(profileId + "_EVIDENCE_COUNT", foundEvidenceCount);
                
                GameContext.audioManager.playSound("achiev_recieved", false, 8, false);
            }

            myEvidencesCounterText = getChildByName<TextObjectTMP>("evidenceCounterText");
            
            if(myEvidencesCounterText != null)
            {
                // For example, 3 of 5 gives "3/5" here and a progress of 0.6.
                myEvidencesCounterText.setTextAsIs(foundEvidenceCount.ToString() + "/" + GameConfig.EvidencesAmount().ToString());
            }
            
            myEvidencesProgress = getChildByName<NIProgressbarMesh>("evidencesProgress");
            
            if(myEvidencesProgress != null)
            {
                myEvidencesProgress.setValue(foundEvidenceCount/(float)GameConfig.EvidencesAmount());
            }
        }

        private int getFoundEvidenceCount()
        {
            int maxHubLevel = ni.game.logic.LogicHelper.getFirstNotPassedLevel();
            
            if(maxHubLevel > 50)
            {
                return 5;
            }
            
            if(maxHubLevel > 36)
            {
                return 4;
            }
            
            if(maxHubLevel > 20)
            {
                return 3;
            }
            
            if(maxHubLevel > 15)
            {
                return 2;
            }
            
            if(maxHubLevel > 8)
            {
                return 1;
            }

            return 0;
        }

        private void setupNotFoundPopup(MeshAnimatorObject evidenceIcon)
        {
            evidenceIcon.addOnHoverEnterDelegate(delegate()
            {
                myEvidenceInfoPopup.hidePopup(true);
            
                myEvidenceInfoPopup.setTexts("%evidence_not_found%", "", "");
                
                Vector3 pos = evidenceIcon.transform.position;
                
                myEvidenceInfoPopup.showPopup(new Vector3(pos.x, pos.y + 1, pos.z - 2));
            });
            
            evidenceIcon.addOnHoverLeaveDelegate(delegate()
            {
                myEvidenceInfoPopup.hidePopup(false);
            });
        }
        
        private void setupPopup(MeshAnimatorObject evidenceIcon, int index)
        {
            // Hover enter hides the popup at once and sets the title key for this index, so index
            // 2 gives "%evidence_title2%". It then shows the popup one unit above the icon and two
            // units nearer on z.
            evidenceIcon.addOnHoverEnterDelegate(delegate()
            {
                myEvidenceInfoPopup.hidePopup(true);
            
                myEvidenceInfoPopup.setTexts("%evidence_title" + index.ToString() + "%", "", "");
                
                Vector3 pos = evidenceIcon.transform.position;
                
                myEvidenceInfoPopup.showPopup(new Vector3(pos.x, pos.y + 1, pos.z - 2));
            });
            
            // Leaving the icon calls hidePopup with false, unlike the immediate hide on enter.
            evidenceIcon.addOnHoverLeaveDelegate(delegate()
            {
                myEvidenceInfoPopup.hidePopup(false);
            });
        }
        
        /// <summary>
        /// The index matches the order in which onCreated added the icons.
        /// </summary>
        private void showEvidence(int index)
        {
            myEvidenceIcons[index].setActive(true);
        }
        
        protected override void onChangeScreenSize(EditorEvents2.GameEventOne evt)
        {
            // Lays out the bottom panel and back button again after the base resize handling.
            base.onChangeScreenSize(evt);

            RescueTeamUIHelper.setBottomPanelPositionAndSize(myTextBarMultiline, myInfoText);
            setBackButtonPosition();
        }
        
        protected override void setBackButtonPosition()
        {
            RescueTeamUIHelper.setLeftBottomButtonPosition(myBackButtonMesh);
        }

        protected override void setLogoPosition()
        {
            // The logo is hidden at 4:3 or narrower, and otherwise placed as a small logo.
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

        private void hideBackEvidence(int index)
        {
            myEvidenceIconsBack[index].setActive(false);
        }

        private ni.ui.Multiline myTextBarMultiline;
        private TextObjectTMP myInfoText;
        private TextObjectTMP myEvidencesCounterText;
        private NIProgressbarMesh myEvidencesProgress;

        private readonly List<MeshAnimatorObject> myEvidenceIcons = new List<MeshAnimatorObject>();
        private readonly List<MeshAnimatorObject> myEvidenceIconsBack = new List<MeshAnimatorObject>();

        /// <summary>
        /// Static, so all instances share one popup across window openings.
        /// </summary>
        protected static MapInfoPopup myEvidenceInfoPopup;

        /// <summary>
        /// The level that unlocks evidence i; index i matches "evidenceTag" + i.
        /// </summary>
        private static readonly int[] evidenceUnlockLevels = { 15, 20, 35, 44, 49 };
    }
}
