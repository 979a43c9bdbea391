/*
 * Shows the current level's tasks as rows in a panel placed against the top-right of the camera
 * view. onCreated pre-builds five hidden rows, loaded from a window file and parented to the
 * TasksBack mesh. initialize binds one row per task, adding rows when a level has more tasks,
 * hides the rest and stacks the used rows. Each row fills its text from the localized task name,
 * with a progress counter kept current by the task's trigger events when the text has a
 * placeholder. Each row also swaps its checkbox and shows a strike line when the task's state
 * changes, animating the line on completion.
 */
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.game.gameresources.events;
using ni.game.logic;
using ni.ui;
using ni.utils.math;
using ni.utils.str;
using UnityEngine;
using System.Collections.Generic;
using ni.camera;
using ni;
using Tweening;
using Collections;
using Editor;
using EditorEvents2;

namespace rescueteam.ui
{
	public class LevelTasksPanel : UIWindowBase
	{
		private RescueTeamLevel myRescueTeamLevel;
		private MeshAnimatorObject myTasksBack;
		private List<TaskUIContainer> myTaskUIContainers;

		private const float defaultZpositionTask = -0.25f;

		protected override void onCreated ()
		{
			base.onCreated ();
			clearHoverCollider();
			myTasksBack=getChildByName<MeshAnimatorObject>("TasksBack");
			myTaskUIContainers=new List<TaskUIContainer>();
			// Five rows exist up front; initialize creates more only when a level has more tasks
			// than that.
			addTaskUIContainers(5);
		}

		private void addTaskUIContainers(int tasksCount)
		{
			// The loop starts at the current count, so a target at or below Count creates nothing,
			// and index-based names stay unique.
			for(int i=myTaskUIContainers.Count; i<tasksCount; i++){
				TaskUIContainer taskUIContainer=GameContext.windowManager.createAsControl<TaskUIContainer>("TaskUIContainer"+i.ToString());
				taskUIContainer.loadFromFile(str_TaskItemPath);
				myTasksBack.addChild(taskUIContainer);
				// New rows stay hidden until TaskUIContainer.initialize activates them.
				taskUIContainer.setActive(false);
				myTaskUIContainers.Add(taskUIContainer);
			}
		}

		private static readonly Str str_TaskItemPath=Str.create("Data/Windows/TaskItem");

		public void initialize ()
		{
			// If the level object is not a RescueTeamLevel, the panel is left as it was.
			myRescueTeamLevel=(LevelObject.getLevelObject() as RescueTeamLevel);
			if(myRescueTeamLevel!=null){
				int tasksCount=myRescueTeamLevel.getTasksCount();
				if(tasksCount>myTaskUIContainers.Count){
					addTaskUIContainers(tasksCount);
				}
				for(int i=0; i<tasksCount; i++){
					myTaskUIContainers[i].initialize(myRescueTeamLevel.getTask(i));
				}
				// Hides rows left over from an earlier level that had more tasks.
				for(int i=tasksCount; i<myTaskUIContainers.Count; i++){
					myTaskUIContainers[i].setActive(false);
				}
				arrangeTasks(tasksCount);
			}
		}

		protected override void onChangeScreenSize (GameEventOne evt)
		{
			base.onChangeScreenSize (evt);
			setPosition ();
		}

		public void setPosition(){
			// Puts the panel's right and top edges on the camera's max X and Y, truncated to two
			// digits, with x never below 3.5; for example max X 6.0 and width 4 give x 4.0.
			transform.localPosition=new Vector3(Mathf.Max(3.5f, NIMathUtils.truncate2digits(CameraUtils.getMaxX()-getWindowSize().x/2)), 
				NIMathUtils.truncate2digits(CameraUtils.getMaxY()-getWindowSize().y/2), -0.1f);
		}

		private void arrangeTasks(int tasksCount){
			for(int i=0; i<tasksCount; i++){
				// Row i sits at y 0.57 - 0.18*i, so row 0 is at 0.57 and row 3 at 0.03, all at x
				// -2.5.
				myTaskUIContainers[i].transform.localPosition=new Vector3(-2.5f, 0.57f-i*0.18f, defaultZpositionTask);
			}
		}

		public class TaskUIContainer: UIWindowBaseObject
		{
			private TextObjectTMP myTaskText=null;
			private MeshAnimatorObject myTaskCompleteLine=null;
			private float myTaskCompleteLineOriginalWidth=0f;
			private MeshAnimatorObject myTaskCheckbox0=null;
			private MeshAnimatorObject myTaskCheckbox1=null;
			private float myTaskTextWidth;

			protected override void onCreated ()
			{
				myTaskText=getChildByName<TextObjectTMP>("taskText");
				myTaskCompleteLine=getChildByName<MeshAnimatorObject>("taskCompleteLine");
				// Measured once before any scaling; later scales divide by it to stretch the line
				// to the text's width.
				myTaskCompleteLineOriginalWidth=myTaskCompleteLine.getBoundsSize().x;
				myTaskCheckbox0=getChildByName<MeshAnimatorObject>("taskCheckbox0");
				myTaskCheckbox1=getChildByName<MeshAnimatorObject>("taskCheckbox1");
			}

			public void initialize (Task task)
			{
				setActive(true);
				string localizedTaskText=GameContext.locale.Localize(task.getLocalizedName());
				// A "{0}" placeholder in the name is filled with a progress string built from sub
				// condition 0.
				if(localizedTaskText.Contains("{0}")){			
					string finishVal=StringUtils.formatAsInt(task.getSubCondition(0).getValue());
					// While the task is incomplete and the trigger's condition is ">=", shows
					// current and target values through the template key; otherwise shows only the
					// target value.
					Task.TriggerEventDelegate triggerEventDelegate=delegate(TriggerEvent evt) {
						if(!task.isComplete() && evt.TRIGGER_SUB_CONDITION.getOp()==">="){
							int max=TypeConvert.asInt(evt.TRIGGER_SUB_CONDITION.getValue());
							int val=TypeConvert.asInt(evt.TRIGGER_SUB_CONDITION.getCalcVar().getValue());
							string format=string.Format(GameContext.locale.LocalizeKey(RescueTeamStrings.str_taskTemplateKey), StringUtils.formatInt(val), StringUtils.formatInt(max));
							myTaskText.setTextAsIs(string.Format(localizedTaskText, format));
							setTaskCompleteLinePosition();
						}else{
							myTaskText.setTextAsIs(string.Format(localizedTaskText, finishVal));
							setTaskCompleteLinePosition();
						}
					};
					string format0=string.Format(GameContext.locale.LocalizeKey(RescueTeamStrings.str_taskTemplateKey), 
						StringUtils.formatAsInt(task.getSubCondition(0).getCalcVar().getValue()), finishVal);
					string format1=string.Format(localizedTaskText, format0);
					myTaskText.setTextAsIs(format1);
					setTaskCompleteLinePosition();
					task.addTriggerEventDelegate(triggerEventDelegate);
				}else{
					myTaskText.setTextAsIs(localizedTaskText);				
					setTaskCompleteLinePosition();
				}
				if(task.isComplete()){
					myTaskCheckbox0.setActive(false);
					myTaskCheckbox1.setActive(true);
					// An already completed task gets its line at full width with no animation;
					// text width 1.9 and original width 0.5 give scale (1.9+0.1)/0.5 = 4.
					myTaskCompleteLine.transform.localScale=new Vector3((myTaskTextWidth+0.1f)/myTaskCompleteLineOriginalWidth, 1f, 1f);
				}else{
					myTaskCheckbox0.setActive(true);
					myTaskCheckbox1.setActive(false);
				}
				myTaskCompleteLine.setActive(task.isComplete());
				// setCompleted handles later state changes, including the animated strike line.
				task.addOnChangeStateDelegate(setCompleted);
			}

			private void setTaskCompleteLinePosition(){
				// The width is cached for the completion scale, and the line's centre goes to the
				// text's x plus half its width.
				myTaskTextWidth=myTaskText.getTextWidth();
				Vector3 pos=myTaskCompleteLine.transform.localPosition;
				myTaskCompleteLine.transform.localPosition=new Vector3((myTaskText.transform.localPosition.x+myTaskTextWidth/2), pos.y, pos.z);
			}

			public void setCompleted (bool completed)
			{
				if(completed){
					GameContext.eventRouter.fireEvent(new ActionEvent("task:completed"));
					myTaskCheckbox0.setActive(false);
					myTaskCheckbox1.setActive(true);
					// The zoom tween is built once, stored under the show name on the line's
					// TweenController, and rewound on each later completion.
					TweenController anim=myTaskCompleteLine.getEntity().GetComponent<TweenController>(TweenController.index);
					ITweener tween=anim.FindTween(SystemStrings.str_show);
					if(tween==null){
						tween=zoomEffect();
						anim.AddTween(SystemStrings.str_show, tween);
					}
					tween.Rewind();
					TweenManager.addTween(tween);
				}else{
					myTaskCheckbox0.setActive(true);
					myTaskCheckbox1.setActive(false);
				}
				myTaskCompleteLine.setActive(completed);
			}

			private ITweener zoomEffect ()
			{
				// The factor runs from 0.01 to 1 and multiplies the full line scale, so the line
				// grows out to the text's width plus 0.1.
				return new FloatTween(0.5f, 0.01f, 1f, new InterpolateFunction(EaseExponential.Standard), new ObjectHandler(delegate(object value) {
					if(myTaskCompleteLine!=null){
						float scale=(float)value;
						myTaskCompleteLine.transform.localScale=new Vector3((myTaskTextWidth+0.1f)/myTaskCompleteLineOriginalWidth*scale, 1f, 1f);
					}
				}), true);
			}
		}
	}
}
