/*
 * Tests the calculation layer: rules in LogicManager, value listeners on a CalcVarInt, the
 * expression syntax of the changeVariables action, the order kept by KeyValueMap and ActionList
 * used as a sparse table. Variables that an action names are resolved in GameContext.logicManager,
 * so that test registers its variables there. The other tests build their own objects.
 */
using Collections;
using ni.game.logic;
using ni.game.logic.actions;
using ni.serialization;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;
using Tweening;
using Xunit;

namespace Program.Tests
{
    public class CoreTests
    {
        [Fact]
        public void LogicRuleKeepsItsTargetInStepUntilRemoved()
        {
            // A fresh LogicManager keeps these rule variables apart from the shared game context.
            var logic = new LogicManager();
            CalcVarBase source = logic.addVariableInt(Str.create("test.rule.source"), Str.Empty, 2);
            CalcVarBase target = logic.addVariableFloat(Str.create("test.rule.target"), Str.Empty, 0f);
            CalcRule rule = logic.addRule(Str.create("double"), new[] { source }, target);
            rule.delegateCalcFunction = () => logic.getVariableValueAsInt(source.getName()) * 2f;

            // 2 + 3 = 5, which the rule doubles into 10 on the target.
            source.inc(3);
            Assert.Equal(10f, logic.getVariableValueAsFloat(target.getName()));
            // After removal, setting the source to 7 leaves the target at 10 instead of 14.
            rule.removeRule();
            source.setValue(7);
            Assert.Equal(10f, logic.getVariableValueAsFloat(target.getName()));
        }

        [Fact]
        public void VariableListenersHearChangesAndCanLeaveWhileNotified()
        {
            // The last argument gives the range 0 to 5; inc(9) from 1 ends at 5, as the listener's
            // newValue shows.
            var variable = new CalcVarInt(Str.create("test.listened"), 1, 1, "0,5");
            int calls = 0;
            float lastOld = -1f, lastNew = -1f;
            // The id is declared first so the listener can capture it and remove itself.
            ulong id = 0;
            id = variable.addValueListener((v, oldValue, newValue) =>
            {
                calls++;
                lastOld = oldValue;
                lastNew = newValue;
                variable.removeValueListener(id);
            });
            // Setting the current value again does not notify; otherwise lastNew would be 1.
            variable.setValue(1);
            // The listener hears 1 → 5 and unsubscribes during its own call, so setValue(3) is
            // never heard.
            variable.inc(9);
            variable.setValue(3);
            Assert.Equal(1, calls);
            Assert.Equal(1f, lastOld);
            Assert.Equal(5f, lastNew);
        }

        [Fact]
        public void ChangeVariablesActionAppliesItsExpressionsInOrder()
        {
            // The shared manager is used because the action resolves variable names there.
            LogicManager logic = GameContext.logicManager;
            CalcVarBase a = logic.addVariableInt(Str.create("cv.a"), Str.Empty, 1);
            CalcVarBase b = logic.addVariableFloat(Str.create("cv.b"), Str.Empty, 2f);
            CalcVarBase c = logic.addVariableInt(Str.create("cv.c"), Str.Empty, 0);
            CalcVarBase d = logic.addVariableInt(Str.create("cv.d"), Str.Empty, 4);
            CalcVarBase e = logic.addVariableInt(Str.create("cv.e"), Str.Empty, 10);
            // Expressions run left to right: 1+5=6, 2-0.5=1.5, c=7, 4*3=12, and then
            // 10+$cv.a=10+6=16. This shows that $ reads a variable's current, already updated
            // value.
            ActionBase action = ActionFabric.loadFromJson(JsonSerializer.createFromText(
                "{\"action\":\"changeVariables\",\"variables\":\"cv.a+5;cv.b-0.5;cv.c=7;cv.d*3;cv.e+$cv.a\"}"));
            int completed = 0;
            action.process(null, null, () => completed++);
            Assert.Equal(1, completed);
            Assert.Equal(new[] { 6f, 1.5f, 7f, 12f, 16f },
                new[] { a.getValue().asFloat(), b.getValue().asFloat(), c.getValue().asFloat(), d.getValue().asFloat(), e.getValue().asFloat() });

            CalcVarBase f = logic.addVariableInt(Str.create("cv.f"), Str.Empty, 5);
            // f is set to -3 and then multiplied by -2, giving 6, so a minus after an operator
            // belongs to the operand.
            ActionFabric.loadFromJson(JsonSerializer.createFromText(
                "{\"action\":\"changeVariables\",\"variables\":\"cv.f=-3;cv.f*-2\"}")).process(null, null, () => completed++);
            Assert.Equal(2, completed);
            Assert.Equal(6f, f.getValue().asFloat());
        }

        [Fact]
        public void KeyValueMapKeepsOrderThroughReplaceAndRemove()
        {
            var map = new KeyValueMap<Str, int>();
            map.set(Str.create("b"), 1);
            map.set(Str.create("a"), 2);
            map.set(Str.create("c"), 3);
            // Setting an existing key replaces its value in place, so b keeps its first position.
            map.set(Str.create("b"), 4);
            Assert.True(map.remove(Str.create("a")));
            // A second remove of the same key reports false.
            Assert.False(map.remove(Str.create("a")));
            var keys = new System.Collections.Generic.List<string>();
            foreach (KeyValueMap<Str, int>.MapEntry entry in map)
                keys.Add(entry.Key.String + entry.Value);
            Assert.Equal(new[] { "b4", "c3" }, keys);
            // A missing key returns the value type's default, 0 for int.
            Assert.Equal(0, map.get(Str.create("a")));
        }

        [Fact]
        public void ActionListServesAsASparseTable()
        {
            // Reads past the end return null instead of throwing.
            var table = new ActionList<string>(8);
            Assert.Null(table.get(300));
            // Setting index 300 grows the size to 301 and leaves the skipped slots null.
            table.set(300, "F1");
            Assert.Equal(301, table.size());
            Assert.Equal("F1", table.get(300));
            Assert.Null(table.get(299));
            // Inserting at 0 shifts F1 from 300 to 301.
            table.add(0, "first");
            Assert.Equal("F1", table.removeAt(301));
            Assert.Equal(0, table.indexOf("first"));
        }
    }
}
