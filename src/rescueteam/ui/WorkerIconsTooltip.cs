/*
 * A tooltip control showing a row of worker head icons. When there are more than
 * GameConfig.MaxWorkerIconsToShow, it shows a single icon with an x-count label instead. Icons are
 * pooled in myIcons, created lazily under the icons container and only toggled active afterwards.
 * create builds the control from its layout file and adds it to the game context.
 */
using System.Collections.Generic;
using ni.game.based;
using ni.game.based.text;
using ni.game.tutorial;
using ni.ui;
using ni.utils;
using ni.utils.str;
using Tweening;
using UnityEngine;
using rescueteam;

namespace rescueteam.ui
{
	public class WorkerIconsTooltip : UIWindowBase
	{
		private static readonly Str strWorkerIconsTooltipPath = Str.create("Data/Windows/WorkerIconsTooltip");

		private List<MeshAnimatorObject> myIcons = new List<MeshAnimatorObject>();
		private Str myDefaultMeshName = RescueTeamStrings.str_baseheadicon;
		private NIContainer myIconsContainer;
		private TextObjectTMP myWorkersAmountText;
		
		private static float xOffset = 0.24f;
		private static float zOffset = -0.001f;

		protected override void onCreated()
		{
			myIconsContainer = getChildByName<NIContainer>("IconsContainer");
			myWorkersAmountText = getChildByName<TextObjectTMP>("WorkersAmountText");
			myWorkersAmountText.setActive(false);
		}

		public void setIconsCount(int iconsCount)
		{
			// Zero or a negative count hides the icon row and returns early.
			if (iconsCount <= 0)
			{
				myIconsContainer.setActive(false);
				return;
			}
			myIconsContainer.setActive(true);
			
			if (iconsCount > myIcons.Count)
			{
				// The pool grows to iconsCount even when only one icon will be shown.
				growPool(iconsCount);
			}

			Vector3 lp = myIconsContainer.transform.localPosition;
			int iconsToDisplay = 1;
			if (iconsCount <= GameConfig.MaxWorkerIconsToShow)
			{
				iconsToDisplay = iconsCount;
				myWorkersAmountText.setActive(false);
				// Shifts the container left by half the row width to centre it: 4 icons give x =
				// -4 * 0.24 / 2 = -0.48.
				myIconsContainer.transform.localPosition = new Vector3(-iconsToDisplay * xOffset / 2f, lp.y, lp.z);
			}
			else
			{
				myWorkersAmountText.setTextAsIs("x" + iconsCount);
				if (TutorialManager.isDarkenMode)
				{
					myWorkersAmountText.darkenText(true);
				}
				myWorkersAmountText.setActive(true);
				myIconsContainer.transform.localPosition = new Vector3(-0.32f, lp.y, lp.z);
			}

			for (int i = 0; i < myIcons.Count; i++)
			{
				// Only the first iconsToDisplay icons are active, and darken mode applies to those
				// alone.
				bool iconUsed = i < iconsToDisplay;
				myIcons[i].setActive(iconUsed);
				if (iconUsed && TutorialManager.isDarkenMode)
				{
					myIcons[i].setDarken();
				}
			}
		}

		public void setDefaultMeshName(Str meshName)
		{
			myDefaultMeshName = meshName;
		}

		public void setIconMesh(int index, Str meshName)
		{
			if (index >= myIcons.Count)
			{
				// Indexing past the pool creates icons up to and including index, each starting
				// with the default mesh.
				growPool(index + 1);
			}
			myIcons[index].setMesh(meshName);
		}
		
		public void growPool(int size)
		{
			for (int i = myIcons.Count; i < size; i++)
			{
				MeshAnimatorObject newIcon = BaseObject.createObject<MeshAnimatorObject>();
				newIcon.name = "WorkerHead";
				// The mesh is set once at creation, so setDefaultMeshName affects only icons
				// created later.
				newIcon.setMesh(myDefaultMeshName);
				newIcon.setActive(false);
				myIcons.Add(newIcon);
				// By its index, each icon sits 0.24 further right and 0.001 lower in z than the
				// one before.
				myIconsContainer.addChild(newIcon, new Vector3(i * xOffset, 0, i * zOffset));
			}
		}
		
		public static WorkerIconsTooltip create()
		{
			WorkerIconsTooltip workerIconTooltip = GameContext.windowManager.createAsControl<WorkerIconsTooltip>("WorkerIconsTooltip");
			workerIconTooltip.loadFromFile(strWorkerIconsTooltipPath);
			GameContext.addObject(workerIconTooltip);
			return workerIconTooltip;
		}
	}
}
