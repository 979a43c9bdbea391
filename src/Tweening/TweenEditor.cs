/*
 * A runtime IMGUI panel for building float tweens and previewing them on one cube transform. The
 * values edited in the panels (duration, start and end values, ease function and setter) become a
 * fresh FloatTween each time one is played, added to the chain or saved. Chains are kept in
 * iTweenList and played as a TweenGroup. Update drives game tasks and the tween manager every
 * frame, and OnGUI redraws all panels. Playing anything first resets the cube and removes the
 * running tween, so only one tween runs at a time.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using App;
using Collections;
using Editor;
using Hooks;
using ni.utils.math;
using UnityEngine;

namespace Tweening
{
    public class TweenEditor : MonoBehaviour
    {
        // tween values
        protected string tweenName = "Test";
        protected float duration = 2.0f;
        protected float startValue = -10.0f;
        protected float finishValue = 10.0f;
        public delegate ObjectHandler SetterFactory(object param);


        // member variables
        // ease functions

        InterpolateFunction myTweenFunction = EaseFunctions2.Linear;
        /// <summary>
        /// Bound to ApplyTarget on a setter instance that holds the cube. Saving casts the
        /// delegate's Target back to TweenSetter, so this must always wrap a TweenSetter method.
        /// </summary>
        private ObjectHandler myTweenSetter;

        /// <summary>
        /// Selects which column of setter buttons HandleActionModeSelection draws; only "position",
        /// "rotation" and "scale" are handled.
        /// </summary>
        private string currentActionMode = "position";

        /// <summary>
        /// Tweens queued for a chain. A loaded chain file replaces the whole list.
        /// </summary>
        private List<ITweener> iTweenList = new List<ITweener>();
        /// <summary>
        /// Start seeds this with the first registered group, so EaseRegistry must hold at least one
        /// ease type before the ease panel is drawn.
        /// </summary>
        private Type chosenGroup;
        public Transform cube;
        /// <summary>
        /// The tween currently registered with TweenManager, or null; resetCube removes it and
        /// clears this field.
        /// </summary>
        private ITweener iTweenPlaying;

        void Start()
        {
            // Defaults to the X position setter, so a tween can be played or saved before any
            // setter button is pressed.
            myTweenSetter = new ObjectHandler(new TransformSetPositionX(cube).ApplyTarget);
            chosenGroup = EaseRegistry.easeTypelist[0];
        }

        /// <summary>
        /// Called from OnGUI. Panels that open a BeginArea rectangle sit in fixed columns, while
        /// the settings fields flow down the left edge.
        /// </summary>
        protected virtual void DrawPanels()
        {
            HandleTempTweenSettingsAndPlayUi();
            HandleActionModeSelection();
            HandleEaseSelectorSection();
            HandleChainSavedUi();
            HandleSaveLoad();
        }

        void HandleSaveLoad()
        {
            if (GUILayout.Button("Save Tween"))
            {
                // Saved under the raw name with isFullSet false; TweenSerializer adds the Tweens
                // folder and the .txt extension.
                TweenSerializer.SaveTween(new FloatTween(duration, startValue, finishValue, myTweenFunction, myTweenSetter,false), tweenName);
            }
            
            // Button is evaluated first, so it is always drawn; the count check only keeps an
            // empty chain from being written.
            if (GUILayout.Button("Save chain") && iTweenList.Count > 0)
            {
                TweenSerializer.SaveTween(new TweenGroup(iTweenList.ToArray(), false),  tweenName);
            }

            if (GUILayout.Button("Load File"))
            {
                // Loads from the relative path Tweens/ plus the titlelized name, and the loaded
                // setter is retargeted at the cube.
                var newTween = TweenSerializer.LoadTween("Tweens/" + FileExplorerLauncher.titlelize(tweenName), cube, false);
                // A single tween copies its values back into the edit fields and a chain replaces
                // the queue. When the load returns null, nothing changes.
                if (newTween is FloatTween)
                {
                    this.duration = ((FloatTween) newTween).duration();
                    this.startValue = ((FloatTween)newTween).startValue();
                    this.finishValue = ((FloatTween)newTween).finishValue();
                    this.myTweenFunction = ((FloatTween)newTween).easeFunction();
                    this.myTweenSetter = ((FloatTween)newTween).valueSetter();
                }
                else if(newTween is TweenGroup)
                {
                    iTweenList = ((TweenGroup)newTween).tweens();
                }
            }
        }

        void HandleChainSavedUi()
        {
            if (GUILayout.Button("play current tween"))
            {
                playTween(new FloatTween(duration, startValue, finishValue, myTweenFunction, myTweenSetter,false));
            }
            
            if (GUILayout.Button("add current to chain"))
            {
                iTweenList.Add(new FloatTween(duration, startValue, finishValue, myTweenFunction, myTweenSetter,false));
            }
            
            if (GUILayout.Button("load name to chain"))
            {
                // Appends whatever LoadTween returns, so a chain file nests as one element, and a
                // file with an unrecognised class adds null.
                iTweenList.Add(TweenSerializer.LoadTween("Tweens/" + FileExplorerLauncher.titlelize(tweenName), cube, false));
            }

            if (GUILayout.Button("play chain") && iTweenList.Count > 0)
            {
                // Built from a ToArray copy, so later edits to iTweenList do not alter the group
                // being played.
                playTween(new TweenGroup(iTweenList.ToArray(), false));
            }

            if (GUILayout.Button("clear chain"))
            {
                // Clearing also stops any playing tween and puts the cube back in its start pose.
                iTweenList.Clear();
                resetCube();
            }
        }

        /// <summary>
        /// Virtual so subclasses can change the per-frame work. Game tasks are updated before
        /// tweens advance.
        /// </summary>
        public virtual void Tick()
        {
            GameContext.updateTasks();
            TweenManager.update();
        }

        void Update()
        {
            Tick();
        }

        void OnGUI()
        {
            DrawPanels();
        }
        
        /// <summary>
        /// The running tween is removed before the pose is restored, otherwise it would keep
        /// writing to the cube. This method is also the completion callback of every played tween.
        /// </summary>
        void resetCube()
        {
            if (iTweenPlaying != null)
            {
                TweenManager.removeTween(iTweenPlaying);
                iTweenPlaying = null;
            }
            // The start pose is position (-10, -4, 0) at unit scale. The color is set on the
            // shared material, so every renderer using that material turns white.
            cube.position = new Vector3(-10,-4,0);
            cube.localScale = new Vector3(1f,1f,1f);
            cube.GetComponent<Renderer>().sharedMaterial.SetColor("_Color",Color.white);
        }

        // just plays the current values
        void playTempTween()
        {
            playTween(new FloatTween(duration, startValue, finishValue, myTweenFunction, myTweenSetter, false));
        }

        void playTween(ITweener tween)
        {
            // Resetting first means starting a new tween always cancels the previous one.
            resetCube();
	        
            iTweenPlaying = tween;
            // When the tween finishes, the cube snaps back to its start pose and iTweenPlaying is
            // cleared.
            iTweenPlaying.SetCallback(new VoidHandler(resetCube));
            TweenManager.addTween(iTweenPlaying);
        }

        void HandleTempTweenSettingsAndPlayUi()
        {
            // A fixed column at x = 125 shows the chain size; the fields after EndArea are outside
            // any area and flow at the left.
            GUILayout.BeginArea(new Rect(125, 0, 100, Screen.height));
            GUILayout.Label("Current Chain Length: " + iTweenList.Count);
            GUILayout.EndArea();
            
            GUILayout.Label("Name: ");
            tweenName = GUILayout.TextField(tweenName, 25);
            GUILayout.Label("duration: ");
            // Each value is turned back into text and parsed again on every GUI pass, so the box
            // shows the float's ToString form rather than the exact characters typed.
            duration = NIMathUtils.ParseToFloat(GUILayout.TextField(duration.ToString(), 25));
            GUILayout.Label("startValue: ");
            startValue = NIMathUtils.ParseToFloat(GUILayout.TextField(startValue.ToString(), 25));
            GUILayout.Label("endValue: ");
            finishValue = NIMathUtils.ParseToFloat(GUILayout.TextField(finishValue.ToString(), 25));
        }

        void HandleEaseSelectorSection()
        {
            // The columns are placed from the right edge: modes at width-500, setters at
            // width-375, groups at width-250 and functions at width-125, each 100 wide.
            GUILayout.BeginArea(new Rect(Screen.width - 250, 0, 100, Screen.height));
            GUILayout.Label("Ease Groups");
            foreach (var ease in EaseRegistry.easeTypelist)
            {
                if (GUILayout.Button(ease.Name))
                {
                    chosenGroup = ease;
                }
            }
            GUILayout.EndArea();

            GUILayout.BeginArea(new Rect(Screen.width - 125, 0, 100, Screen.height));
            GUILayout.Label("Ease Types");
            GUILayout.Label(chosenGroup.Name);
            // GetMethods lists public methods including inherited ones, and only static ones get a
            // button. Each is bound as an InterpolateFunction, so a group's static public methods
            // have to match that delegate's signature.
            foreach (var ease in chosenGroup.GetMethods())
            {
                if (ease.IsStatic && GUILayout.Button(ease.Name))
                {
                    myTweenFunction = (InterpolateFunction)Delegate.CreateDelegate(typeof(InterpolateFunction), ease);
                    // Picking an ease previews it at once with the current values.
                    playTempTween();
                }
            }
            GUILayout.EndArea();
        }

        void HandleActionModeSelection()
        {
            GUILayout.BeginArea(new Rect(Screen.width - 500, 0, 100, Screen.height));
            GUILayout.Label("Tween Action Group");
            if (GUILayout.Button("position"))
            {
                currentActionMode = "position";
            }
            if (GUILayout.Button("rotation"))
            {
                currentActionMode = "rotation";
            }
            if (GUILayout.Button("scale"))
            {
                currentActionMode = "scale";
            }
            GUILayout.EndArea();

            GUILayout.BeginArea(new Rect(Screen.width - 375, 0, 100, Screen.height));
            // Only the current mode's buttons are drawn; the chosen setter stays in effect across
            // mode switches until another setter button is pressed.
            switch (currentActionMode)
            {
                case "position":
                    if (GUILayout.Button("set X position"))
                    {
                        // Each press builds a new setter bound to the cube and drops the previous
                        // one.
                        myTweenSetter = new ObjectHandler(new TransformSetPositionX(cube).ApplyTarget);
                    }
                    if (GUILayout.Button("set Y position"))
                    {
                        myTweenSetter = new ObjectHandler(new TransformSetPositionY(cube).ApplyTarget);
                    }
                    if (GUILayout.Button("set Z position"))
                    {
                        myTweenSetter = new ObjectHandler(new TransformSetPositionZ(cube).ApplyTarget);
                    }
                    break;

                case "rotation":
                    if (GUILayout.Button("set X rotation"))
                    {
                        myTweenSetter = new ObjectHandler(new TransformSetRotationX(cube).ApplyTarget);
                        
                    }
                    if (GUILayout.Button("set Y rotation"))
                    {
                        myTweenSetter = new ObjectHandler(new TransformSetRotationY(cube).ApplyTarget);
                    }
                    if (GUILayout.Button("set Z rotation"))
                    {
                        myTweenSetter = new ObjectHandler(new TransformSetRotationZ(cube).ApplyTarget);
                    }
                    break;

                case "scale":
                    if (GUILayout.Button("set X scale"))
                    {
                        myTweenSetter = new ObjectHandler(new TransformSetScaleX(cube).ApplyTarget);
                    }
                    if (GUILayout.Button("set Y scale"))
                    {
                        myTweenSetter = new ObjectHandler(new TransformSetScaleY(cube).ApplyTarget);
                    }
                    if (GUILayout.Button("set Z scale"))
                    {
                        myTweenSetter = new ObjectHandler(new TransformSetScaleZ(cube).ApplyTarget);
                    }
                    break;
            }
            GUILayout.EndArea();
        }
    }
}
