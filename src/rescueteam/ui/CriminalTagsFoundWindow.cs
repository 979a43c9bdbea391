/*
 * Pops up a window when a CriminalTagsFoundEvent arrives, showing a fixed window title and a title
 * built from the tag name. It appears only when no window of this class is up, gameplay isn't
 * paused and no tutorial runs. Showing stops manuscript execution and sets the system top-window
 * pause. cancelShow, reached from the OK button or a "levelCompleted" action, hides the window and
 * undoes both. onShow and onHide start and remove the scale and rise tweens, and the destroy
 * handler frees the tweens and the listeners.
 */
using ni.events;
using ni.game.based;
using ni.game.based.ui;
using ni.game.based.text;
using ni.game.gameresources.events;
using ni.logic;
using ni.manuscript;
using ni.ui;
using UnityEngine;
using Tweening;
using Collections;

namespace rescueteam.ui
{
    public class CriminalTagsFoundWindow : UIWindowBaseObject
    {
        /// <summary>
        /// Position the rise tween ends on; the tween adds its value to this offset's y.
        /// </summary>
        public Vector3 myPositionOffset = Vector3.zero;
        
        protected override void onCreated()
        {            
            base.onCreated();
            
            // The holders are stored so the destroy handler can unlisten both listeners.
            myActionEventListenerHolder = GameContext.eventRouter.registerListener<ActionEvent>(
                delegate (ActionEvent evt)
                {        
                    if(evt.ACTION == "levelCompleted")
                    {     
                        // cancelShow is deferred as a zero-delay job instead of running inside
                        // this listener.
                        GameContext.jobProcessor.Schedule(0, delegate()
                        {
                            cancelShow();
                        }, "CancelShowCraftCompleteWindowJob");
                    }
                });
            
            myCriminalTagsFoundEventListenerHolder = GameContext.eventRouter.registerListener<CriminalTagsFoundEvent>(
                delegate (CriminalTagsFoundEvent evt)
                {
                    // Events that arrive while a window is up, gameplay is paused or a tutorial
                    // runs are dropped, not queued.
                    if(!isWindowShown && GameTime.IsGameplayPaused() == false && ni.game.tutorial.TutorialManager.isTutorialActive() == false)
                    {
                        // These two pauses stay on until cancelShow, so every show has to end
                        // there.
                        ManuscriptEngine.allowExecution(false);
                        
                        GameTime.SetPausedBySystemTopWindow(true);

                        // The texts and the button are looked up on the window itself, not on a
                        // layout child.
                        TextObjectTMP windowTitle = getChildByName<TextObjectTMP>("WindowTitleText");
                        TextObjectTMP titleText = getChildByName<TextObjectTMP>("TitleText");
                        myOkButton = getChildByName<NIButtonMesh>("OkButton");

                        windowTitle.setText("%rare_plant_found%");
                        // The key is built from the tag name: "ruby" gives "%lode_find_ruby%", and
                        // a null name gives "%lode_find_%".
                        titleText.setText("%lode_find_" + evt.myCriminalTagsName?.ToString() + "%");
                            
                        if(myOkButton != null)
                        {
                            // Closing through the button goes through cancelShow, which also lifts
                            // the pauses.
                            myOkButton.addListener(delegate (ni.game.based.ui.NIButtonBaseMesh btn)
                            {
                                cancelShow();
                            });
                        }
                        
                        showNow();
                        // The flag is set only after showNow; cancelShow reads it.
                        isWindowShown = true;
                    }
                });
            
            // Destroys the tweens and unlistens both events so no handler touches a destroyed
            // window.
            addDestroyHandler(delegate ()
            {
                if(myTween1 != null)
                {
                    myTween1.destroy();
                }

                if(myTween2 != null)
                {
                    myTween2.destroy();
                }

                myActionEventListenerHolder.unlisten();
                myCriminalTagsFoundEventListenerHolder.unlisten();
            });
        }

        private void setupIconsForThree(DisplayObject chosenOne, CraftCompletedEvent evt)
        {
            {
                MeshAnimatorObject icon0 = chosenOne.getChildByName<MeshAnimatorObject>("Icon0");
                
                if(icon0 != null)
                {
                    var meshName = ni.game.logic.LogicHelper.getIcon2Name(evt.myPartNames[0].getFirst());
                    
                    icon0.setMesh(meshName);
                }
            }
            
            {
                MeshAnimatorObject icon1 = chosenOne.getChildByName<MeshAnimatorObject>("Icon1");
                
                if(icon1 != null)
                {
                    var meshName = ni.game.logic.LogicHelper.getIcon2Name(evt.myPartNames[1].getFirst());
                    
                    icon1.setMesh(meshName);
                }
            }
            
            {
                MeshAnimatorObject icon2 = chosenOne.getChildByName<MeshAnimatorObject>("Icon2");
                
                if(icon2 != null)
                {
                    var meshName = ni.game.logic.LogicHelper.getIcon2Name(evt.myPartNames[2].getFirst());
                    
                    icon2.setMesh(meshName);
                }
            }
            
            {
                MeshAnimatorObject icon3 = chosenOne.getChildByName<MeshAnimatorObject>("Icon3");
                
                if(icon3 != null)
                {
                    var meshName = ni.game.logic.LogicHelper.getIcon2Name(evt.myResultName);
                    
                    icon3.setMesh(meshName);
                }
            }
        }

        private void setupIconsForFour(DisplayObject chosenOne, CraftCompletedEvent evt)
        {
            {
                MeshAnimatorObject icon0 = chosenOne.getChildByName<MeshAnimatorObject>("Icon0");
                
                if(icon0 != null)
                {
                    var meshName = ni.game.logic.LogicHelper.getIcon2Name(evt.myPartNames[0].getFirst());
                    
                    icon0.setMesh(meshName);
                }
            }
            
            {
                MeshAnimatorObject icon1 = chosenOne.getChildByName<MeshAnimatorObject>("Icon1");
                
                if(icon1 != null)
                {
                    var meshName = ni.game.logic.LogicHelper.getIcon2Name(evt.myPartNames[1].getFirst());
                    
                    icon1.setMesh(meshName);
                }
            }
            
            {
                MeshAnimatorObject icon2 = chosenOne.getChildByName<MeshAnimatorObject>("Icon2");
                
                if(icon2 != null)
                {
                    var meshName = ni.game.logic.LogicHelper.getIcon2Name(evt.myPartNames[2].getFirst());
                    
                    icon2.setMesh(meshName);
                }
            }
            
            {
                MeshAnimatorObject icon3 = chosenOne.getChildByName<MeshAnimatorObject>("Icon3");
                
                if(icon3 != null)
                {
                    var meshName = ni.game.logic.LogicHelper.getIcon2Name(evt.myPartNames[3].getFirst());
                    
                    icon3.setMesh(meshName);
                }
            }

            {
                MeshAnimatorObject icon4 = chosenOne.getChildByName<MeshAnimatorObject>("Icon4");
                
                if(icon4 != null)
                {
                    var meshName = ni.game.logic.LogicHelper.getIcon2Name(evt.myResultName);
                    
                    icon4.setMesh(meshName);
                }
            }
        }

        protected override void onShow()
        {
            // The window starts at scale 0.6 and y -0.3 before the tweens run.
            transform.localScale = new Vector3(0.6f, 0.6f, transform.localScale.z);
            ComponentUtils.setPositionY(transform, -0.3f);
            
            // Built once on the first show, then rewound and added again on every later show.
            if(myTween1 == null)
            {
                // Scale rises from 0.6 past full size to 1.06, then settles from 1.06 to 1.
                myTween1 = new TweenGroup(new ITweener[]
                {
                    new FloatTween(0.5f, 0.6f, 1.06f, EaseExponential.Standard, delegate(object value)
                    {
                        transform.localScale = new Vector3((float)value, (float)value, transform.localScale.z);
                    }, false),
                    new FloatTween(0.1f, 1.06f, 1f, EaseFunctions2.Linear, delegate(object value)
                    {
                        transform.localScale = new Vector3((float)value, (float)value, transform.localScale.z);
                    }, false),
                }, false);
            }
            
            myTween1.Rewind();
            TweenManager.addTween(myTween1);
            
            if(myTween2 == null)
            {
                // Raises y from myPositionOffset.y - 0.3 to myPositionOffset.y, keeping x and z
                // from the offset.
                myTween2 = new FloatTween(0.5f, -0.3f, 0.0f, null, delegate(object value)
                {
                    transform.localPosition = new Vector3(myPositionOffset.x, myPositionOffset.y + (float)value, myPositionOffset.z);
                }, false);
            }
            
            myTween2.Rewind();
            TweenManager.addTween(myTween2);
        }
        
        protected override void onHide()
        {
            // Removes the tweens from the manager without destroying them, so the next onShow can
            // reuse them, and re-enables the OK button.
            if(myTween1 != null)
            {
                TweenManager.removeTween(myTween1);
            }

            if(myTween2 != null)
            {
                TweenManager.removeTween(myTween2);
            }
            
            if(myOkButton != null)
            {
                myOkButton.setEnabled(true);
            }
        }
        
        /// <summary>
        /// Does nothing unless the static flag says a window is shown. Otherwise it hides the
        /// window, clears the flag and lifts both pauses.
        /// </summary>
        public void cancelShow()
        {
            if(isWindowShown)
            {
                hideNow();
                
                isWindowShown = false;
                GameTime.SetPausedBySystemTopWindow(false);            
                ManuscriptEngine.allowExecution(true);
            }
        }
        
        /// <summary>
        /// Public and static, so one flag covers all instances, and code outside the class can read
        /// whether the popup is up.
        /// </summary>
        public static bool isWindowShown = false;
        
        /// <summary>
        /// myTween1 scales the window and myTween2 raises it.
        /// </summary>
        private ITweener myTween1;
        private ITweener myTween2;
        
        private ni.game.based.ui.NIButtonMesh myOkButton;
        
        private IListenerHolder myActionEventListenerHolder;
        private IListenerHolder myCriminalTagsFoundEventListenerHolder;
    }
}
