/*
 * Fills the pre-level briefing window from the current level: a localized level-number title, an
 * optional description title and text, an icon, and up to four task rows. onCreated caches the
 * child widgets and measures the vertical gap between the bottom of the description title and the
 * description text. initialize reuses that gap to place the text under the title, whose height can
 * change with new content. initialize must run after onCreated and changes nothing unless the
 * current level object is a RescueTeamLevel.
 */
using ni.game.based;
using ni.game.based.ui;
using ni.game.based.text;
using ni.ui;
using ni.utils.str;
using Tweening;

namespace rescueteam.ui
{
	public class LevelStartWindow : UIWindowBase
	{
		private TextObjectTMP myDescriptionTitle = null;
		private TextObjectTMP myDescriptionText = null;
		/// <summary>
		/// Layout-time local position of the description text; initialize keeps its x and z and
		/// replaces only y.
		/// </summary>
		private UnityEngine.Vector3 myDescriptionTextPosition;
		private NIButtonMesh myStartButton = null;

		private float myHeigthBetweenLines;

		protected override void onCreated()
		{
			base.onCreated();

			myDescriptionTitle = getChildByName<TextObjectTMP>("DescriptionTitle");
			myDescriptionText = getChildByName<TextObjectTMP>("DescriptionText");

			if (myDescriptionText != null)
			{
				myDescriptionTextPosition = myDescriptionText.transform.localPosition;

				if (myDescriptionTitle != null)
				{
					// Gap is title y minus title text height minus text y, e.g. title at 1.0 with
					// height 0.3 and text at 0.5 gives 0.2.
					myHeigthBetweenLines = myDescriptionTitle.transform.localPosition.y - myDescriptionTitle.getTextHeight() - myDescriptionTextPosition.y;
				}
			}

			myStartButton = getChildByName<NIButtonMesh>("StartButton");
			if (myStartButton != null)
			{
				// The listener is added once here, so repeated initialize calls do not stack start
				// handlers.
				myStartButton.addListener(delegate (NIButtonBaseMesh b) 
				{
					hideNow();
				});
			}
		}

		public void initialize()
		{
			RescueTeamLevel level = LevelObject.getLevelObject() as RescueTeamLevel;
			if (level != null)
			{
				myStartButton.setEnabled(true);

				// The localized level-number pattern receives the level number as its first format
				// argument.
				setTextAsIs("Title", string.Format(GameContext.locale.LocalizeKey(Str.create("%level_number%")), level.getLevelNum()));

				if (myDescriptionTitle != null)
				{
					string myDescriptionTitleString = level.getLevelWindowTitle();

					// A null or empty string leaves the previous text in place rather than
					// clearing it.
					if (!string.IsNullOrEmpty(myDescriptionTitleString))
					{
						myDescriptionTitle.setText(myDescriptionTitleString);
					}
				}

				if (myDescriptionText != null)
				{
					string myDescriptionTextString = level.getLevelWindowDescription();

					if (!string.IsNullOrEmpty(myDescriptionTextString))
					{
						myDescriptionText.setText(myDescriptionTextString);
					}

					// Runs even when no new text was set, so the text follows the title's current
					// height: with the 0.2 gap, a title at y 1.0 and 0.5 high puts the text at y
					// 0.3.
					myDescriptionText.transform.localPosition = ComponentUtils.WithY(myDescriptionTextPosition, myDescriptionTitle.transform.localPosition.y - myDescriptionTitle.getTextHeight() - myHeigthBetweenLines);
				}

				MeshAnimatorObject myIcon = getChildByName<MeshAnimatorObject>("Icon");
				if (myIcon != null)
				{
					string incomeIcon = level.getLevelWindowIcon();

					if (!string.IsNullOrEmpty(incomeIcon))
					{
						myIcon.setMesh(Str.create(incomeIcon));
					}
					else
					{
						// Without a level-specific icon the mesh name is built from the level
						// number, e.g. level 7 uses levelbriefingico7.
						myIcon.setMesh(Str.create("levelbriefingico" + level.getLevelNum()));
					}
				}

				int tasksCount = level.getTasksCount();
				// All four slots TaskText0 to TaskText3 are visited; slots at or past the task
				// count are hidden, and tasks beyond the fourth get no row.
				for (int ic = 0; ic < 4; ++ic)
				{
					TextObjectTMP tasksText = getChildByName<TextObjectTMP>("TaskText" + ic);
					MeshAnimatorObject taskIcon = getChildByName<MeshAnimatorObject>("TaskIcon" + ic);

					if (ic < tasksCount)
					{
						Task t = level.getTask(ic);

						string taskString = GameContext.locale.Localize(t.getLocalizedName());

						// Only names containing {0} get the first sub-condition's value, formatted
						// as an integer.
						if (taskString.Contains("{0}"))
							tasksText.setText(string.Format(taskString, StringUtils.formatAsInt(t.getSubCondition(0).getValue())));
						else
							tasksText.setText(taskString);
					}

					tasksText.setActive(ic < tasksCount);
					taskIcon.setActive(ic < tasksCount);
				}
			}
		}
	}
}
