/*
 * Extends a dropdown list so each button can show a small preview object inside its child named
 * MeshPlaceHolder. The preview is built either from a resource name or as a spot of a given type.
 * Two lists run parallel to the dropdown buttons and are filled in onCreated. For each button they
 * hold the name last applied and the icon object. A repeat call with the same name does nothing,
 * and a new name destroys the old icon first. Resource icons are paused, stripped of particle
 * commands and scaled to fit a given size.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using ni.utils.str;
using ni.game.based;
using ni.game.logic;
using ni.animation;
using ni.animation.mesh;

using Collections;
using Editor;

//! brief Dropdown list with resource and spot icons.
namespace EditorPanels
{
	public class ResourceIconDropDown : ni.game.based.ui.NIDropDownList
	{
		/// <summary>
		/// Per button, the name last applied, or Str.Empty until set. Spot icons store "spot" plus
		/// their type, so both kinds share one comparison.
		/// </summary>
		private List<Str> myResNames;
		private List<BaseObject> myIcons;

        /// <summary>
        /// Must run before SetResourceIcon or SetSpotIcon, since both index these lists by button.
        /// The lists are sized to the button count at this point, so an index at or beyond that
        /// count throws.
        /// </summary>
        protected override void onCreated()
        {
            base.onCreated();

            myResNames = new List<Str>(myDropdownListButtons.Count);
			myIcons = new List<BaseObject>(myDropdownListButtons.Count);
			for(int i = 0; i < myDropdownListButtons.Count; i++)
			{
				myResNames.Add(Str.Empty);
				myIcons.Add(null);
			}
        }

		public void SetResourceIcon(int buttonIndex, Str resName, Vector2 maxSize)
		{
			if(!myResNames[buttonIndex].Equals(resName))
			{
				if(myIcons[buttonIndex] != null)
				{
					myIcons[buttonIndex].destroy();
				}

				myResNames[buttonIndex] = resName;

				// When the button has no placeholder, the new name is still recorded but no icon
				// is built.
				DisplayObject placeholder = myDropdownListButtons[buttonIndex].getChildByName<DisplayObject>("MeshPlaceHolder");
				if(placeholder != null)
				{
					BaseObject icon = AnimatorRegistry.createFromResource(resName, false, false, false);
					AnimationComponent animationComponent = icon.getEntity().GetComponent<AnimationComponent>(AnimationComponent.index);
					if (animationComponent != null)
					{
						animationComponent.SetPause(true);
					}

					//Remove particle commands from the default sequence
					MeshAnimator mesh = icon as MeshAnimator;
					if(mesh != null)
					{
						int index = mesh.getDefaultSequence();
						ActionList<KeyFrame> keyFrames = mesh.getSequence(index).myKeyFrames;
						if(keyFrames != null)
						{
							for(int i = 0; i < keyFrames.size(); i++)
							{
								ActionList<KeyFrameCommand> commands = keyFrames.get(i).myCommands;
								if(commands != null)
								{
									// Walks backwards so removing a command does not shift
									// commands not yet visited.
									for(int j = commands.size() - 1; j >= 0; j--)
									{
										KeyFrameCommand command = commands.get(j);
										if(command is ParticleCommand)
										{
											commands.remove(command);
										}
									}
								}
							}
						}
                        
                        //Set default sequence
                        mesh.setSequence(mesh.getDefaultSequence(), SequenceSwitchType.Normal);
                        //Set editing camera index
                        mesh.setCameraIndex(6);
					}

					placeholder.addChild(icon);

					Bounds localBounds = icon.calculateMaxAABB();
                    // Spline animators take calculateFrameAABB instead of calculateMaxAABB.
                    if(icon.getAnimatorType() == SystemStrings.str_splineAnimator)
                    {
                        localBounds = icon.calculateFrameAABB();
                    }
					// Fits the bounds' half-sizes into maxSize on both axes: extents (2, 1) with
					// maxSize (1, 1) give min(0.5, 1) = 0.5. A zero extent keeps the ratio at 1,
					// which avoids dividing by zero.
					float ratio = 1.0f;
					if(localBounds.extents.x > 0.0f && localBounds.extents.y > 0.0f)
					{
						ratio = Mathf.Min(maxSize.x / localBounds.extents.x, maxSize.y / localBounds.extents.y);
					}
					icon.transform.localScale *= ratio;
					// Moves the icon back by its scaled bounds centre, so the icon is centred on
					// the placeholder.
					icon.transform.position -= localBounds.center * ratio;

					myIcons[buttonIndex] = icon;
				}
			}
		}

		public void SetSpotIcon(int buttonIndex, int spotType)
		{
			Str resName = Str.create("spot" + spotType.ToString());
			if(!myResNames[buttonIndex].Equals(resName))
			{
				if(myIcons[buttonIndex] != null)
				{
					myIcons[buttonIndex].destroy();
				}

				DisplayObject placeholder = myDropdownListButtons[buttonIndex].getChildByName<DisplayObject>("MeshPlaceHolder");
				if(placeholder != null)
				{
					// Here the name is stored only once a placeholder is found, so without one the
					// previous name stays.
					myResNames[buttonIndex] = resName;
					Spot spot = BaseObject.createObject<Spot>(null, true);
					spot.setup(0.16f, true);
					spot.setType(spotType);
					placeholder.addChild(spot);
					myIcons[buttonIndex] = spot;
				}
			}
		}
	}
}
