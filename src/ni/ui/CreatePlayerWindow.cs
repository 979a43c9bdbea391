/*
 * Runs the new-player dialog. On creation it hides the main-menu popup, pre-fills the name field
 * with a localized default and wires up the field and buttons. Each edit strips characters the
 * field's font cannot draw, while a scheduled job keeps the correct and incorrect side indicators
 * in step with getInputError. The create button rechecks the name, asks the user profile whether
 * it is unique, then creates the player, calls the closed delegate and destroys the window.
 * Failures go to setErrorText, which shows the message for a while and then restores the
 * character-limit hint.
 */
#define ENABLE_LOGS

using System;
using System.Collections.Generic;
using System.Linq;
using ni.assets_ni.events;
using ni.events;
using ni.game.based;
using ni.game.based.ui;
using ni.game.based.text;
using ni.utils.str;
using ni.utils.math;
using Tweening;
using Audio;

namespace ni.ui
{
	public class CreatePlayerWindow : UIWindowBase
	{
		//==========================================================================================
		// static
		//==========================================================================================
		private static readonly Str NEW_PLAYER_NAME = Str.create("%new_player_name%");
		private static readonly Str PLAYER_ALREADY_EXISTS = Str.create("%player_already_exists%");

		//==========================================================================================
		// fields
		//==========================================================================================
		private InputFieldObject myUserNameInputField = null;
		private TextObjectTMP myErrorText = null;
		private TextObjectTMP myCharsLimitText = null;
		private ScheduledJob myCancelShowErrorTextJob = null;

		private MeshAnimatorObject myCorrectFieldL = null;
		private MeshAnimatorObject myCorrectFieldR = null;
		private MeshAnimatorObject myIncorrectFieldL = null;
		private MeshAnimatorObject myIncorrectFieldR = null;
		private ScheduledJob myDisplayInputCorrectnessJob = null;
		/// <summary>
		/// Optional. It is called only after a player has been created, not when Back closes the
		/// window.
		/// </summary>
		private ActionCallback myClosedDelegate = null;

		//==========================================================================================
		// functions
		//==========================================================================================
		public void setClosedDelegate(ActionCallback closedDelegate)
		{
			myClosedDelegate = closedDelegate;
		}

		protected override void onCreated()
		{
			base.onCreated();

			GameContext.eventRouter.fireEvent(new MainMenuHidePopupEvent());

			myUserNameInputField = getChildByName<InputFieldObject>("UserNameInputField");
			myUserNameInputField.setText(GameContext.locale.LocalizeKey(NEW_PLAYER_NAME));
			myCorrectFieldL = getChildByName<MeshAnimatorObject>("correctFieldL");
			myCorrectFieldR = getChildByName<MeshAnimatorObject>("correctFieldR");
			myIncorrectFieldL = getChildByName<MeshAnimatorObject>("incorrectFieldL");
			myIncorrectFieldR = getChildByName<MeshAnimatorObject>("incorrectFieldR");
			myErrorText = getChildByName<TextObjectTMP>("TEXT_INCORRECT_ENTER");
			if (myErrorText != null)
			{
				myErrorText.setText(string.Empty);
			}
			myCharsLimitText = getChildByName<TextObjectTMP>("TEXT_CHARS_LIMIT");

			// getInputError checks the same maximum, so typing and validation agree on the limit.
			myUserNameInputField.setCharacterLimit(GameSettings.MaxPlayerNameLength);

			myUserNameInputField.setOnValueChangedDelegate(delegate
			{
				string text = myUserNameInputField.getText();
				// Yo letters are mapped to their plain forms first, so they survive the font check
				// instead of being removed.
				string textFixed = text.Replace('ё', 'е').Replace('Ё', 'Е');
				var hasKnownSymbols = true;
				// Each pass removes at most one character the font lacks and then restarts the
				// scan, because removal shifts later indices. The loop ends after a pass that
				// removes nothing. For example, "a☃b" loses the ☃ on the first pass, and the
				// second pass finds nothing.
				while (hasKnownSymbols)
				{
					hasKnownSymbols = false;
					for (var i = 0; i < textFixed.Length; i++)
					{
						var charToRemove = textFixed[i];
						if (!myUserNameInputField.isCharExistsInFont(charToRemove))
						{
							textFixed = textFixed.Remove(i, 1);
							hasKnownSymbols = true;
							break;
						}
					}
				}
				// The text is written back only when something was removed or replaced.
				if (text != textFixed)
				{
					myUserNameInputField.setText(textFixed);
				}

			});

			var createPlayerButton = getChildByName<NIButtonMesh>("CreatePlayer_button");
			if (createPlayerButton != null)
			{
				createPlayerButton.addListener(delegate (NIButtonBaseMesh btn)
				{
					string error = getInputError();
					if (error == string.Empty)
					{
						var playerName = myUserNameInputField.getText();
						if (GameContext.userProfile.isPlayerNameUnique(playerName))
						{
							GameContext.userProfile.createPlayer(playerName);
							if (myClosedDelegate != null)
							{
								myClosedDelegate();
							}
							destroy();
						}
						else
						{
							// The localized message is used as a format string, with the rejected
							// name as argument {0}.
							setErrorText(string.Format(GameContext.locale.LocalizeKey(PLAYER_ALREADY_EXISTS), playerName));
						}
					}
					else
					{
						setErrorText(error);
					}
				});
			}

			// Refreshes the indicators through the job processor with a 200 delay and the flag set
			// to true. The error reset below uses 2000 with the flag set to false.
			myDisplayInputCorrectnessJob = GameContext.jobProcessor.Schedule(
				200,
				delegate
				{
					displayInputCorrectness();
				},
				"DisplayInputCorrectnessJob", true, 0);
			// Cancels the indicator job when the window is destroyed, so it does not keep touching
			// the window's children.
			addDestroyHandler(new HookHandler(delegate
			{
				if (myDisplayInputCorrectnessJob != null)
				{
					GameContext.jobProcessor.Cancel(myDisplayInputCorrectnessJob);
				}
			}), null);

			var backButton = getChildByName<NIButtonMesh>("Back_button");
			if (backButton != null)
			{
				backButton.addListener(delegate (NIButtonBaseMesh btn)
				{
					destroy();
				});
			}
		}

		/// <summary>
		/// Each of the four indicators is optional. A valid name turns the correct pair on and the
		/// incorrect pair off, and an invalid name does the reverse.
		/// </summary>
		private void displayInputCorrectness()
		{
			if (getInputError() == string.Empty)
			{
				if (myIncorrectFieldL != null)
				{
					myIncorrectFieldL.setActive(false);
				}
				if (myIncorrectFieldR != null)
				{
					myIncorrectFieldR.setActive(false);
				}
				if (myCorrectFieldL != null)
				{
					myCorrectFieldL.setActive(true);
				}
				if (myCorrectFieldR != null)
				{
					myCorrectFieldR.setActive(true);
				}
			}
			else
			{
				if (myIncorrectFieldL != null)
				{
					myIncorrectFieldL.setActive(true);
				}
				if (myIncorrectFieldR != null)
				{
					myIncorrectFieldR.setActive(true);
				}
				if (myCorrectFieldL != null)
				{
					myCorrectFieldL.setActive(false);
				}
				if (myCorrectFieldR != null)
				{
					myCorrectFieldR.setActive(false);
				}
			}
		}

		/// <summary>
		/// Checks run in order and the first failure's key is returned; an empty string means the
		/// name is valid. For example, "   " passes the empty check but trims to length 0, so the
		/// spaces key is returned. "ab c" fails the letter-or-digit check because of its space.
		/// </summary>
		private string getInputError()
		{
			var playerName = myUserNameInputField.getText();

			if (string.IsNullOrEmpty(playerName))
			{
				return "%EMPTY_PLAYER_NAME%";
			}

			if (playerName.Trim().Length == 0)
			{
				return "%NAME_CANT_CONSIST_ONLY_SPACES%";
			}

			if (playerName.Length > GameSettings.MaxPlayerNameLength)
			{
				return "%LONG_PLAYER_NAME%";
			}

			if (!playerName.All(Char.IsLetterOrDigit)|| !playerName.All(myUserNameInputField.isCharExistsInFont))
			{
				return "%NAME_MUST_CONSIST_ONLY_LETTERS_AND_NUMBERS%";
			}

			return string.Empty;
		}

		/// <summary>
		/// Cancelling the pending reset first gives each new message the full 2000 before it
		/// clears. While text is shown, the character-limit hint is hidden, and the reset job
		/// clears the text and shows the hint again.
		/// </summary>
		private void setErrorText(string text)
		{
			if (myCancelShowErrorTextJob != null)
			{
				GameContext.jobProcessor.Cancel(myCancelShowErrorTextJob);
			}
			if (myErrorText != null)
			{
				myErrorText.setText(text);
				if (!string.IsNullOrEmpty(text))
				{
					myCharsLimitText.setActive(false);
				}
				myCancelShowErrorTextJob = GameContext.jobProcessor.Schedule(2000, delegate
				{
					if (myErrorText != null)
					{
						myErrorText.setText(string.Empty);
					}
					if (myCharsLimitText != null)
					{
						myCharsLimitText.setActive(true);
					}
				},
									"CancelShowErrorTextJob", false, 0);
			}
		}

	}
}
