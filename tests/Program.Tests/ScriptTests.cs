/*
 * Runs feature and action scripts from JSON on entities built over the scriptProp animator
 * registered in the static constructor. The run helper wraps a list of actions in a sync feature
 * and runs it at once on the entity. Counters are int variables in GameContext.logicManager that
 * the scripts change through changeVariables. Each test uses its own counter names, and the
 * distinct step sizes 1, 10, 100 and 1000 show in one sum which branches ran. Other tests bind
 * features to an entity and drive them through variable changes, animator updates or fired events.
 */
using Editor;
using EditorEvents;
using ni.animation;
using ni.animation.mesh;
using ni.game.logic;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;
using Tweening;
using Xunit;

namespace Program.Tests
{
    public class ScriptTests
    {
        static ScriptTests()
        {
            const string frame = "{\"w\":1,\"h\":1,\"cu\":1,\"cv\":1}";
            // wave has two frames at 10 fps, so one play lasts 0.2 s.
            AnimatorRegistry.registerNewObject(JsonSerializer.createFromText("{\"name\":\"scriptProp\",\"sequences\":[{\"name\":\"idle0\",\"frames\":[" + frame + "]},"
                + "{\"name\":\"wave\",\"fps\":10,\"frames\":[" + frame + "," + frame + "]}]}"));
        }

        /// <summary>A scene entity as the level's objects are, on an animator.</summary>
        private static ForwardingEntity newEntity(out MeshAnimator animator)
        {
            animator = (MeshAnimator)AnimatorRegistry.createFromResource(Str.create("scriptProp"));
            // The entity starts on idle0, so the idle animation test can see it come back.
            animator.setSequence(Str.create("idle0"));
            return EntityUtils.createEntityWithCommonComponents(animator.getEntity());
        }

        /// <summary>A feature built by the fabric from its description, of these actions run at once on the entity.</summary>
        private static void run(ForwardingEntity entity, string actions)
        {
            FeatureFabric.loadFromJson(JsonSerializer.createFromText("{\"name\":\"script\",\"sync\":true,\"actions\":[" + actions + "]}")).doActions(entity);
        }

        private static CalcVarBase newCounter(string name)
        {
            // Each counter starts at 0 in the shared logic manager.
            return GameContext.logicManager.addVariableInt(Str.create(name), Str.Empty, 0);
        }

        [Fact]
        public void LabelAndBlackboardChecksRunTheirActionsOnlyWhileTheyHold()
        {
            CalcVarBase count = newCounter("script.checks");
            ForwardingEntity entity = newEntity(out _);
            // The blackboard value n goes 2, then 2+3=5, then 5*-2=-10, while m is set straight to
            // -4.
            run(entity, "{\"action\":\"addLabel\",\"label\":\"wet\"},"
                + "{\"action\":\"checkLabel\",\"label\":\"wet\",\"actions\":[{\"action\":\"changeVariables\",\"variables\":\"script.checks+1\"}]},"
                + "{\"action\":\"removeLabel\",\"label\":\"wet\"},"
                + "{\"action\":\"checkLabel\",\"label\":\"wet\",\"actions\":[{\"action\":\"changeVariables\",\"variables\":\"script.checks+10\"}]},"
                + "{\"action\":\"writeBlackboard\",\"blackboard\":\"me=this\"},"
                + "{\"action\":\"checkBlackboard\",\"var\":\"me\",\"actionTarget\":\"byVar\",\"clear\":true,\"actions\":[{\"action\":\"changeVariables\",\"variables\":\"script.checks+100\"}]},"
                + "{\"action\":\"checkBlackboard\",\"var\":\"me\",\"actionTarget\":\"byVar\",\"actions\":[{\"action\":\"changeVariables\",\"variables\":\"script.checks+1000\"}]},"
                + "{\"action\":\"changeBlackboardVariables\",\"variables\":\"n=2;n+3;n*-2;m=-4\"}");
            // the label held once; the blackboard's entity once, then the check cleared it
            Assert.Equal(101, TypeConvert.asInt(count.getValue()));
            // a negative value is the operand of its own operation, not a subtraction
            Assert.Equal(-10, (int)EntityUtils.getObjectFromBlackboard(entity, Str.create("n")));
            Assert.Equal(-4, (int)EntityUtils.getObjectFromBlackboard(entity, Str.create("m")));
        }

        [Fact]
        public void AnActionsOwnConditionsGateIt()
        {
            CalcVarBase count = newCounter("script.gated");
            ForwardingEntity entity = newEntity(out _);
            const string add = "{\"action\":\"changeVariables\",\"variables\":\"script.gated+1\",\"conditions\":[";
            // Three gated increments: one on the dry label, one on the tool key and one on the
            // counter itself being at least 2.
            string actions = add + "{\"type\":\"hasLabel\",\"label\":\"dry\"}]},"
                + add + "{\"type\":\"blackboardContainsKey\",\"key\":\"tool\"}]},"
                + add + "{\"type\":\"isStatementValid\",\"var\":\"script.gated\",\"op\":\">=\",\"value\":2,\"varStorage\":\"logicManager\"}]}";
            run(entity, actions);
            // On the first run no condition holds: there is no label, no key, and the counter is
            // 0.
            Assert.Equal(0, TypeConvert.asInt(count.getValue()));
            run(entity, "{\"action\":\"addLabel\",\"label\":\"dry\"},{\"action\":\"writeBlackboard\",\"blackboard\":\"tool=axe\"}");
            // Conditions are checked as each action runs, so the third increment sees the 2 left
            // by the first two.
            run(entity, actions);
            // the label and the key hold now; the count reached 2 just in time for the third
            Assert.Equal(3, TypeConvert.asInt(count.getValue()));
        }

        [Fact]
        public void ActionsRegisteredInPairsGoTheWayTheirNameSays()
        {
            ForwardingEntity entity = newEntity(out MeshAnimator animator);
            AnimationComponent animation = entity.GetComponent<AnimationComponent>(AnimationComponent.index);
            // Each action in the first run has its opposite in the second, so one pair of runs
            // checks both directions.
            run(entity, "{\"action\":\"pauseMeshAnimator\"},{\"action\":\"stopMeshAnimator\"},{\"action\":\"hide\"}");
            Assert.True(animation.GetPause());
            Assert.False(animator.isActive());
            run(entity, "{\"action\":\"unpauseMeshAnimator\"},{\"action\":\"startMeshAnimator\"},{\"action\":\"show\"}");
            Assert.False(animation.GetPause());
            Assert.True(animation.IsPlaying());
            Assert.True(animator.isActive());
        }

        [Fact]
        public void AnIdleAnimationEndsItsActionAfterItsPlaysAndGoesBack()
        {
            ForwardingEntity entity = newEntity(out MeshAnimator animator);
            int completed = 0;
            // This feature is not sync, so completion comes through the callback once the plays
            // finish.
            FeatureFabric.loadFromJson(JsonSerializer.createFromText("{\"name\":\"idle\",\"actions\":[{\"action\":\"playIdleAnimation\",\"sequence\":\"wave\",\"playTimes\":2}]}"))
                .doActions(entity, () => completed++);
            Assert.Equal("wave", animator.getCurrentSequenceName(false).String);
            // Two plays of 0.2 s need 0.4 s, and 0.25 s is not enough.
            animator.update(0.25f, 0.25f);
            Assert.Equal(0, completed);
            // At 0.5 s both plays are done; the action completes and the animator returns to
            // idle0.
            animator.update(0.25f, 0.25f);
            Assert.Equal(1, completed);
            Assert.Equal("idle0", animator.getCurrentSequenceName(false).String);
        }

        [Fact]
        public void AFeatureWatchingItsCostActsWhenThePlayerCanPayAndPaysOnce()
        {
            CalcVarBase coins = newCounter("script.coins");
            CalcVarBase bought = newCounter("script.bought");
            // With 2 coins the cost of 3 cannot be paid, so binding alone buys nothing.
            coins.setValue(2);
            FeatureFabric.loadFromJson(JsonSerializer.createFromText("{\"name\":\"autoCheckCost\",\"cost\":\"script.coins=3\",\"actions\":"
                + "[{\"action\":\"trySpendAndDo\",\"actions\":[{\"action\":\"changeVariables\",\"variables\":\"script.bought+1\"}]}]}")).bind(newEntity(out _));
            Assert.Equal(0, TypeConvert.asInt(bought.getValue()));
            // Reaching 3 triggers the feature; trySpendAndDo takes the 3 coins, leaving 0, and
            // runs its action once.
            coins.setValue(3);
            Assert.Equal(1, TypeConvert.asInt(bought.getValue()));
            Assert.Equal(0, TypeConvert.asInt(coins.getValue()));
        }

        [Fact]
        public void AFeatureOnATriggerEventRunsItsActionsOnceByDefault()
        {
            CalcVarBase count = newCounter("script.heard");
            ForwardingEntity entity = newEntity(out _);
            FeatureBase feature = FeatureFabric.loadFromJson(JsonSerializer.createFromText(
                "{\"name\":\"onTriggerEvent\",\"event\":\"script.bell\",\"actions\":[{\"action\":\"changeVariables\",\"variables\":\"script.heard+1\"}]}"));
            // The name onTriggerEvent makes the fabric build this feature type.
            Assert.IsType<OnTriggerEventFeature>(feature);
            feature.bind(entity);
            // An event with another name is ignored.
            GameContext.eventRouter.fireEvent(new TriggerCompletedEvent("script.other"));
            GameContext.eventRouter.fireEvent(new TriggerCompletedEvent("script.bell"));
            // The second bell is not counted, so the feature runs only once.
            GameContext.eventRouter.fireEvent(new TriggerCompletedEvent("script.bell"));
            Assert.Equal(1, TypeConvert.asInt(count.getValue()));
        }
    }
}
