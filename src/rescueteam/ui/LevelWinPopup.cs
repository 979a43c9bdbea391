/*
 * Runs the level-complete popup. initialize reads the last level's stars, times and shop points
 * from logic variables, shows the time texts only in time mode (otherwise three stars), and sets
 * up the Next button from the level number. Each earned star then gets a sideways swing, a drop, a
 * scale pulse and a rotation, started by scheduled jobs staggered by star index, plus a particle
 * tail. Every job and tween is kept in lists so that both re-initializing and hiding cancel the
 * previous run first. A small fabric for MainMenuWindow is also declared here.
 */
using ni.camera;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.game.logic;
using ni.ui;
using ni.utils.math;
using ni.utils.str;
using System.Collections.Generic;
using UnityEngine;
using ni.game.gameresources.events;
using ni;
using Tweening;
using Collections;
using Audio;

namespace rescueteam.ui
{
	public class LevelWinPopup : UIWindowBase
	{
		private List<ITweener> myTweens=new List<ITweener>();
		/// <summary>
		/// Jobs and tweens are tracked so cancelJobsAndTweens can stop a run that is still in
		/// progress.
		/// </summary>
		private List<ScheduledJob> myJobs=new List<ScheduledJob>();

		private MeshAnimatorObject[] myStars=new MeshAnimatorObject[3];
		private ParticlesObject[] myParticles=new ParticlesObject[3];
		private TextObjectTMP myYourTimeLabel;
		private TextObjectTMP myYourTimeValue;
		private TextObjectTMP myBestTimeValue;
		private TextObjectTMP myWithoutTimeModeText;
		private NIButtonMesh myNextButton;
		private NIButtonMesh myRestartButton;
		private TextObjectTMP myShopPoints;
		/// <summary>
		/// Base positions are captured once in onCreated; every animation starts from and returns
		/// to them.
		/// </summary>
		private Vector3[] myStarLocalPositions=new Vector3[3];

		private const float tweenDurationInSeconds=2f;

		protected override void onCreated ()
		{
			base.onCreated ();
			myYourTimeLabel=getChildByName<TextObjectTMP>("YourTimeLabel");
			myYourTimeValue=getChildByName<TextObjectTMP>("YourTimeValue");
			myBestTimeValue=getChildByName<TextObjectTMP>("BestTimeValue");
			myWithoutTimeModeText=getChildByName<TextObjectTMP>("WithoutTimeModeText");
			for(int i=0; i<myStars.Length; i++){
				myStars[i]=getChildByName<MeshAnimatorObject>("Star"+i.ToString());
				myStarLocalPositions[i]=myStars[i].transform.localPosition;
			}
			myRestartButton=getChildByName<NIButtonMesh>("RestartButton");
			// The listener only hides the popup.
			myRestartButton.addListener ((NIButtonBaseMesh btn) => {
				hideNow();
			});
			myNextButton=getChildByName<NIButtonMesh>("NextButton");
			myShopPoints=getChildByName<TextObjectTMP>("shopPoints");
		}

		public void initialize ()
		{
			// Clears jobs and tweens from an earlier showing before new ones are created.
			cancelJobsAndTweens();
			// Without time mode all three stars are shown.
			int stars=3;
			if(!GameContext.isTimeMode()){
				myYourTimeLabel.setActive(false);
				myWithoutTimeModeText.setActive(true);
			}else{
				myYourTimeLabel.setActive(true);
				myWithoutTimeModeText.setActive(false);
				// A value of 0 or less shows no star.
				stars=TypeConvert.asInt(GameContext.logicManager.getVariable(SystemStrings.str_lastLevelStars).getValue());
				myYourTimeValue.setTextAsIs(StringUtils.millisecondsToMMSSTimeString(TypeConvert.asInt(GameContext.logicManager.getVariable(SystemStrings.str_lastLevelTime).getValue())));
				myBestTimeValue.setTextAsIs(StringUtils.millisecondsToMMSSTimeString(TypeConvert.asInt(GameContext.logicManager.getVariable(SystemStrings.str_lastLevelBestTime).getValue())));
			}
			myShopPoints.setTextAsIs(TypeConvert.asInt(GameContext.logicManager.getVariable(RescueTeamStrings.str_lastShopPoints).getValue()).ToString());
			myNextButton.setEnabled(true);
			myRestartButton.setEnabled(true);
			setupStars(stars);
			setupNextButton();
		}

		private void setupNextButton(){
			LevelObject levelObject=LevelObject.getLevelObject();
			if(levelObject!=null){
				int levelNum=levelObject.getLevelNum();
				// Setup runs on every initialize, so old listeners are removed before new ones are
				// added.
				myNextButton.removeAllListeners();
				// With the collector's edition the extra levels count too; with 20 main and 5
				// extra levels, the last level is 25 with it and 20 without it.
				if(GameSettings.CollectorsEdition() ? (levelNum>=GameSettings.LevelsNumber()+GameSettings.ExtraLevelsNumber()) : 
					(levelNum>=GameSettings.LevelsNumber())){
					// The action is cleared, and the listener hides the popup and opens the
					// authors window, whose back button goes to the menu.
					myNextButton.BUTTON_ACTION=string.Empty;
					myNextButton.addListener (delegate(NIButtonBaseMesh btn) {
						hideNow();
						RescueTeamBootManager.openAuthorsWindow().setBackButtonAction("GOTO_MENU");
					});
				}else{
					// In the collector's edition, finishing the last main level before the
					// per-mode extra-unlock profile key exists sends the player to the menu
					// instead of the map.
					if(GameSettings.CollectorsEdition () && levelNum==GameSettings.LevelsNumber()
						&& !GameContext.userProfile.containsKey(GameContext.gameMode()+"_EXTRA_UNLOCKING_SHOWN")){
						myNextButton.BUTTON_ACTION="GOTO_MENU";
						myNextButton.addListener(delegate(NIButtonBaseMesh btn) {
							hideNow();
						});
					}else{
						myNextButton.BUTTON_ACTION="RETURN_TO_MAP";
						myNextButton.addListener (delegate(NIButtonBaseMesh btn) {
							hideNow();
						});
					}
				}
			}
		}

		private void setupStars(int stars){
			// The offset is a random sign times 5 and is flipped before each earned star; starting
			// at -5, star 0 swings to 5 and star 1 to -5.
			float a=(Random.Range(-1.0f, 1.0f)<0f ? (-1f) : 1f)*5f;
				for(int i=0; i<3; i++){
					// Every star is first pushed 0.1 back on z from its base position.
					myStars[i].transform.localPosition=ComponentUtils.WithZ(myStarLocalPositions[i], myStarLocalPositions[i].z+0.1f);
					if(i<stars){
						BaseObject star=myStars[i];
						star.setActive(true);
						Vector3 pos0=myStarLocalPositions[i];
						a*=-1f;
						// X moves from the base position to the offset and back, one unit per
						// step, keeping the transform and TransformDataComponent in sync; z stays
						// 0.1 back only on the way out.
						ITweener starTweenX=new TweenGroup(new ITweener[]{
							new FloatTween(1f, pos0.x, a, new InterpolateFunction(EaseExponential.Standard), 
								new ObjectHandler((object value) => {
									float xx=(float)value;
									star.transform.localPosition=new Vector3(xx,star.transform.localPosition.y,pos0.z+0.1f);
									star.TransformDataComponent.SetPosition(new Vector3(xx, star.TransformDataComponent.y,pos0.z+0.1f));
								}), false),
							new FloatTween(1f, a, pos0.x, new InterpolateFunction(EaseExponential.Standard), 
								new ObjectHandler((object value) => {
									float xx=(float)value;
									star.transform.localPosition=new Vector3(xx,star.transform.localPosition.y,pos0.z);
									star.TransformDataComponent.SetPosition(new Vector3(xx, star.TransformDataComponent.y,pos0.z));
								}), false)
						}, false);
						myTweens.Add(starTweenX);
						// Y falls from base+2 to base+3, then drops to base, so the star comes in
						// from above.
						ITweener starTweenY=new TweenGroup(new ITweener[]{
							new FloatTween(1f, pos0.y+2, pos0.y+3, new InterpolateFunction(EaseExponential.Standard), 
								new ObjectHandler((object value) => {
									float yy=(float)value;
									star.transform.localPosition=new Vector3(star.transform.localPosition.x, yy, star.transform.localPosition.z);
									star.TransformDataComponent.SetPosition(new Vector3(star.TransformDataComponent.x, yy, star.TransformDataComponent.z));
								}), false),
							new FloatTween(1f, pos0.y+3, pos0.y, new InterpolateFunction(EaseExponential.Standard), 
								new ObjectHandler((object value) => {
									float yy=(float)value;
									star.transform.localPosition=new Vector3(star.transform.localPosition.x, yy, star.transform.localPosition.z);
									star.TransformDataComponent.SetPosition(new Vector3(star.TransformDataComponent.x, yy, star.TransformDataComponent.z));
								}),false)
						}, false);
						int local_i=i;
						// When the drop ends, the star's particle tail stops looping; the null
						// check covers a tail not yet created.
						starTweenY.SetCallback(new VoidHandler(()=>{
							if(myParticles[local_i]!=null){
								myParticles[local_i].loop=false;
							}
						}));
					myTweens.Add(starTweenY);
					// The scale eases from 1.12 to 0.94 over 2, pops to 1.64, then settles to 1 in
					// two 0.15 steps.
					ITweener scaleTween=new TweenGroup(new ITweener[]{
						new FloatTween(2f, 1.12f, 0.94f, new InterpolateFunction(EaseExponential.Standard), 
							new ObjectHandler((object value) => {
								float sc=(float)value;
								star.transform.localScale=new Vector3(sc, sc, 1f);
								star.TransformDataComponent.SetScale(sc, sc);
							}), false),
						new FloatTween(0.15f, 0.94f, 1.64f, new InterpolateFunction(EaseExponential.Standard), 
							new ObjectHandler((object value) => {
								float sc=(float)value;
								star.transform.localScale=new Vector3(sc, sc, 1f);
								star.TransformDataComponent.SetScale(sc, sc);
							}), false),
						new FloatTween(0.15f, 1.64f, 1f, new InterpolateFunction(EaseExponential.Standard), 
							new ObjectHandler((object value) => {
								float sc=(float)value;
								star.transform.localScale=new Vector3(sc, sc, 1f);
								star.TransformDataComponent.SetScale(sc, sc);
							}), false)
					}, false);
					myTweens.Add(scaleTween);
					FloatTween rotateTween=TweenFactory.BuildTransformRotationTween(star.transform, 1f, 2.3f);
					myTweens.Add(rotateTween);
					// Delays of 0, 400 and 800 start the stars one after another; the rotation
					// tween is started together with the other three.
					myJobs.Add(GameContext.jobProcessor.Schedule((int)(i*400f), new VoidAction(() => {
						TweenManager.addTween(rotateTween);
						TweenManager.addTween(starTweenX);
						TweenManager.addTween(starTweenY);
						TweenManager.addTween(scaleTween);
					}), "startStarTweenJob"+i.ToString(), false, 0));
				}else{
					myStars[i].setActive(false);
				}
				GameContext.audioManager.playSound("win_star_"+stars.ToString(), false, 8, false);
			}
			initializeParticles(stars);
		}

		/// <summary>
		/// Each earned star gets its tail once, parented 0.01 forward on z; on later showings it is
		/// reused with looping turned back on, because the drop callback turned it off.
		/// </summary>
		private void initializeParticles(int starsCount){
			for(int i=0; i<starsCount; i++){
				if(myParticles[i]==null){
					ParticlesObject obj=ParticlesEffects.tail(RescueTeamStrings.str_achievementslights, SystemStrings.str_idle0);
					myStars[i].addChild(obj, new Vector3(0, 0, 0.01f));
					myParticles[i]=obj;
				}else{
					myParticles[i].loop=true;
				}
				myParticles[i].play();
			}		
		}

		public override void showNow ()
		{
			// The popup opens with fog, and the callback registers it as a System window.
			GameContext.windowManager.openWithFog(this, delegate {
				GameContext.windowManager.addWindow(this, WindowType.System);
			});
		}
		protected override void onHide ()
		{
			// Hiding cancels pending jobs, so no tween starts on a closed popup.
			cancelJobsAndTweens();
		}

		private void cancelJobsAndTweens(){
			for(int i=0; i<myJobs.Count; i++){
				GameContext.jobProcessor.Cancel(myJobs[i]);
			}
			myJobs.Clear();
			for(int i=0; i<myTweens.Count; i++){
				if(myTweens[i]!=null){
					// Null entries are skipped; each tween is stopped before it is destroyed.
					myTweens[i].Stop(false);
					myTweens[i].destroy(false);
				}
			}
			myTweens.Clear();
		}
	}

	/// <summary>
	/// Builds MainMenuWindow instances through the base fabric with two fixed flags.
	/// </summary>
	public class MainMenuWindowFabric : BaseObjectFabric<MainMenuWindow>
	{
		public MainMenuWindowFabric () : base(false, true)
		{}
	}
}
