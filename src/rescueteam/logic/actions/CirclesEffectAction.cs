/*
 * Game action that starts a circles effect on a live entity, with color, count and stop-on-click
 * read from JSON and defaulting to green, 100500 and false.
 */
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.serialization;
using ni.utils.str;
using Audio;
using ni.game.logic;
using EditorEvents;
using rescueteam.ui;

namespace rescueteam.logic.actions {
    public class CirclesEffectAction : ActionBase {
        private Str myColor;
        private int myCirclesCount;
        private bool myStopOnClick;

        public override ActionBase createInstance() {
            return new CirclesEffectAction();
        }

        public override void loadFromJson(JsonSerializer json) {
            base.loadFromJson(json);

            this.myColor = json.getStr("color", SystemStrings.str_green);
            this.myCirclesCount = json.getInt("circlesCount", 100500);
            this.myStopOnClick = json.getBool("stopOnClick", false);
        }

        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete) {
            // Unlike the other actions, it does not call base.process; a null or dead entity just
            // completes.
            if (entity != null && entity.isAlive()) {
                RescueTeamUIHelper.addCirclesEffect(entity, this.myColor, this.myCirclesCount, this.myStopOnClick);
            }
            complete.Invoke();
        }
    }
}
