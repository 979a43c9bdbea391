using Collections;
using ni.game.logic;
using ni.utils.calc;
using ni.utils.str;
using Xunit;

namespace Program.Tests
{
    public class CoreTests
    {
        [Fact]
        public void LogicRuleKeepsItsTargetInStepUntilRemoved()
        {
            var logic = new LogicManager();
            CalcVarBase source = logic.addVariableInt(Str.create("test.rule.source"), Str.Empty, 2);
            CalcVarBase target = logic.addVariableFloat(Str.create("test.rule.target"), Str.Empty, 0f);
            CalcRule rule = logic.addRule(Str.create("double"), new[] { source }, target);
            rule.delegateCalcFunction = () => logic.getVariableValueAsInt(source.getName()) * 2f;

            source.inc(3);
            Assert.Equal(10f, logic.getVariableValueAsFloat(target.getName()));
            rule.removeRule();
            source.setValue(7);
            Assert.Equal(10f, logic.getVariableValueAsFloat(target.getName()));
        }

        [Fact]
        public void VariableListenersHearChangesAndCanLeaveWhileNotified()
        {
            var variable = new CalcVarInt(Str.create("test.listened"), 1, 1, "0,5");
            int calls = 0;
            float lastOld = -1f, lastNew = -1f;
            ulong id = 0;
            id = variable.addValueListener((v, oldValue, newValue) =>
            {
                calls++;
                lastOld = oldValue;
                lastNew = newValue;
                variable.removeValueListener(id);
            });
            variable.setValue(1);
            variable.inc(9);
            variable.setValue(3);
            Assert.Equal(1, calls);
            Assert.Equal(1f, lastOld);
            Assert.Equal(5f, lastNew);
        }

        [Fact]
        public void KeyValueMapKeepsOrderThroughReplaceAndRemove()
        {
            var map = new KeyValueMap<Str, int>();
            map.set(Str.create("b"), 1);
            map.set(Str.create("a"), 2);
            map.set(Str.create("c"), 3);
            map.set(Str.create("b"), 4);
            Assert.True(map.remove(Str.create("a")));
            Assert.False(map.remove(Str.create("a")));
            var keys = new System.Collections.Generic.List<string>();
            foreach (KeyValueMap<Str, int>.MapEntry entry in map)
                keys.Add(entry.Key.String + entry.Value);
            Assert.Equal(new[] { "b4", "c3" }, keys);
            Assert.Equal(0, map.get(Str.create("a")));
        }

        [Fact]
        public void ActionListServesAsASparseTable()
        {
            var table = new ActionList<string>(8);
            Assert.Null(table.get(300));
            table.set(300, "F1");
            Assert.Equal(301, table.size());
            Assert.Equal("F1", table.get(300));
            Assert.Null(table.get(299));
            table.add(0, "first");
            Assert.Equal("F1", table.removeAt(301));
            Assert.Equal(0, table.indexOf("first"));
        }
    }
}
