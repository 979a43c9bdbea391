/*
 * Draws an on-screen debug overlay with Unity's immediate-mode GUI. It shows the build version,
 * prev/next level buttons in debug mode, and a column of counters: FPS, errors, tweens, scripts,
 * jobs, geometry, memory, strings and others. The label rectangles are fixed at type
 * initialization by getY, which moves a shared y down by 20 on each call, so field order sets the
 * vertical order. OnGUI reads most values live on each GUI event, but the pending-job list and
 * vertex/triangle totals change only when onFutureIntervalUpdated is called, so OnGUI shows their
 * last cached values. Label text colour follows FPS and turns red once any exception has been
 * registered.
 */
using System.Collections.Generic;
using Audio;
using ni.core;
using ni.game.based;
using ni.game.logic;
using ni.manuscript;
using ni.utils.log.ui;
using ni.utils.material;
using ni.utils.mesh;
using ni.utils.str;
using Tweening;
using UnityEngine;

namespace ni.utils.debug {
    public class DebugStats : MonoBehaviour {
        /// <summary>
        /// Running cursor for getY; it starts at 110, so the first row getY hands out, Prev/Next,
        /// lands at 130.
        /// </summary>
        private static int y = 110;
        
        /// <summary>
        /// The build label sits at the top-left and does not use the y cursor.
        /// </summary>
        private static readonly Rect myBuildVersionRect = new Rect(0, 0, 200, 20);
        /// <summary>
        /// Prev and Next share one row: Next starts where Prev ends (x = 40) and copies Prev's y.
        /// </summary>
        private static readonly Rect PrevRect = new Rect(0, getY(), 40, 15);
        private static readonly Rect NextRect = new Rect(PrevRect.width, PrevRect.y, 40, 15);
        /// <summary>
        /// Static field initializers run in textual order, so each getY call here yields 20 more
        /// than the one above: FPS at 150, Errors at 170, Tweens at 190, and so on.
        /// </summary>
        private static readonly Rect myFPSRect = new Rect(0, getY(), 200, 20);
        private static readonly Rect myErrorsRect = new Rect(0, getY(), 200, 20);
        private static readonly Rect TweensRect = new Rect(0, getY(), 200, 20);
        private static readonly Rect ScriptRect = new Rect(0, getY(), 200, 20);
        private static readonly Rect LevelTimeRect = new Rect(0, getY(), 200, 20);
        private static readonly Rect VertexRect = new Rect(0, getY(), 200, 20);
        private static readonly Rect TrianglesRect = new Rect(0, getY(), 200, 20);
        private static readonly Rect VideoMemoryRect = new Rect(0, getY(), 200, 20);
        private static readonly Rect MeshCountRect = new Rect(0, getY(), 200, 20);
        private static readonly Rect EntitiesCountRect = new Rect(0, getY(), 200, 20);
        private static readonly Rect TotalMaterialCountRect = new Rect(0, getY(), 200, 20);
        private static readonly Rect StrInfoRect = new Rect(0, getY(), 200, 20);
        private static readonly Rect StrMaxInfoRect = new Rect(0, getY(), 200, 20);
        private static readonly Rect GameplaySpeedRect = new Rect(0, getY(), 200, 20);
        private static readonly Rect ResolutionRect = new Rect(0, getY(), 200, 20);
        private static readonly Rect LogsRect = new Rect(0, getY(), 200, 20);
        private static readonly Rect TutorialsRect = new Rect(0, getY(), 200, 20);
        private static readonly Rect ZoomInfoRect = new Rect(0, getY(), 200, 20);
        /// <summary>
        /// The Jobs row skips an extra 20 below the zoom row, and OnGUI stacks the per-job lines
        /// underneath it.
        /// </summary>
        private static readonly Rect JobsRect = new Rect(0, getY() + 20, 200, 20);
        
        /// <summary>
        /// Created once per component in getStyle and reused for every label.
        /// </summary>
        private Texture2D backTexture;
        /// <summary>
        /// getStyle reads this when it builds each style, so it must be set before the label that
        /// should use the colour.
        /// </summary>
        private Color myTextColor;
        
        /// <summary>
        /// Snapshot of the pending jobs, replaced only in onFutureIntervalUpdated.
        /// </summary>
        private static List<ScheduledJob> myJobs = new List<ScheduledJob>();
        /// <summary>
        /// Cached totals from updateGeometryInfo; they are static, so all instances share them.
        /// </summary>
        private static int totalVertexes = 0;
        private static int totalTriangles = 0;

        /// <summary>
        /// Each call moves the shared cursor, so any extra call would shift every later row down.
        /// </summary>
        private static int getY() {
            y += 20;
            return y;
        }
        
        /// <summary>
        /// Builds a new GUIStyle on every call so it picks up the current myTextColor; the
        /// background is one translucent grey pixel stretched behind the label.
        /// </summary>
        private GUIStyle getStyle() {
            if (backTexture == null) {
                backTexture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
                backTexture.SetPixel(0, 0, new Color(0.3f, 0.3f, 0.3f, 0.3f));
                backTexture.Apply();
            }
    
            GUIStyle style = new GUIStyle {
                fontSize = 12,
                normal = new GUIStyleState { textColor = myTextColor, background = backTexture }
            };
            return style;
        }
    
        /// <summary>
        /// Loads the next level number and wraps to 1 past the combined count of regular, extra and
        /// test levels: with 10 + 2 + 3 = 15, level 15 goes to 1. It does nothing when no
        /// LevelObject exists.
        /// </summary>
        private static void openNextLevel() {
            LevelObject levelObject = LevelObject.getLevelObject();
            if (levelObject == null) {
                return;
            }
    
            int nextLevel = levelObject.getLevelNum() + 1;
            if (nextLevel > GameSettings.LevelsNumber() 
                                    + GameSettings.ExtraLevelsNumber() + GameSettings.TestLevelsNumber) {
                nextLevel = 1;
            }
            // playLevel takes the level number as a string.
            GameContext.getApp().playLevel(string.Empty + nextLevel);
        }
    
        /// <summary>
        /// Mirrors openNextLevel: going below 1 wraps to the last level, the combined count of
        /// regular, extra and test levels.
        /// </summary>
        private static void openPrevLevel() {
            LevelObject levelObject = LevelObject.getLevelObject();
            if (levelObject == null) {
                return;
            }
    
            int prevLevel = levelObject.getLevelNum() - 1;
            if (prevLevel < 1) {
                prevLevel = GameSettings.LevelsNumber() + GameSettings.ExtraLevelsNumber() + 
                            GameSettings.TestLevelsNumber;
            }
            GameContext.getApp().playLevel(string.Empty + prevLevel);
        }
        
        /// <summary>
        /// Unity calls this for each GUI event.
        /// </summary>
        private void OnGUI() {
            GUI.Label(myBuildVersionRect, "Build: " + GameContext.buildVersion, getStyle());
            // The navigation buttons appear only in debug mode while a level is loaded.
            if (GameSettings.DebugMode() && LevelManager.InLevel) {
                if (GUI.Button(PrevRect, "Prev")) {
                    openPrevLevel();
                }
                if (GUI.Button(NextRect, "Next")) {
                    openNextLevel();
                }
            }
            // Below 30 FPS the text is red, below 60 yellow, otherwise white; this colour carries
            // into every later label unless changed.
            if (BaseBootManager.Fps < 30f) {
                myTextColor = Color.red;
            } else if (BaseBootManager.Fps < 60f) {
                myTextColor = Color.yellow;
            } else {
                myTextColor = Color.white;
            }
            GUI.Label(myFPSRect, "FPS: " + BaseBootManager.Fps.ToString("f2"), getStyle());
            
            // Keeps the FPS colour but switches to red when any exception is registered, and the
            // red then stays for the errors label and every label after it in this pass.
            Color defaultTextColor = myTextColor;
            int exceptionsCount = GameContext.errorManager.getAllExceptions().Count;
            myTextColor = (exceptionsCount > 0) ? Color.red : defaultTextColor;
            GUI.Label(myErrorsRect, "Errors: " + exceptionsCount, getStyle());
            GUI.Label(TweensRect, "Tweens: " + TweenManager.GetTweenCount().ToString(), getStyle());
            GUI.Label(ScriptRect, "Scripts: " + ManuscriptEngine.getCount().ToString(), getStyle());
            // Drawn at JobsRect, the bottom row, even though it is emitted among the other
            // counters.
            GUI.Label(JobsRect, "Jobs: " + GameContext.jobProcessor.GetCount().ToString(), getStyle());
            // The level time is cast to int and shown as a time string built from milliseconds.
            GUI.Label(LevelTimeRect, "LevelTime: " + StringUtils.millisecondsToTimeString((int)GameContext.getLevelTime()), getStyle());
            GUI.Label(VertexRect, "Vertexes: " + totalVertexes.ToString(), getStyle());
            GUI.Label(TrianglesRect, "Triangles: " + totalTriangles.ToString(), getStyle());
            GUI.Label(VideoMemoryRect, "Video Mem: " + SystemInfo.graphicsMemorySize.ToString(), getStyle());
            GUI.Label(MeshCountRect, "Meshes: " + MeshUtils.getMeshCount().ToString(), getStyle());
            GUI.Label(EntitiesCountRect, "Entities: " + GameContext.entityEngine.getEntities().size().ToString(), getStyle());
            GUI.Label(TotalMaterialCountRect, "Materials: " + MaterialUtils.getMaterialsCount().ToString(), getStyle());
            GUI.Label(StrInfoRect, "Str total: " + Str.StrCount.ToString() + " Str symbols = " + Str.SymbolsCount.ToString(), getStyle());
            GUI.Label(StrMaxInfoRect, "Str max length: " + Str.MaxStrLength.ToString(), getStyle());
            GUI.Label(GameplaySpeedRect, "Gameplay speed: " + GameTime.GetGameplayTimeScale().ToString(), getStyle());
            GUI.Label(ResolutionRect, "Resolution: " + Screen.width.ToString() + "x" + Screen.height.ToString(), getStyle());
            GUI.Label(LogsRect, "Logs: " + NILoggerAppWindow.collectedLogsCount().ToString(), getStyle());
            GUI.Label(TutorialsRect, "Tutorial scripts: " + (ManuscriptEngine.isEnabledScriptsForType(SystemStrings.str_tutorial) ? "On" : "Off"), getStyle());
            // The zoom row is drawn only while a level object exists, and shows the x component of
            // its local scale.
            if (LevelObject.getLevelObject() != null) {
                GUI.Label(ZoomInfoRect, "LevelObject zoom: " + LevelObject.getLevelObject().transform.localScale.x.ToString(), getStyle());
            }
            
            // Rect is a struct, so moving this copy leaves JobsRect unchanged; the first job lands
            // at JobsRect.y + 20 and each next one 20 lower.
            Rect jobsInfoRect = JobsRect;
            for (int i = 0; i < myJobs.Count; i++) {
                jobsInfoRect.y += 20;
                string jobName = myJobs[i].myJobName;
                // Jobs without a name are listed as "<noname>".
                if (string.IsNullOrEmpty(jobName)) {
                    jobName = "<noname>";
                }
                GUI.Label(jobsInfoRect, "job: " + jobName, getStyle());
            }
        }

        /// <summary>
        /// Sums vertex counts and triangle index counts over every MeshFilter that
        /// FindObjectsOfType returns, then turns indices into triangles: 36 indices gives 12
        /// triangles.
        /// </summary>
        private void updateGeometryInfo() {
            totalVertexes = 0;
            totalTriangles = 0;
            foreach (MeshFilter mf in FindObjectsOfType(typeof(MeshFilter))) {
                totalVertexes += mf.sharedMesh.vertexCount;
                totalTriangles += mf.sharedMesh.triangles.Length;
            }
            // Divided once, after summing all meshes.
            totalTriangles /= 3;
        }

        /// <summary>
        /// Refreshes the cached job list and geometry totals; the scan over all mesh filters runs
        /// only here, never per GUI event.
        /// </summary>
        public void onFutureIntervalUpdated() {
            myJobs = GameContext.jobProcessor.GetPendingJobs();
            updateGeometryInfo();
        }
    }
}
