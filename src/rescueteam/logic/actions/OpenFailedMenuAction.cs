/*
 * Shows a level-failed confirmation window. Level logic pauses the game, the message becomes the
 * first text, and localization keys fill the question and both buttons. The two outcomes are sent
 * as events: REPLAY_LEVEL from the action button after the window is destroyed, and GOTO_MAP when
 * the window closes. openFailWindow is static and takes the message directly, so it needs no
 * action instance.
 */
using Audio;
using Editor;
using EditorEvents;
using ni.game.gameresources.events;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.serialization;
using ni.ui;
using Tweening;

namespace rescueteam.logic.actions
{
    /// <summary>The level is lost: the game stops and a window tells the "message", offering to replay the level or go back to the map.</summary>
    public class OpenFailedMenuAction : ActionBase
    {
        private string myMessage;

        public override ActionBase createInstance()
        {
            return new OpenFailedMenuAction();
        }

        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);
            myMessage = json.getString("message", "");
        }

        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
        {
            base.process(feature, entity, complete);
            if (checkAllConditions(entity))
            {
                openFailWindow(myMessage);
            }
            // complete is called whether or not the window opened; it does not wait for the
            // player's choice.
            complete();
        }

        public static void openFailWindow(string message)
        {
            GameTime.SetPausedByLevelLogic(true);
            ConfirmationWindowMesh window = GameContext.windowManager.openWindowWithFog<ConfirmationWindowMesh>(GameSettings.ConfirmationWindowPath(), WindowType.System);
            window.setFirstText(message);
            // Texts between percent signs are localization keys, the form
            // StringUtils.isValidLocalizationKey checks.
            window.setSecondText("%RESTART_LEVEL?%");
            window.setActionButtonText("%YES_BTN%");
            window.setCancelButtonText("%NO_BTN%");
            window.setActionDelegate(delegate
            {
                window.destroy();
                GameContext.eventRouter.fireEvent(new ActionEvent("REPLAY_LEVEL"));
            });
            window.setClosedDelegate(delegate
            {
                GameContext.eventRouter.fireEvent(new ActionEvent("GOTO_MAP"));
            });
        }
    }
}
