/*
 * Builds the extras window, which has six tabs: level guides, concept art, music, biographies,
 * case files and found collectibles. Each tab button records its own index and calls setup, which
 * highlights that tab and fills the shared scrolling grid or shows the collection container.
 * Saving music or art writes files under EXTRA_CONTENT_SAVES_PATH and shows a bottom text bar that
 * hides itself after a delay. Music preview remembers the sound that was playing before the tab
 * opened, tracks one playing row in myPlayedTrackID and refreshes it through a repeating job.
 * restoreMusic runs on every tab switch and on destroy, so the earlier sound comes back and the
 * job stops.
 */
using System;
using System.Collections.Generic;
using Audio;
using ni.animation.mesh;
using ni.camera;
using ni.events;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.game.logic;
using ni.ui;
using ni.utils.str; 
using Tweening;
// ReSharper disable UnusedParameter.Local

namespace rescueteam.ui.extra
{
    public class ExtraBoxWindow : UIWindowBase
    {

        private static readonly Str str_DataWindows_ExtraBoxArtView = Str.create("Data/Windows/ExtraBoxArtView");
        private static readonly Str str_DataWindows_ExtraBoxFbiFile = Str.create("Data/Windows/ExtraBoxFbiFile");
        /// <summary>
        /// Number of collectible slots that openCollectionCategory checks, numbered 1 to 100, each
        /// matched to a child object and a profile flag by its number.
        /// </summary>
        public const int collectionsCount = 100;
        /// <summary>
        /// Start value only; onCreated replaces it with a folder under the user's Documents before
        /// any file is saved.
        /// </summary>
        public static string EXTRA_CONTENT_SAVES_PATH = GameContext.getDataFolderPath() + "/Extra Content";
        /// <summary>
        /// The order here fixes each tab's index in myButtons and myButtonTops, and setup
        /// dispatches on these same names. Each tab's highlight object is found by the name plus
        /// "Top".
        /// </summary>
        private static List<Str> myButtonsNames = new List<Str> { Str.create("GuideButton"), Str.create("ConceptArtButton"), Str.create("MusicButton"), Str.create("BiographyButton"), Str.create("FbiFilesButton"), Str.create("CollectionButton") };
        private NISlideAreaNew mySlider;

        private BaseObject myCollectionContainer;

        private NIButtonMesh myLevelButton;

        /// <summary>
        /// Index of the selected tab; it starts at 0, so the first setup opens the guide tab.
        /// </summary>
        private int myActiveButtonIndex;
        private NIButtonMesh[] myButtons;
        private MeshAnimatorObject[] myButtonTops;

        private Multiline myTextBarMultiline;
        private TextObjectTMP myTextBarInfoText;

        /// <summary>
        /// The sound name and path that were playing when the music tab opened. restoreMusic
        /// replays them once and then empties them, so an empty name means there is nothing to
        /// restore.
        /// </summary>
        private string mySavedMusicPath;
        private Str mySavedMusicName;
        private Str[] myExtraMusicFileNames;
        /// <summary>
        /// Display durations, indexed like myExtraMusicFileNames by grid row id, that a non-playing
        /// row shows in its time label.
        /// </summary>
        private string[] myExtraMusicTimes;
        /// <summary>
        /// Grid row id of the previewed track, or -1 when none is playing. Play, pause, track end
        /// and restoreMusic all keep this value in step with the rows' Play and Pause buttons.
        /// </summary>
        private int myPlayedTrackID = -1;
        private string[] myExtraArtFileNames;


        /// <summary>
        /// The pending job that hides the text bar; a new save cancels it so the hide delay starts
        /// again.
        /// </summary>
        private ScheduledJob myCancelShowTextBarMultilineJob;
        /// <summary>
        /// Repeating job that refreshes the playing row; it is null whenever no job runs, which
        /// onPlayButtonPress checks so that only one job is started.
        /// </summary>
        private ScheduledJob myUpdateMusicTimeJob;

        protected override void onCreated()
        {
            base.onCreated();

            // Builds the save folder as Documents/My Games/company/product. Backslashes become
            // forward slashes so the path joins with the '/' used below, and ':' in the product
            // name becomes '.' because a colon is not allowed in a Windows folder name.
            EXTRA_CONTENT_SAVES_PATH = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments).Replace("\\", "/");
            EXTRA_CONTENT_SAVES_PATH = EXTRA_CONTENT_SAVES_PATH + "/My Games/" + GameContext.COMPANY_NAME + "/" + GameContext.PRODUCT_NAME.Replace(":", ".");
            
            // fix bug when last char is '.', so folder deleted on Mac OS
            if (EXTRA_CONTENT_SAVES_PATH[EXTRA_CONTENT_SAVES_PATH.Length - 1] == '.')
            {
                // Only an empty folder at the dotted path is deleted, so no saved files are lost
                // before the trailing '.' is dropped from the path that is used from here on.
                if (System.IO.Directory.Exists(EXTRA_CONTENT_SAVES_PATH) && System.IO.Directory.GetFileSystemEntries(EXTRA_CONTENT_SAVES_PATH).Length == 0)
                {
                    System.IO.Directory.Delete(EXTRA_CONTENT_SAVES_PATH);
                }
                EXTRA_CONTENT_SAVES_PATH = EXTRA_CONTENT_SAVES_PATH.Remove(EXTRA_CONTENT_SAVES_PATH.Length - 1);
            }

            // The bar stays hidden until a save shows it. The info text is looked up only when the
            // bar exists, so later code checks both for null.
            myTextBarMultiline = getChildByName<Multiline>("TextBarMultiline");
            if (myTextBarMultiline != null)
            {
                myTextBarMultiline.setActive(false);
                myTextBarInfoText = getChildByName<TextObjectTMP>("InfoText");
            }

            // Parallel arrays, filled for each name; a missing button leaves null, and setup and
            // the listener code skip that slot.
            myButtonTops = new MeshAnimatorObject[myButtonsNames.Count];
            myButtons = new NIButtonMesh[myButtonsNames.Count];
            for (int i = 0; i < myButtonsNames.Count; i++)
            {
                myButtonTops[i] = getChildByName<MeshAnimatorObject>(myButtonsNames[i] + "Top");
                myButtons[i] = getChildByName<NIButtonMesh>(myButtonsNames[i].String);
                if (myButtons[i] != null)
                {
                    // The copy gives each closure its own index. The loop variable is a single
                    // variable shared by all iterations, so without the copy every button would
                    // select index 6.
                    var index = i;
                    myButtons[i].addListener(delegate (NIButtonBaseMesh btn)
                                             {
                                                 myActiveButtonIndex = index;
                                                 setup();
                                             });
                }
                
            }

            // Both lookups must come before setup, because every category method uses the slider
            // and the collection container.
            mySlider = getChildByName<NISlideAreaNew>("NISlideAreaNew");
            myCollectionContainer = getChildByName<BaseObject>("CollectionContainer");

            setup();

            // Closing the window brings back the music that was playing before, and stops the
            // refresh job even when the music tab is still open.
            addDestroyHandler(delegate
                              {
                                  restoreMusic();
                              });
        }

        /// <summary>
        /// Shows the selected tab and fills its content. It first restores the saved music and
        /// stops any preview, so leaving the music tab always ends playback. The selected tab shows
        /// its "Top" highlight instead of the button and clears the slider before its open method
        /// runs. Every other present tab shows its button again and enables it.
        /// </summary>
        private void setup()
        {
            restoreMusic();
            for (int i = 0; i < myButtons.Length; i++)
            {
                if (myButtons[i] != null)
                {
                    if (i == myActiveButtonIndex)
                    {
                        myButtonTops[i].setActive(true);
                        myButtons[i].setActive(false);
                        mySlider.resetContent();
                        
                        // Dispatches on the button object's name, so the scene names must match
                        // myButtonsNames exactly; a name with no case leaves the cleared slider
                        // empty.
                        switch (myButtons[i].name)
                        {
                            case "GuideButton":
                                openGuideCategory();
                                break;
                            case "MusicButton":
                                openMusicCategory();
                                break;
                            case "FbiFilesButton":
                                openFbiCategory();
                                break;
                            case "CollectionButton":
                                openCollectionCategory();
                                break;
                            case "BiographyButton":
                                openBioCategory();
                                break;
                            case "ConceptArtButton":
                                openConceptArtCategory();
                                break;
                        }
                    }
                    else
                    {
                        myButtonTops[i].setActive(false);
                        myButtons[i].setActive(true);
                        myButtons[i].setEnabled(true);
                    }
                }
            }
            mySlider.setWheelEnabled(true);
        }

        /// <summary>
        /// Puts the text into the bar and then sizes the bar to that text; the order matters
        /// because the size is read from the text height.
        /// </summary>
        private void setupHorizontalBar(string text)
        {
            if (myTextBarInfoText != null)
            {
                myTextBarInfoText.setText(text);
            }

            setBottomPanelPositionAndSize();
        }

        /// <summary>
        /// Fills the grid with the main levels, four non-level cells and then the extra levels.
        /// Example with 20 levels and 5 extra levels: 29 cells; ids 0 to 19 are levels 1 to 20, ids
        /// 20 to 23 are the non-level cells, and ids 24 to 28 pass 21 to 25 to setupGuideButton.
        /// </summary>
        public void openGuideCategory()
        {
            mySlider.setActive(true);
            myCollectionContainer.setActive(false);
            IGridLayout gridContainer = mySlider.getContentContainer();
            gridContainer.setGridItemTemplate("Data/Windows/ExtraBoxGuideButton");
            gridContainer.setParameters(3, 0, 0.08f, 0.02f);
            
            gridContainer.setup((uint) (GameSettings.LevelsNumber() + GameSettings.ExtraLevelsNumber() + 4), delegate (int id, IWindowControl control)
                                                                    {
                                                                        BaseObject item = (BaseObject)control;
                                                                        myLevelButton = item.getChildByName<NIButtonMesh>("level_btn");
                                                                        MeshAnimatorObject locker = item.getChildByName<MeshAnimatorObject>("locker");
                                                                        TextObjectTMP labelText = item.getChildByName<TextObjectTMP>("TextLabel");

                                                                        if (id < GameSettings.LevelsNumber())
                                                                        {
                                                                            labelText.setActive(false);
                                                                            myLevelButton.setActive(true);
                                                                            setupGuideButton(id + 1, item);
                                                                        }
                                                                        else if (id >= GameSettings.LevelsNumber() + 4)
                                                                        {
                                                                            labelText.setActive(false);
                                                                            myLevelButton.setActive(true);
                                                                            setupGuideButton(id - 3, item);
                                                                        }
                                                                        else if (id == GameSettings.LevelsNumber() + 2)
                                                                        {
                                                                            TextObjectTMP levelText = item.getChildByName<TextObjectTMP>("level_txt");
                                                                            levelText.setActive(false);
                                                                            labelText.setActive(true);
                                                                            myLevelButton.setActive(false);
                                                                            locker.setActive(false);
                                                                        }
                                                                        else
                                                                        {
                                                                            TextObjectTMP levelText = item.getChildByName<TextObjectTMP>("level_txt");
                                                                            levelText.setActive(false);
                                                                            labelText.setActive(false);
                                                                            myLevelButton.setActive(false);
                                                                            locker.setActive(false);
                                                                        }
                                                                    });
        }

        /// <summary>
        /// Fills one grid row per track and records the current sound so restoreMusic can bring it
        /// back. Each row's buttons drop old listeners before new ones are added, because grid rows
        /// can be refilled and would otherwise gather duplicates.
        /// </summary>
        public void openMusicCategory()
        {
            mySlider.setActive(true);
            myCollectionContainer.setActive(false);
            myExtraMusicFileNames = ZoneNames.GetZoneNames();
            myExtraMusicTimes = TimeStrings.GetTimes();

            mySavedMusicName = GameContext.audioManager.getSoundName();
            mySavedMusicPath = GameContext.audioManager.getSoundPath();

            IGridLayout gridContainer = mySlider.getContentContainer();
            gridContainer.setGridItemTemplate("Data/Windows/ExtraBoxMusic");
            gridContainer.setParameters(1, 0, 0.1f, 0.3f);

            gridContainer.setup((uint)myExtraMusicFileNames.Length, delegate (int id, IWindowControl control)
                {
                    BaseObject item = (BaseObject)control;
                    TextObjectTMP trackNameText = item.getChildByName<TextObjectTMP>("composition_txt");
                    if (trackNameText != null)
                    {
                        trackNameText.setText(StringUtils.asLocalizationKey("music_file_" + myExtraMusicFileNames[id]));
                    }

                    NIButtonMesh downloadButton = item.getChildByName<NIButtonMesh>("DownloadButton");
                    if (downloadButton != null)
                    {
                        downloadButton.removeAllListeners();
                        downloadButton.addListener(delegate (NIButtonBaseMesh btn)
                                                   {
                                                       // The folder is created on the first save, so
                                                       // opening the extras window alone writes nothing to
                                                       // disk.
                                                       if (!System.IO.Directory.Exists(EXTRA_CONTENT_SAVES_PATH))
                                                       {
                                                           System.IO.Directory.CreateDirectory(EXTRA_CONTENT_SAVES_PATH);
                                                       }

                                                       // The file is named after the localized track title
                                                       // plus ".mp3", so the same track gets a different
                                                       // file name under each locale.
                                                       var currentMusicFileSavePath = EXTRA_CONTENT_SAVES_PATH + "/" +
                                                                                      GameContext.locale.Localize(
                                                                                          StringUtils.asLocalizationKey("music_file_" + myExtraMusicFileNames[id])) + ".mp3";
                                                       // The bytes come from the resource at
                                                       // "Extra/Audio/Bin/" plus the track name, while
                                                       // playback in onPlayButtonPress uses
                                                       // "Extra/Audio/Ogg".
                                                       GameContext.resourceManager.ExportTextAsset(Str.create("Extra/Audio/Bin/" + myExtraMusicFileNames[id]),
                                                                                                   currentMusicFileSavePath);

                                                       var hotizontalBarMsg = GameContext.locale.Localize("%extra_music_saved_to%");
                                                       // Puts the saved path in place of the first "{}" in
                                                       // the localized message.
                                                       hotizontalBarMsg =
                                                           StringUtils.replaceFirst(hotizontalBarMsg,
                                                                                    "{}",
                                                                                    currentMusicFileSavePath);
                                                       setupHorizontalBar(hotizontalBarMsg);

                                                       if (myTextBarMultiline != null)
                                                       {
                                                           // Cancels the earlier hide job before showing the
                                                           // bar, so a second save shortly after the first
                                                           // keeps the bar up for a full new delay.
                                                           GameContext.jobProcessor.Cancel(myCancelShowTextBarMultilineJob);
                                                           myTextBarMultiline.setActive(true);
                                                       }
                                                       
                                                       myCancelShowTextBarMultilineJob =
                                                           GameContext.jobProcessor.Schedule(5000,
                                                                                  delegate
                                                                                  {
                                                                                      if (myTextBarMultiline != null)
                                                                                      {
                                                                                          myTextBarMultiline.setActive(false);
                                                                                      }
                                                                                  },
                                                                                  "ShowHorizontalBarJob", false, 0);
                                                   });
                    }

                    NIButtonMesh pauseButton = item.getChildByName<NIButtonMesh>("PauseButton");
                    if (pauseButton != null)
                    {
                        pauseButton.removeAllListeners();
                        pauseButton.addListener(delegate(NIButtonBaseMesh btn)
                            {
                                onPauseButtonPress(id, item);
                            });
                    }

                    NIButtonMesh playButton = item.getChildByName<NIButtonMesh>("PlayButton");
                    if (playButton != null)
                    {
                        playButton.removeAllListeners();
                        playButton.addListener(delegate(NIButtonBaseMesh btn)
                            {
                                onPlayButtonPress(id, item);
                            });
                    }

                    NIScrollMesh trackScroll = item.getChildByName<NIScrollMesh>("TrackScroll");
                    if (trackScroll != null)
                    {
                        // When a drag on the row's scroll ends, the current song is moved to the
                        // dropped percentage.
                        trackScroll.setChangeCompletedScrollDelegate(delegate
                                                                     {
                                                                         GameContext.audioManager.setSongPosition(trackScroll.getPercentage());
                                                                     });
                    }

                    // Sets the row's time, buttons and scroll to match whether this id is the
                    // playing track; refilled rows get the same treatment.
                    resetMusicItem(id, item);
                });
        }

        /// <summary>
        /// Stops refreshing, updates the row one last time at the current position, and then
        /// pauses. Clearing myPlayedTrackID before resetMusicItem makes the row show Play and a
        /// zeroed scroll.
        /// </summary>
        private void onPauseButtonPress(int id, BaseObject item)
        {
            cancelUpdateMusicJob();
            updateMusicControls();
            GameContext.audioManager.setSongPosition(GameContext.audioManager.getSongPosition());
            GameContext.audioManager.setPause(true);
            myPlayedTrackID = -1;
            resetMusicItem(id, item);
        }

        /// <summary>
        /// Starts the selected track and marks it as playing. Both the new row and the previous
        /// track's row are redrawn, so only one row shows Pause at a time.
        /// </summary>
        private void onPlayButtonPress(int id, BaseObject item)
        {
            var prevTrackId = myPlayedTrackID;
            GameContext.audioManager.playSound(myExtraMusicFileNames[id], false, "Extra/Audio/Ogg");
            myPlayedTrackID = id;
            resetMusicItem(id, item);
            if (prevTrackId != -1)
            {
                // The previous row may be scrolled out of view; its view is then null and
                // resetMusicItem does nothing.
                resetMusicItem(prevTrackId, mySlider.getContentContainer().getVisibleItemView(prevTrackId));
            }
            updateMusicControls();
            if (myUpdateMusicTimeJob == null)
            {
                myUpdateMusicTimeJob = GameContext.jobProcessor.Schedule(200, delegate
                                                                             {
                                                                                 updateMusicControls();
                                                                             }, "UpdateMusicTimeJob", true, 0);
            }
        }

        /// <summary>
        /// Runs on the repeating job. It does nothing unless the music tab is selected and a track
        /// is playing. It updates the playing row's scroll, progress bar and elapsed time, and it
        /// ends playback when the sound has finished.
        /// </summary>
        private void updateMusicControls()
        {
            if (myButtons[myActiveButtonIndex].name == "MusicButton" && myPlayedTrackID != -1)
            {
                BaseObject contentItem = (BaseObject)mySlider.getContentContainer().getVisibleItemView(myPlayedTrackID);
                if (contentItem != null)
                {
                    var normalizedSongPosition = GameContext.audioManager.getSongPosition();
                    NIScrollMesh trackScroll = contentItem.getChildByName<NIScrollMesh>("TrackScroll");
                    // A scroll that the user is dragging is left alone, so the periodic update
                    // does not pull it back.
                    if (trackScroll != null && !trackScroll.isDragged())
                    {
                        trackScroll.setPercentage(normalizedSongPosition);
                    }
                    NIProgressbarMesh progressbarMesh = contentItem.getChildByName<NIProgressbarMesh>("scrollProgress");
                    if (progressbarMesh != null)
                    {
                        progressbarMesh.setValue(normalizedSongPosition);
                    }

                    TextObjectTMP trackTime = contentItem.getChildByName<TextObjectTMP>("trackTime");
                    if (trackTime != null)
                    {
                        // getTime is taken as seconds and turned into milliseconds for the
                        // formatter; 83.5 becomes 83500.
                        trackTime.setTextAsIs(StringUtils.millisecondsToMMSSTimeString((int)(GameContext.audioManager.getTime() * 1000.0f)));
                    }
                }

                // At the end of the track the position is reset to 0 and unpaused, the row goes
                // back to its idle look, and the job stops, so nothing polls until Play is pressed
                // again.
                if (GameContext.audioManager.isSoundEnded())
                {
                    var prevTrackId = myPlayedTrackID;
                    GameContext.audioManager.setSongPosition(0);
                    GameContext.audioManager.setPause(false);
                    myPlayedTrackID = -1;
                    resetMusicItem(prevTrackId, mySlider.getContentContainer().getVisibleItemView(prevTrackId));
                    cancelUpdateMusicJob();
                }
            }
        }  

        /// <summary>
        /// Shows one grid item that holds every case-file button, from FbiFilesMinIndex to
        /// FbiFilesMaxIndex inclusive. File i unlocks when debug mode is on or when the first level
        /// not yet passed is at least the config value "fbiFile{i}AllowedFromLevel". Locked files
        /// keep their image but are disabled and show a locker.
        /// </summary>
        public void openFbiCategory()
        {
            mySlider.setActive(true);
            myCollectionContainer.setActive(false);

            var lastLevel = LogicHelper.getFirstNotPassedLevel();

            IGridLayout gridContainer = mySlider.getContentContainer();
            gridContainer.setGridItemTemplate("Data/Windows/ExtraBoxFbiFiles");
            gridContainer.setParameters(1, 1, 0, 0);

            gridContainer.setup(1, delegate (int id, IWindowControl control)
                                                                    {
                                                                        BaseObject item = (BaseObject)control;

                                                                        for (int i = GameConfig.FbiFilesMinIndex; i <= GameConfig.FbiFilesMaxIndex; i++)
                                                                        {
                                                                            NIButtonMesh fbiFilesButton = item.getChildByName<NIButtonMesh>("FbiFilesButton" + i);
                                                                            if (fbiFilesButton != null)
                                                                            {
                                                                                fbiFilesButton.removeAllListeners();
                                                                                String Att = "fbiFile" + i + "AllowedFromLevel";
                                                                                int AllowLevel = GameConfig.LookupIntByName(Att);
                                                                                MeshAnimatorObject locker = fbiFilesButton.getChildByName<MeshAnimatorObject>("locker");
                                                                                if (GameSettings.DebugMode() || lastLevel >= AllowLevel)
                                                                                {
                                                                                    // Copy of i so that each listener opens its own
                                                                                    // file; the loop variable would hold the final value
                                                                                    // by the time any button is pressed.
                                                                                    var personageId = i;
                                                                                    fbiFilesButton.addListener(delegate(NIButtonBaseMesh btn)
                                                                                       {
                                                                                           FbiFileWindow fbiFileWindow = GameContext.windowManager.openWindow<FbiFileWindow>(str_DataWindows_ExtraBoxFbiFile, WindowType.System, TweenFactory.BuildWindowShowTween);
                                                                                           fbiFileWindow.setup(personageId);
                                                                                           fbiFileWindow.addDestroyHandler(delegate
                                                                                                                           {
                                                                                                                               // The pressed button is enabled again when the file
                                                                                                                               // window closes.
                                                                                                                               btn.setEnabled(true);
                                                                                                                           });
                                                                                       });

                                                                                    fbiFilesButton.setMesh(Str.create("smextraencyclopedia" + i));
                                                                                    fbiFilesButton.setEnabled(true);
                                                                                    if (locker != null)
                                                                                    {
                                                                                        locker.setActive(false);
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    fbiFilesButton.setMesh(Str.create("smextraencyclopedia" + i));
                                                                                    fbiFilesButton.setEnabled(false);
                                                                                    if (locker != null)
                                                                                    {
                                                                                        locker.setActive(true);
                                                                                    }
                                                                                }
                                                                                
                                                                                correctStencilMask(fbiFilesButton.myMeshAnimator);
                                                                            }
                                                                        }
                                                                  });
        }

        /// <summary>
        /// Shows the collectibles container instead of the slider and sets its subtitle. Each
        /// numbered item stays visible only if its found flag, keyed by game mode and number, is
        /// true in the user profile, and it is hidden otherwise; a missing item is skipped.
        /// </summary>
        private void openCollectionCategory()
        {
            mySlider.setActive(false);
            myCollectionContainer.setActive(true);

            setTextAsIs("subTitle", GameContext.locale.Localize("%collection_btn%"));

            for (int i = collectionsCount; i >= 1; i--)
            {
                var needShow = GameContext.userProfile.hasFlagValue(GameContext.gameMode() + "_gmextrasectwoitm_found_" + i, false);
                
                BaseObject gmextrasectwoitm = getChildByName<BaseObject>("gmextrasectwoitm" + i);
                if (gmextrasectwoitm != null)
                {
                    gmextrasectwoitm.setActive(needShow);
                }
            }
        }

        /// <summary>
        /// Shows one grid item with a button for each biography index from PersonBiographyMinIndex
        /// to PersonBiographyMaxIndex inclusive. Every biography is always open, and each button
        /// opens its window over a fog layer, then enables the button again when that window
        /// closes.
        /// </summary>
        public void openBioCategory()
        {
            mySlider.setActive(true);
            myCollectionContainer.setActive(false);

            IGridLayout gridContainer = mySlider.getContentContainer();
            gridContainer.setGridItemTemplate("Data/Windows/ExtraBoxBio");
            gridContainer.setParameters(1, 1, 0, 0);

            gridContainer.setup(1, delegate (int id, IWindowControl control)
                                                                    {
                                                                        BaseObject item = (BaseObject)control;

                                                                        for (int i = GameConfig.PersonBiographyMinIndex; i <= GameConfig.PersonBiographyMaxIndex; i++)
                                                                        {
                                                                            NIButtonMesh bioButton = item.getChildByName<NIButtonMesh>("BiographyButton" + i);
                                                                            if (bioButton != null)
                                                                            {
                                                                                bioButton.removeAllListeners();
                                                                                var personageId = i;
                                                                                bioButton.addListener(delegate(NIButtonBaseMesh btn)
                                                                                                      {
                                                                                                          PersonBiographyWindow personBiographyWindow = GameContext.windowManager.openWindowWithFog<PersonBiographyWindow>(
                                                                                                                                                            str_DataWindows_ExtraBoxFbiFile,
                                                                                                                                                            WindowType.System, TweenFactory.BuildWindowShowTween);
                                                                                                          personBiographyWindow.setup(personageId);
                                                                                                          personBiographyWindow.addDestroyHandler(delegate
                                                                                                                                                  {
                                                                                                                                                      btn.setEnabled(true);
                                                                                                                                                  });
                                                                                                      });
                                                                            }
                                                                        }
                                                                  });
        }

        /// <summary>
        /// Fills one grid row per art name. Full-size pictures come from a folder for the current
        /// locale. A row's icon uses the mesh "smextraart" plus id + 1, so row 0 shows smextraart1.
        /// Each row can save its picture as a JPEG or open it full screen.
        /// </summary>
        public void openConceptArtCategory()
        {
            mySlider.setActive(true);
            myCollectionContainer.setActive(false);
            myExtraArtFileNames = ArtNames.GetArtNames();
            var artBigPath = "Extra/Textures/ArtBig/" + GameSettings.Locale();

            IGridLayout gridContainer = mySlider.getContentContainer();
            gridContainer.setGridItemTemplate("Data/Windows/ExtraBoxArt");
            gridContainer.setParameters(1, 0, 0.1f, 0.3f);

            gridContainer.setup((uint)myExtraArtFileNames.Length, delegate(int id, IWindowControl control)
                {
                    BaseObject item = (BaseObject)control;
                    MeshAnimatorObject icon = item.getChildByName<MeshAnimatorObject>("icon");
                    if (icon != null)
                    {
                        icon.setMesh(Str.create("smextraart" + (id + 1)));
                        correctStencilMask(icon.myMeshAnimator);
                    }

                    NIButtonMesh downloadButton = item.getChildByName<NIButtonMesh>("DownloadButton");

                    if (downloadButton != null)
                    {
                        downloadButton.removeAllListeners();
                        downloadButton.addListener(delegate (NIButtonBaseMesh btn)
                                                   {
                                                       if (!System.IO.Directory.Exists(EXTRA_CONTENT_SAVES_PATH))
                                                       {
                                                           System.IO.Directory.CreateDirectory(EXTRA_CONTENT_SAVES_PATH);
                                                       }
                                                       var saveFilePath = EXTRA_CONTENT_SAVES_PATH + "/" +
                                                                          myExtraArtFileNames[id] + ".jpg";
                                                       // Writes the locale's full-size picture to the save
                                                       // folder as "<art name>.jpg" and then reports that
                                                       // path in the bar, the same way a music save does.
                                                       GameContext.resourceManager.SaveAsJpg(Str.create(artBigPath + System.IO.Path.DirectorySeparatorChar.ToString() + myExtraArtFileNames[id]), saveFilePath);

                                                       var hotizontalBarMsg = GameContext.locale.Localize("%extra_art_saved_to%");
                                                       hotizontalBarMsg = StringUtils.replaceFirst(hotizontalBarMsg, "{}", saveFilePath);
                                                       setupHorizontalBar(hotizontalBarMsg);

                                                       if (myTextBarMultiline != null)
                                                       {
                                                           GameContext.jobProcessor.Cancel(myCancelShowTextBarMultilineJob);
                                                           myTextBarMultiline.setActive(true);
                                                       }
                                                       myCancelShowTextBarMultilineJob =
                                                           GameContext.jobProcessor.Schedule(5000,
                                                                                  delegate
                                                                                  {
                                                                                      if (myTextBarMultiline != null)
                                                                                      {
                                                                                          myTextBarMultiline.setActive(false);
                                                                                      }
                                                                                  },
                                                                                  "ShowHorizontalBarJob", false, 0);
                                                   });
                    }
                    NIButtonMesh fullscreenButton = item.getChildByName<NIButtonMesh>("FullscreenButton");
                    if (fullscreenButton != null)
                    {
                        fullscreenButton.removeAllListeners();
                        fullscreenButton.addListener(delegate
                            {
                                ArtViewWindow artviewWin = GameContext.windowManager.openWindow<ArtViewWindow>(str_DataWindows_ExtraBoxArtView, WindowType.System, null);
                                artviewWin.setPicturePath(Str.create(artBigPath + System.IO.Path.DirectorySeparatorChar.ToString() + myExtraArtFileNames[id]));
                                // When the viewer finishes, the fullscreen button is set back to
                                // its up state.
                                artviewWin.run(delegate
                                    {
                                        if (fullscreenButton != null)
                                        {
                                            fullscreenButton.setState(NIButtonStates.Up);
                                        }
                                    });
                            });
                    }

                });
        }

        /// <summary>
        /// Sizes the bar background to its text, with a fixed part-2 width of 3.5 and a height 0.2
        /// below the text height, and then reads back the resulting size. The text is centered
        /// inside the background, and the background is placed one height above the bottom edge of
        /// the camera.
        /// </summary>
        public void setBottomPanelPositionAndSize()
        {
            if (myTextBarMultiline != null && myTextBarInfoText != null)
            {
                myTextBarMultiline.setPartWidth(2, 3.5f);
                myTextBarMultiline.setPartHeight(2, myTextBarInfoText.getTextHeight() - 0.2f);
                myTextBarMultiline.applyModifications();
                var width = myTextBarMultiline.getWindowWidth();
                var height = myTextBarMultiline.getWindowHeight();

                myTextBarMultiline.transform.position = ComponentUtils.shiftX(myTextBarMultiline.transform.position, -width / 2.0f);

                var locPosText = myTextBarInfoText.transform.localPosition;
                myTextBarInfoText.transform.localPosition = new UnityEngine.Vector3(width / 2.0f, -height / 2.0f, locPosText.z);

                var locPosBackground = myTextBarMultiline.transform.localPosition;
                myTextBarMultiline.transform.localPosition = new UnityEngine.Vector3(-width / 2.0f + 0.5f, CameraUtils.getMinY() + height, locPosBackground.z);
            }
        }

        /// <summary>
        /// Sets up one guide cell. A level number above LevelsNumber is shown counted from the
        /// first extra level. Level 1 is always open; any later level opens once the level before
        /// it is completed, or when debug mode and cheat mode are both on. A locked cell keeps its
        /// image but is disabled and shows a locker.
        /// </summary>
        private void setupGuideButton(int levelNumber, BaseObject item)
        {
            TextObjectTMP levelText = item.getChildByName<TextObjectTMP>("level_txt");
            levelText.setActive(true);

            if (levelNumber > GameSettings.LevelsNumber())
            {
                levelText.setTextAsIs(String.Format(GameContext.locale.LocalizeKey(Str.create("%level_number%")), levelNumber - GameSettings.LevelsNumber()));
            }
            else
            {
                levelText.setTextAsIs(String.Format(GameContext.locale.LocalizeKey(Str.create("%level_number%")), levelNumber));
            }

            MeshAnimatorObject locker = item.getChildByName<MeshAnimatorObject>("locker");
            NIButtonMesh levelButton = item.getChildByName<NIButtonMesh>("level_btn");

            bool levelComplited = true;

            if (levelNumber > 1)
            {
                levelComplited = LogicHelper.isLevelWasCompletedFullNumber(levelNumber - 1);
            }

            if (GameSettings.DebugMode() && GameSettings.CheatMode() || levelComplited)
            {
                if (levelButton != null)
                {
                    levelButton.setEnabled(true);
                    levelButton.setMesh(Str.create("smextraguide" + levelNumber));
                    correctStencilMask(levelButton.myMeshAnimator);
                    levelButton.removeAllListeners();
                    levelButton.addListener(delegate (NIButtonBaseMesh btn)
                                            {
                                                LevelGuideWindow guideWnd = LevelGuideWindow.openWindow(false);
                                                guideWnd.setup(levelNumber);
                                                guideWnd.addDestroyHandler(delegate
                                                                           {
                                                                               btn.setState(NIButtonStates.Up);
                                                                           });
                                            });
                }

                if (locker != null)
                {
                    locker.setActive(false);
                }
            }
            else
            {
                if (levelButton != null)
                {
                    levelButton.setMesh(Str.create("smextraguide" + levelNumber));
                    correctStencilMask(levelButton.myMeshAnimator);
                    levelButton.setEnabled(false);
                }

                if (locker != null)
                {
                    locker.setActive(true);
                }
            }
        }

        /// <summary>
        /// Gives a mesh inside the slider fixed stencil mask and compare values, then rebuilds its
        /// shader so the new values are used; the guide, case-file and art images all pass through
        /// here.
        /// </summary>
        private static void correctStencilMask(MeshAnimator meshAnimator)
        {
            meshAnimator.rendererHolder.StencilMask = (255);
            meshAnimator.rendererHolder.StencilComp = (3);
            meshAnimator.rendererHolder.updateShader();
        }

        private void showPlayButton(BaseObject item)
        {
            NIButtonMesh pauseButton = item.getChildByName<NIButtonMesh>("PauseButton");
            if (pauseButton != null)
            {
                pauseButton.setActive(false);
            }
            NIButtonMesh playButton = item.getChildByName<NIButtonMesh>("PlayButton");
            if (playButton != null)
            {
                playButton.setActive(true);
            }
        }

        private void showPauseButton(BaseObject item)
        {
            NIButtonMesh pauseButton = item.getChildByName<NIButtonMesh>("PauseButton");
            if (pauseButton != null)
            {
                pauseButton.setActive(true);
            }
            NIButtonMesh playButton = item.getChildByName<NIButtonMesh>("PlayButton");
            if (playButton != null)
            {
                playButton.setActive(false);
            }
        }

        /// <summary>
        /// Draws a music row for its state. The time label shows the track's listed duration. A row
        /// that is not playing shows Play, and its scroll and progress are set to 0 with the drag
        /// handle hidden. The playing row shows Pause and the handle. A null view, such as a row
        /// scrolled out of view, is ignored.
        /// </summary>
        private void resetMusicItem(int id, IWindowControl control)
        {
            BaseObject item = (BaseObject)control;
            if (item != null)
            {
                TextObjectTMP trackTime = item.getChildByName<TextObjectTMP>("trackTime");
                if (trackTime != null)
                {
                    trackTime.setTextAsIs(myExtraMusicTimes[id]);
                }

                NIScrollMesh trackScroll = item.getChildByName<NIScrollMesh>("TrackScroll");
                if (id != myPlayedTrackID)
                {
                    showPlayButton(item);
                    if (trackScroll != null)
                    {
                        trackScroll.setPercentage(0);
                        trackScroll.showControlButton(false);

                        NIProgressbarMesh progressbarMesh = item.getChildByName<NIProgressbarMesh>("scrollProgress");
                        if (progressbarMesh != null)
                        {
                            progressbarMesh.setValue(0);
                        }
                    }
                }
                else
                {
                    showPauseButton(item);
                    if (trackScroll != null)
                    {
                        trackScroll.showControlButton(true);
                    }
                }
            }
        }

        /// <summary>
        /// Replays the sound saved when the music tab opened and then clears it, so repeated calls
        /// from setup or destroy replay it at most once. It always ends any preview and its refresh
        /// job.
        /// </summary>
        private void restoreMusic()
        {
            if (!Str.isNullOrEmpty(mySavedMusicName))
            {
                GameContext.audioManager.playSound(mySavedMusicName, true, mySavedMusicPath);
                mySavedMusicName = Str.Empty;
                mySavedMusicPath = "";
            }
            myPlayedTrackID = -1;
            cancelUpdateMusicJob();
        }

        /// <summary>
        /// Sets the field back to null after cancelling, which is what onPlayButtonPress checks
        /// before starting a new job.
        /// </summary>
        private void cancelUpdateMusicJob()
        {
            if (myUpdateMusicTimeJob != null)
            {
                GameContext.jobProcessor.Cancel(myUpdateMusicTimeJob);
                myUpdateMusicTimeJob = null;
            }
        }

        /// <summary>
        /// Places this window's back button in the bottom-left corner.
        /// </summary>
        protected override void setBackButtonPosition()
        {
            RescueTeamUIHelper.setLeftBottomButtonPosition(myBackButtonMesh);
        }
    }
}
