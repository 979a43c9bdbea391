/*
 * Builds the level map screen. On creation it finds its child objects and centres the scrollable
 * map on the level to play. It then wires each level button with hover highlights and an info
 * popup, and enables the shop, evidence and tags buttons according to progress. The two popups are
 * static, so every map window shares them: each onCreated hides them and the destroy handler hides
 * them again. Hovering a button locks map scrolling and leaving unlocks it. A tutorial variable
 * listener controls whether bonus-button popups may show, and the screen-size, update and
 * activation events re-run layout, popup tracking and availability checks.
 */
using ni.game.logic;
using ni.utils.str;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.ui;
using ni.camera;
using rescueteam.logic;
using UnityEngine;
using ni.utils.calc;
using ni.utils.math;
using Tweening;
using EditorEvents;
using EditorEvents2;
using Editor;

namespace rescueteam.ui
{
    public class RescueTeamMapWindow : MapWindow
    {
        /// <summary>
        /// Locale key for the footer text. Its localized value is passed through string.Format with
        /// the passed-level count and the total level count.
        /// </summary>
        private static readonly Str PASSED_LEVELS = Str.create("%passed_levels%");
        /// <summary>
        /// Supplies the mesh name for open level icons from a static field; mapIconLocked below
        /// does the same for locked ones.
        /// </summary>
        protected override Str mapIconOpen => myMapIconOpen;
        private static readonly Str myMapIconOpen = Str.create("mapico0");

        protected override Str mapIconLocked => myMapIconLocked;
        private static readonly Str myMapIconLocked = Str.create("gmapico0");

        private BaseObject myBackMap;
        private Multiline myTextBarMultiline;
        private NIButtonMesh myPlayButton;
        private NIButtonMesh myShopButton;
        private TextObjectTMP myShopPointsText;
        private NIButtonMesh myEvidenceButton;
        private NIButtonMesh myCriminalTagsButton;
        private NIContainer myItemsFoundContainer;
        private NIContainer myItemsFoundContainerStandartright;
        private NIContainer myItemsFoundContainerStandartleft;
        private TextObjectTMP myInfoText;

        /// <summary>
        /// These three are static, so every instance of this window shares them. The popups are
        /// created only by an onCreated that finds them null; later windows reuse them and hide
        /// them again.
        /// </summary>
        private static BonusButtonInfoPopup myBonusButtonInfoPopup;
        private static MapInfoPopup myMapInfoPopup;
        /// <summary>
        /// Transform of the last hovered level button. onUpdateEvent reads it every frame so the
        /// level popup follows that button.
        /// </summary>
        private static Transform myTransformForPopup;

        /// <summary>
        /// A single hover highlight reused for all level buttons. It is created on the first hover,
        /// reparented to each hovered button and deactivated on leave.
        /// </summary>
        private BaseObject myLevelButtonHoverHighlight;
        private static readonly Str levelToPlayHighlightName = Str.create("blueselector");
        private static readonly Str levelHoveredHighlightName = Str.create("selectorSmall");

        /// <summary>
        /// The right-hand containers are placed at maxX + offset and the left one at minX - offset,
        /// so with -1.3 each sits 1.3 units inside its screen edge.
        /// </summary>
        private const float itemContainerXOffset = -1.3f;
        private const float itemContainerStandartrightXOffset = -1.3f;
        private const float itemContainerStandartleftXOffset = -1.3f;

        /// <summary>
        /// Set to false while the tutorial variable is positive. It gates only the popups of the
        /// shop, evidence, tags and bonus buttons; the level popup does not check it.
        /// </summary>
        private bool myIsBonusButtonInfoPopupShowEnabled = true;


        protected override void onCreated()
        {
            base.onCreated();
            // Must be fetched before setLogoPosition, which hides or places it.
            myLogo = getChildByName<MeshAnimatorObject>("Logo");

            myBackMap = getChildByName<BaseObject>("backgroundContainer");
            if (myBackMap != null) {
                setLayerScrollable(myBackMap, 36.8f, 19.2f);
            }

            setLogoPosition();


            myTextBarMultiline = getChildByName<Multiline>("TextBarMultiline");
            myInfoText = getChildByName<TextObjectTMP>("InfoText");

            // The footer is laid out and filled only when both the bar and its text exist. For
            // example, with 12 passed levels in normal mode and LevelsNumber 60, the format
            // arguments are "12" and "60"; in extra mode the total comes from ExtraLevelsNumber
            // instead.
            if (myTextBarMultiline && myInfoText != null) {
                RescueTeamUIHelper.setBottomPanelPositionAndSize(myTextBarMultiline, myInfoText);
                string passedLvlText = GameContext.locale.LocalizeKey(PASSED_LEVELS);
                passedLvlText = string.Format(passedLvlText,
                    StringUtils.formatAsInt(LogicHelper.getPassedLevelsCount()),
                    (LogicHelper.isExtraMode() ? GameSettings.ExtraLevelsNumber() : GameSettings.LevelsNumber()).ToString());
                myInfoText.setTextAsIs(passedLvlText);
            }

            // Both popups are built once and registered with GameContext. The third initialize
            // argument, 0.25, is the same for each.
            if (myMapInfoPopup == null) {
                myMapInfoPopup = createObject<MapInfoPopup>();
                myMapInfoPopup.initialize(GameConfig.MapInfoPopupShowTimeout(), GameConfig.MapInfoPopupHideTimeout(), 0.25f);
                GameContext.addObject(myMapInfoPopup);
            }

            // Hidden immediately on every creation, because the static popup may still be showing
            // from an earlier window. The map popup is also enabled again here.
            myMapInfoPopup.hidePopup(true);
            myMapInfoPopup.enablePopup(true);


            if (myBonusButtonInfoPopup == null) {
                myBonusButtonInfoPopup = createObject<BonusButtonInfoPopup>();
                myBonusButtonInfoPopup.initialize(GameConfig.MapInfoPopupShowTimeout(), GameConfig.MapInfoPopupHideTimeout(), 0.25f);
                GameContext.addObject(myBonusButtonInfoPopup);
            }

            myBonusButtonInfoPopup.hidePopup(true);


            // Reset so that a new window accepts one Play click. The play handler sets it, and
            // after that it ignores further clicks and suppresses level popups.
            myIsPlayButtonPressed = false;

            // Centres the map on the level to play before the per-button setup below runs.
            initBack();
            // Every descendant NIButtonMesh whose name starts with PlayLevelButton gets the number
            // parsing, highlight and popup wiring of setLevelButtonState.
            forEachChildren<NIButtonMesh>((child) => {
                if (child.name.StartsWith("PlayLevelButton")) {
                    setLevelButtonState((NIButtonMesh)child);
                }
                return true;
            }, true);

            myShopButton = getChildByName<NIButtonMesh>("ShopButton");
            if (myShopButton != null) {
                // The shop is available when debug and cheat modes are both on, in extra mode, or
                // once the first unpassed level reaches ShopAvailableFromLevel. For example, if
                // that setting is 5, a first unpassed level of 4 keeps the button disabled and 5
                // enables it.
                bool isShopAvailable = (GameSettings.DebugMode() && GameSettings.CheatMode()) ||
                                       LogicHelper.isExtraMode() || GameConfig.ShopAvailableFromLevel <= LogicHelper.getFirstNotPassedLevel();
                myShopButton.setEnabled(isShopAvailable);
                // The hover text uses the value captured above, while onSetActive later recomputes
                // only the enabled state. On hover, any open popup is hidden at once, the title or
                // unavailable key is set, and the popup is shown 2 units below the button.
                myShopButton.addOnHoverEnterDelegate(() => {
                    setScrollLocked(true);
                    if (myIsBonusButtonInfoPopupShowEnabled) {
                        myBonusButtonInfoPopup.hidePopup(true);
                        myBonusButtonInfoPopup.setTexts(isShopAvailable ? "%shop_title%" : "%shop_unavailable%");
                        Vector3 buttonPos = myShopButton.transform.position;
                        myBonusButtonInfoPopup.showPopup(new Vector3(buttonPos.x ,buttonPos.y - 2.0f, buttonPos.z));
                    }
                });
                // Leaving the button undoes the hover: scrolling unlocks and the popup hides.
                myShopButton.addOnHoverLeaveDelegate(() => {
                    setScrollLocked(false);
                    myBonusButtonInfoPopup.hidePopup();
                });
            }
            myShopPointsText = getChildByName<TextObjectTMP>("ShopPointsText");
            // The coin total is written here and again on every onSetActive.
            RescueTeamLogicHelper.setTotalCoinsText(myShopPointsText);


            myEvidenceButton = getChildByName<NIButtonMesh>("EvidenceButton");
            if (myEvidenceButton != null) {
                // Uses the same rule as the shop but with EvidenceAvailableFromLevel, and the same
                // popup placement 2 units below the button.
                bool isEvidenceAvailable = (GameSettings.DebugMode() && GameSettings.CheatMode()) ||
                                           LogicHelper.isExtraMode() || GameConfig.EvidenceAvailableFromLevel <= LogicHelper.getFirstNotPassedLevel();
                myEvidenceButton.setEnabled(isEvidenceAvailable);
                myEvidenceButton.addOnHoverEnterDelegate(() => {
                    setScrollLocked(true);
                    if (myIsBonusButtonInfoPopupShowEnabled) {
                        myBonusButtonInfoPopup.hidePopup(true);
                        myBonusButtonInfoPopup.setTexts(isEvidenceAvailable ? "%evidence_title%" : "%evidence_unavailable%");
                        Vector3 buttonPos = myEvidenceButton.transform.position;
                        myBonusButtonInfoPopup.showPopup(new Vector3(buttonPos.x ,buttonPos.y - 2.0f, buttonPos.z));
                    }
                });
                myEvidenceButton.addOnHoverLeaveDelegate(() => {
                    setScrollLocked(false);
                    myBonusButtonInfoPopup.hidePopup();
                });
            }


            myCriminalTagsButton = getChildByName<NIButtonMesh>("CriminalTagsButton");
            if (myCriminalTagsButton != null) {
                // Unlike the shop and evidence buttons, extra mode does not enable this one.
                // Outside debug with cheats, it needs the first unpassed level to be 51 or more,
                // and onSetActive does not recheck it.
                bool isCrimeTagsAvailable = (GameSettings.DebugMode() && GameSettings.CheatMode()) ||
                                            51 <= LogicHelper.getFirstNotPassedLevel();
                myCriminalTagsButton.setEnabled(isCrimeTagsAvailable);
                myCriminalTagsButton.addOnHoverEnterDelegate(() => {
                    setScrollLocked(true);
                    if (myIsBonusButtonInfoPopupShowEnabled) {
                        myBonusButtonInfoPopup.hidePopup(true);
                        myBonusButtonInfoPopup.setTexts(isCrimeTagsAvailable ? "%Titletags%" : "%collection_unavailable%");
                        Vector3 buttonPos = myCriminalTagsButton.transform.position;
                        myBonusButtonInfoPopup.showPopup(new Vector3(buttonPos.x ,buttonPos.y - 2.0f, buttonPos.z));
                    }
                });
                myCriminalTagsButton.addOnHoverLeaveDelegate(() => {
                    setScrollLocked(false);
                    myBonusButtonInfoPopup.hidePopup();
                });
            }


            myPlayButton = getChildByName<NIButtonMesh>("PlayButton");
            if (myPlayButton != null) {
                myPlayButton.addListener(btn => {
                    if (!myIsPlayButtonPressed) {
                        myIsPlayButtonPressed = true;
                        // Locks all buttons, then asks the app, cast to RescueTeamBootManager, to
                        // play the level to play, passed as its decimal string.
                        lockAllButtons();
                        (GameContext.getApp() as RescueTeamBootManager).playLevel(LogicHelper.getLevelToPlay().ToString());
                    }
                });
            }
            // Places the play button in the bottom-right corner; onChangeScreenSize repeats this.
            setPlayButtonPosition();


            NIButtonMesh backToImperiyButton = getChildByName<NIButtonMesh>("OlympusButton");
            if (backToImperiyButton != null) {
                // This button gets only scroll locking on hover, with no popup.
                backToImperiyButton.addOnHoverEnterDelegate(() => setScrollLocked(true));
                backToImperiyButton.addOnHoverLeaveDelegate(() => setScrollLocked(false));
            }

            CalcVarBase tutorialVar = GameContext.logicManager.getVariable(SystemStrings.str_IsTutorialActive);
            // The returned id is kept so the destroy handler can remove exactly this listener.
            ulong tutorialVarListenerId = tutorialVar.addValueListener((CalcVarBase calcVar, float oldValue, float newValue) => {
                // A positive value means the tutorial is active: both popups hide immediately and
                // bonus-button popups stay off until the value is zero or below.
                if (TypeConvert.asFloat(newValue) > 0.0f) {
                    myMapInfoPopup.hidePopup(true);
                    myBonusButtonInfoPopup.hidePopup(true);
                    myIsBonusButtonInfoPopupShowEnabled = false;
                }
                else {
                    myIsBonusButtonInfoPopupShowEnabled = true;
                }
            });

            // The popups are static and outlive this window, so they are hidden on destroy. The
            // listener is removed so the variable stops calling into this window.
            addDestroyHandler(() => {
                myMapInfoPopup.hidePopup(true);
                myBonusButtonInfoPopup.hidePopup(true);
                tutorialVar.removeValueListener(tutorialVarListenerId);
            });
        }


        //[item]
        private void initBonusButton(string buttonName, int titleIndes, Str iconName, int showAfterLevel)
        {
            // When level showAfterLevel was fully completed, the button shows iconName and its
            // hover popup key is built from the index; for example, index 3 gives "%sert_bug3%",
            // shown 1.8 units left of the button. Otherwise the button gets the lock mesh and no
            // popup.
            if (myItemsFoundContainer != null) {
                NIButtonMesh bonusButton = myItemsFoundContainer.getChildByName<NIButtonMesh>(buttonName);
                if (LogicHelper.isLevelWasCompletedFullNumber(showAfterLevel)) {
                    bonusButton.setMesh(iconName);
                    bonusButton.addOnHoverEnterDelegate(() => {
                        if (myIsBonusButtonInfoPopupShowEnabled) {
                            myBonusButtonInfoPopup.hidePopup(true);
                            myBonusButtonInfoPopup.setTexts("%sert_bug" + titleIndes + "%");
                            Vector3 buttonPos = bonusButton.transform.position;
                            myBonusButtonInfoPopup.showPopup(new Vector3(buttonPos.x - 1.8f, buttonPos.y, buttonPos.z - 1.0f));
                        }
                    });
                    bonusButton.addOnHoverLeaveDelegate(() => {
                        myBonusButtonInfoPopup.hidePopup();
                    });
                }
                else {
                    bonusButton.setMesh(Str.create("smextraencyclopedialock2ico"));
                }

                // Scroll locking is wired for both locked and unlocked buttons.
                bonusButton.addOnHoverEnterDelegate(() => setScrollLocked(true));
                bonusButton.addOnHoverLeaveDelegate(() => setScrollLocked(false));
            }
        }


        private void setItemsFoundContainerPosition()
        {
            if (myItemsFoundContainer != null) {
                // Only x changes: the container moves to the camera's right edge plus the offset,
                // so maxX 8 gives x 6.7.
                myItemsFoundContainer.transform.position = myItemsFoundContainer.transform.position.setX(CameraUtils.getMaxX() + itemContainerXOffset);
            }
        }

        //[item]
        private void initBonusButtonStandartright(string buttonNameStandartright, string childIconName, int titleIndes, Str iconName, int showAfterLevel)
        {
            if (myItemsFoundContainerStandartright != null) {
                // Differs from initBonusButton in two ways: the mesh is set on the named child
                // image rather than the button itself, and the popup is raised by half its own
                // height above the button, using the "%sert_bug_Standartright" key prefix.
                NIButtonMesh bonusButton = myItemsFoundContainerStandartright.getChildByName<NIButtonMesh>(buttonNameStandartright);
                MeshAnimatorObject newImage = bonusButton.getChildByName<MeshAnimatorObject>(childIconName);
                if (LogicHelper.isLevelWasCompletedFullNumber(showAfterLevel)) {
                    newImage.setMesh(iconName);
                    bonusButton.addOnHoverEnterDelegate(() => {
                        if (myIsBonusButtonInfoPopupShowEnabled) {
                            myBonusButtonInfoPopup.hidePopup(true);
                            myBonusButtonInfoPopup.setTexts("%sert_bug_Standartright" + titleIndes + "%");
                            Vector3 buttonPos = bonusButton.transform.position;
                            myBonusButtonInfoPopup.showPopup(new Vector3(buttonPos.x ,
                                buttonPos.y + myBonusButtonInfoPopup.getWindowHeight() / 2 , buttonPos.z - 1.0f)




                                );
                        }
                    });
                    bonusButton.addOnHoverLeaveDelegate(() => {
                        myBonusButtonInfoPopup.hidePopup();
                    });
                }
                else {
                    newImage.setMesh(Str.create("smextraencyclopedialock2ico"));
                }

                bonusButton.addOnHoverEnterDelegate(() => setScrollLocked(true));
                bonusButton.addOnHoverLeaveDelegate(() => setScrollLocked(false));
            }
        }




        private void setItemsFoundContainerPositionStandartright()
        {
            if (myItemsFoundContainerStandartright != null) {
                // Same rule as setItemsFoundContainerPosition, using the right-side container and
                // its own offset.
                myItemsFoundContainerStandartright.transform.position = myItemsFoundContainerStandartright.transform.position.setX(CameraUtils.getMaxX() + itemContainerStandartrightXOffset);
            }
        }



        //[item]
        private void initBonusButtonStandartleft(string buttonNameStandartleft, string childIconName, int titleIndes, Str iconName, int showAfterLevel)
        {
            if (myItemsFoundContainerStandartleft != null) {
                // Like the right-hand variant, this sets the child image. Its popup goes 1.8 units
                // left of the button, using the "%sert_bug_Standartleft" key prefix.
                NIButtonMesh bonusButton = myItemsFoundContainerStandartleft.getChildByName<NIButtonMesh>(buttonNameStandartleft);
                MeshAnimatorObject newImage = bonusButton.getChildByName<MeshAnimatorObject>(childIconName);
                if (LogicHelper.isLevelWasCompletedFullNumber(showAfterLevel)) {
                    newImage.setMesh(iconName);
                    bonusButton.addOnHoverEnterDelegate(() => {
                        if (myIsBonusButtonInfoPopupShowEnabled) {
                            myBonusButtonInfoPopup.hidePopup(true);
                            myBonusButtonInfoPopup.setTexts("%sert_bug_Standartleft" + titleIndes + "%");
                            Vector3 buttonPos = bonusButton.transform.position;
                            myBonusButtonInfoPopup.showPopup(new Vector3(buttonPos.x - 1.8f, buttonPos.y, buttonPos.z - 1.0f));

                        }
                    });
                    bonusButton.addOnHoverLeaveDelegate(() => {
                        myBonusButtonInfoPopup.hidePopup();
                    });
                }
                else {
                    newImage.setMesh(Str.create("smextraencyclopedialock2ico"));
                }

                bonusButton.addOnHoverEnterDelegate(() => setScrollLocked(true));
                bonusButton.addOnHoverLeaveDelegate(() => setScrollLocked(false));
            }
        }





        private void setItemsFoundContainerPositionStandartleft()
        {
            if (myItemsFoundContainerStandartleft != null) {
                // Computes minX - (-1.3), so minX -8 gives x -6.7, which is 1.3 units inside the
                // left edge.
                myItemsFoundContainerStandartleft.transform.position = myItemsFoundContainerStandartleft.transform.position.setX(CameraUtils.getMinX() - itemContainerStandartleftXOffset);
            }
        }





        protected override void setLevelButtonState(NIButtonMesh b)
        {
            base.setLevelButtonState(b);

            // Button names are PlayLevelButton followed by the number, so skipping the 15 prefix
            // characters of "PlayLevelButton7" leaves "7". A suffix that fails to parse leaves
            // levelNum at 0, and the check below then skips all extra wiring.
            string levelNumStr = b.name.Substring(15); //PlayLevelButton length
            int levelNum = 0;
            int.TryParse(levelNumStr, out levelNum);


            if (levelNum > 0) {
                // The button of the level to play gets its own blueselector highlight, scaled 0.5
                // by 0.4 and attached at 0.001 on z. It is created through a scheduled job rather
                // than inline.
                if (levelNum == myLevelToPlay) {
                    GameContext.jobProcessor.Schedule(0, () => {
                        ForwardingEntity entity = EELevelObject.createEntityForAnimator(levelToPlayHighlightName);
                        ObjectTransform objectTransform = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
                        entity.GetComponent<AnimationComponent>(AnimationComponent.index).SetGameplayTime(false);
                        ObjectTransform transformData = b.TransformDataComponent;
                        b.addChild(objectTransform.GetBaseObject(), new Vector3(0.0f, 0.0f, 0.001f));
                        objectTransform.SetScale(0.5f, 0.4f);
                    }, "highlight button");
                }
                
                b.addOnHoverEnterDelegate(() => {
                    // The level to play already carries its own highlight, so the shared hover
                    // highlight is used only for the other buttons.
                    if (levelNum != myLevelToPlay) {
                        if (myLevelButtonHoverHighlight == null) {
                            ForwardingEntity entity = EELevelObject.createEntityForAnimator(levelHoveredHighlightName);
                            ObjectTransform objectTransform = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
                            objectTransform.SetScale(0.62f, 0.496f);
                            entity.GetComponent<AnimationComponent>(AnimationComponent.index).SetGameplayTime(false);
                            myLevelButtonHoverHighlight = objectTransform.GetBaseObject();
                        }
                        b.addChild(myLevelButtonHoverHighlight, new Vector3(0.0f, 0.0f, 0.001f));
                        myLevelButtonHoverHighlight.setActive(true);
                    }

                    // The popup is hidden first so it can be re-shown for this button. After Play
                    // has been pressed it stays hidden. It appears 0.65 above the button at z 100,
                    // and myTransformForPopup lets onUpdateEvent keep it there.
                    myMapInfoPopup.hidePopup(true);
                    if (!myIsPlayButtonPressed) {
                        myMapInfoPopup.setTexts(levelNum);
                        myTransformForPopup = b._sys_transform;
                        Vector3 pos = b._sys_transform.position;
                        myMapInfoPopup.showPopup(new Vector3(pos.x, pos.y + 0.65f, 100.0f));
                    }
                });
                b.addOnHoverLeaveDelegate(() => {
                    // Leaving hides the popup and deactivates the shared highlight, if it was ever
                    // created.
                    myMapInfoPopup.hidePopup();
                    if (myLevelButtonHoverHighlight != null) {
                        myLevelButtonHoverHighlight.setActive(false);
                    }
                });
            }
        }

        protected override void setLogoPosition()
        {
            if (myLogo != null) {
                // On screens with a 4:3 or narrower aspect the logo is hidden; otherwise it is
                // shown and placed by the helper.
                if (CameraUtils.isCurrentAspect_4x3_OrLess()) {
                    myLogo.setActive(false);
                    return;
                }

                myLogo.setActive(true);
                RescueTeamUIHelper.setSmallLogoPosition(myLogo);
            }
        }


        //======================================================================================
        //[EVENTS]

        protected override void onChangeScreenSize(GameEventOne evt)
        {
            base.onChangeScreenSize(evt);
            // Re-runs the layout for the new size. initBack re-centres the map on the level to
            // play, replacing any scroll position the user had reached.
            if (myTextBarMultiline && myInfoText != null) {
                RescueTeamUIHelper.setBottomPanelPositionAndSize(myTextBarMultiline, myInfoText);
            }
            initBack();
            setPlayButtonPosition();
        }

        protected override void onUpdateEvent()
        {
            base.onUpdateEvent();
            // While the level popup is showing, it is moved every frame to the tracked button,
            // with camera minX and maxX passed as horizontal limits. myTransformForPopup is set by
            // a level-button hover before this popup is shown.
            if (myMapInfoPopup != null && myMapInfoPopup.isActiveDeeply()) {
                Vector3 pos = myTransformForPopup.position;
                myMapInfoPopup.setPosition(new Vector3(pos.x, pos.y + 0.65f, 100.0f), CameraUtils.getMinX(), CameraUtils.getMaxX());
            }
        }
        protected override void onSetActive(bool isActive)
        {
            base.onSetActive(isActive);
            // On activation, shop and evidence availability is recomputed with the same rules as
            // in onCreated.
            if (isActive) {
                if (myShopButton != null) {
                    myShopButton.setEnabled((GameSettings.DebugMode() && GameSettings.CheatMode()) ||
                                            LogicHelper.isExtraMode() || GameConfig.ShopAvailableFromLevel <= LogicHelper.getFirstNotPassedLevel());
                }
                if (myEvidenceButton != null) {
                    myEvidenceButton.setEnabled((GameSettings.DebugMode() && GameSettings.CheatMode()) ||
                                                LogicHelper.isExtraMode() || GameConfig.EvidenceAvailableFromLevel <= LogicHelper.getFirstNotPassedLevel());
                }
            }

            // The coin text is refreshed on both activation and deactivation.
            RescueTeamLogicHelper.setTotalCoinsText(myShopPointsText);
        }


        //======================================================================================
        //[BACK and PLAY BUTTONS]

        private void initBack()
        {
            // Centres the scroll layer on the button of the level to play by negating its local
            // position, so a button at (4, -2) gives a layer position of (-4, 2). If no such
            // button exists, the layer goes back to (0, 0).
            int levelToPlay = LogicHelper.getLevelToPlay();
            NIButtonMesh btnLevelToPlay = getChildByName<NIButtonMesh>("PlayLevelButton" + levelToPlay);
            if (btnLevelToPlay != null) {
                setScrollableLayerPosition(-btnLevelToPlay.transform.localPosition.x, -btnLevelToPlay.transform.localPosition.y);
            }
            else {
                setScrollableLayerPosition(0.0f, 0.0f);
            }
        }

        private void setPlayButtonPosition()
        {
            // Delegates the bottom-right placement to the shared helper.
            RescueTeamUIHelper.setRightBottomButtonPosition(myPlayButton);
        }


        protected override void setBackButtonPosition()
        {
            // Delegates the bottom-left placement of the inherited back button to the shared
            // helper.
            RescueTeamUIHelper.setLeftBottomButtonPosition(myBackButtonMesh);
        }
    }
}
