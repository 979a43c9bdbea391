/*
 * Tests scenario scripts and triggers against shared static state in GameContext and
 * ManuscriptEngine. A Door target counts how often a scenario calls its open action. Scripts are
 * parsed from JSON text and run by ManuscriptEngine.update. Triggers built from JSON conditions
 * over logic variables are weighed at Trigger.syncCheckTriggers. When one fires it raises a
 * TriggerCompletedEvent through the event router, and scripts, tasks and the tests' own listeners
 * react to that event.
 */
using System.Collections.Generic;
using App;
using ni.events;
using ni.game.based;
using ni.game.logic;
using ni.manuscript;
using ni.serialization;
using ni.utils.calc;
using ni.utils.str;
using Tweening;
using Xunit;

namespace Program.Tests
{
    public class ManuscriptTests
    {
        /// <summary>
        /// Target object for scenario commands: opened goes up by one on each call of open, so a
        /// test can count how many commands ran.
        /// </summary>
        public class Door : BaseObject
        {
            public int opened;

            /// <summary>
            /// The attribute lets a "scenarioAction" command reach this method by the name given in
            /// its "method" field.
            /// </summary>
            [ScenarioAction]
            public void open()
            {
                opened++;
            }
        }

        /// <summary>
        /// The name set here is what a command's "object" field must match, such as
        /// "doorOfTheBell".
        /// </summary>
        private static Door newDoor(string name)
        {
            Door door = BaseObject.createObject<Door>();
            door.name = name;
            return door;
        }

        /// <summary>
        /// Once loaded, the script is run by ManuscriptEngine.update with no reference passed, so
        /// the engine keeps it. An unknown command makes loading throw ParseException.
        /// </summary>
        private static Manuscript load(string json)
        {
            return ManuscriptEngine.loadScript(JsonSerializer.createFromText(json));
        }

        /// <summary>
        /// The trigger does nothing until startListen. With isRepeatable false it fires once; with
        /// true it fires again at each new rise of its conditions.
        /// </summary>
        private static Trigger newTrigger(string json, bool isRepeatable)
        {
            Trigger trigger = new Trigger(GameContext.logicManager, isRepeatable);
            trigger.unSerialize(JsonSerializer.createFromText(json));
            return trigger;
        }

        [Fact]
        public void ScenarioRunsItsActionsWhenItsTriggerFires()
        {
            Door door = newDoor("doorOfTheBell");
            Manuscript script = load("{\"name\":\"bell\",\"trigger\":\"doorBell\",\"commands\":[" +
                "{\"command\":\"scenarioAction\",\"object\":\"doorOfTheBell\",\"method\":\"open\"}]}");
            // Before the "doorBell" event the script waits, so this update leaves the door shut.
            ManuscriptEngine.update();
            Assert.Equal(0, door.opened);

            // Firing a TriggerCompletedEvent whose action matches the script's "trigger" field
            // lets the next update run its single command and complete it.
            GameContext.eventRouter.fireEvent(new TriggerCompletedEvent("doorBell"));
            ManuscriptEngine.update();
            Assert.Equal(1, door.opened);
            Assert.True(script.isCompleted());
        }

        [Fact]
        public void TaskCompletesWhenItsConditionHoldsAndFiresItsTrigger()
        {
            // Starting at 2 keeps the condition fires <= 0 false at the first check.
            CalcVarBase fires = GameContext.logicManager.addVariableInt(Str.create("test.fires"), Str.Empty, 2);
            Trigger trigger = newTrigger("{\"action\":\"levelTask.putOutFires\",\"conditions\":" +
                "[{\"var\":\"test.fires\",\"op\":\"<=\",\"value\":0}]}", true);
            Task task = new Task();
            task.init("putOutFires", trigger);
            var states = new List<bool>();
            task.addOnChangeStateDelegate(states.Add);
            var fired = new List<string>();
            IListenerHolder listener = GameContext.eventRouter.registerListener<TriggerCompletedEvent>(evt => fired.Add(evt.TRIGGER_ACTION));

            trigger.startListen();
            Trigger.syncCheckTriggers();
            Assert.False(task.isComplete());

            // Setting the variable raises nothing by itself; only the next syncCheckTriggers
            // weighs the condition.
            fires.setValue(0);
            Assert.Empty(fired); // weighed at the frame's check only
            Trigger.syncCheckTriggers();
            Assert.True(task.isComplete());
            // The state-change delegate is called once, with true.
            Assert.Equal(new[] { true }, states);
            Assert.Contains("levelTask.putOutFires", fired);
            // Unregistering keeps this listener and trigger from reacting to events in tests that
            // share the router.
            listener.unlisten();
            trigger.stopListen();
        }

        [Fact]
        public void AnAchievementTriggerFiresOnceALevelTriggerAtEachRise()
        {
            CalcVarBase saved = GameContext.logicManager.addVariableInt(Str.create("test.saved"), Str.Empty, 0);
            // Both triggers share this condition, saved >= 3, and differ only in isRepeatable.
            const string conditions = ",\"conditions\":[{\"var\":\"test.saved\",\"op\":\">=\",\"value\":3}]}";
            Trigger achieve = newTrigger("{\"action\":\"test.achieve\"" + conditions, false);
            Trigger level = newTrigger("{\"action\":\"test.level\"" + conditions, true);
            var fired = new List<string>();
            IListenerHolder listener = GameContext.eventRouter.registerListener<TriggerCompletedEvent>(evt => fired.Add(evt.TRIGGER_ACTION));
            achieve.startListen();
            level.startListen();

            // Trace: 3 makes both fire; 0 makes the condition false, which resets the repeatable
            // one; 5 fires only the repeatable one again. That gives 1 achieve and 2 level
            // firings.
            foreach (int value in new[] { 3, 0, 5 })
            {
                saved.setValue(value);
                Trigger.syncCheckTriggers();
            }
            Assert.Equal(1, fired.FindAll(action => action == "test.achieve").Count);
            Assert.Equal(2, fired.FindAll(action => action == "test.level").Count);
            listener.unlisten();
            level.stopListen();
        }

        [Fact]
        public void ScenariosOfADisabledTypeWaitAndEndOfScriptSkipsTheRest()
        {
            Door door = newDoor("doorOfTheTutorial");
            Str tutorial = Str.create("test.tutorial");
            string open = "{\"command\":\"scenarioAction\",\"object\":\"doorOfTheTutorial\",\"method\":\"open\"}";
            // The script has no trigger but a type, and it holds two identical open commands.
            Manuscript script = load("{\"name\":\"lesson\",\"type\":\"test.tutorial\",\"commands\":[" + open + "," + open + "]}");
            // Ending the script after each command means only the first open runs.
            script.addAfterCommandExecuteDelegate((manuscript, command) => manuscript.endOfScript());
            int completed = 0;
            ManuscriptEngine.addCompletedDelegateForScriptsByType(tutorial, () => completed++);

            // While its type is disabled, update leaves the script waiting. Once the type is
            // enabled, one update runs it and calls the type's completed delegate once.
            ManuscriptEngine.enableScriptsForType(tutorial, false);
            ManuscriptEngine.update();
            Assert.Equal(0, door.opened);

            ManuscriptEngine.enableScriptsForType(tutorial, true);
            ManuscriptEngine.update();
            Assert.Equal(1, door.opened);
            Assert.Equal(1, completed);
        }

        [Fact]
        public void AScenarioWithAnUnknownCommandIsNotLoaded()
        {
            // The command name "dance" is unknown, so parsing fails as a whole.
            Assert.Throws<ParseException>(() => load("{\"name\":\"odd\",\"commands\":[{\"command\":\"dance\"}]}"));
        }
    }
}
