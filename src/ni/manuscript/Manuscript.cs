using System;
using System.Collections.Generic;
using App;
using Audio;
using ni.events;
using ni.game.logic;
using ni.manuscript.expressions;
using ni.manuscript.expressions.functions;
using ni.serialization;
using ni.utils.str;
using Tweening;

namespace ni.manuscript
{
    /// <summary>
    ///     A scenario: its "commands" run one after another, each until it is done, once its "trigger" (the action of a
    ///     TriggerCompletedEvent) fires, or at once when it has none. A command is made by the fabric of its "command"
    ///     name; an item {"library": name} puts the engine's library of that name in its place. Its "type" (a tutorial...)
    ///     lets the engine hold or remove scenarios together.
    /// </summary>
    public class Manuscript
    {
        private const string END_TUTORIAL_LIBRARY = "endTutorial";

        private static readonly Dictionary<string, IManuscriptExpression> myFabrics = new Dictionary<string, IManuscriptExpression>();

        private readonly List<IManuscriptExpression> myCommands = new List<IManuscriptExpression>();
        private Str myType = Str.Empty;
        private int myCurrentCommand;
        private int myLibraryEndTutorialCommandFirstIndex = -1;
        private bool myIsStarted;
        private bool myIsCompleted;
        private IListenerHolder myTriggerListener;
        private Action<Manuscript, IManuscriptExpression> myAfterCommandExecuteDelegates;
        private VoidAction myCompletedListeners;

        static Manuscript()
        {
            addFactoryClass(new OpenTutorialBox());
            addFactoryClass(new WaitForClick());
            addFactoryClass(new ScenarioAction());
        }

        /// <summary>Makes commands named as the expression's command by creating from it.</summary>
        public static void addFactoryClass(IManuscriptExpression expression)
        {
            myFabrics[expression.getCommand()] = expression;
        }

        /// <summary>A new command described so.</summary>
        private static IManuscriptExpression createCommand(JsonSerializer serializer)
        {
            IManuscriptExpression fabric;
            if (!myFabrics.TryGetValue(serializer.getString("command"), out fabric))
                throw new ParseException("Unknown scenario command: " + serializer.getString("command"));
            IManuscriptExpression command = fabric.create();
            command.unSerialize(serializer);
            return command;
        }

        public void unSerialize(JsonSerializer serializer)
        {
            myType = serializer.getStr("type");
            JsonSerializer.Array commands = serializer.getArray("commands");
            for (int i = 0; commands != null && i < commands.size(); i++)
            {
                JsonSerializer item = commands.getItem(i);
                string library = item.getString("library", null);
                if (library == null)
                {
                    myCommands.Add(createCommand(item));
                    continue;
                }
                if (library == END_TUTORIAL_LIBRARY)
                    myLibraryEndTutorialCommandFirstIndex = myCommands.Count;
                JsonSerializer.Array libraryCommands = ManuscriptEngine.getLibrary(library);
                for (int j = 0; j < libraryCommands.size(); j++)
                {
                    myCommands.Add(createCommand(libraryCommands.getItem(j)));
                }
            }

            string trigger = serializer.getString("trigger");
            myIsStarted = trigger.Length == 0;
            if (!myIsStarted)
            {
                myTriggerListener = GameContext.eventRouter.registerListener<TriggerCompletedEvent>(evt =>
                {
                    if (evt.TRIGGER_ACTION == trigger)
                    {
                        myIsStarted = true;
                        stopListen();
                    }
                });
            }
        }

        public Str getType()
        {
            return myType;
        }

        public void setType(Str type)
        {
            myType = type;
        }

        public int getCurrentCommand()
        {
            return myCurrentCommand;
        }

        /// <summary>Sets the command run last: the next one runs after it.</summary>
        public void setCurrentCommand(int index)
        {
            myCurrentCommand = index;
        }

        /// <summary>Makes the command run now the last one.</summary>
        public void endOfScript()
        {
            myCurrentCommand = myCommands.Count;
        }

        /// <summary>Where the endTutorial library begins in the commands, -1 when it is not there.</summary>
        public int getLibraryEndTutorialCommandFirstIndex()
        {
            return myLibraryEndTutorialCommandFirstIndex;
        }

        /// <summary>Hears each command done, before the next one.</summary>
        public void addAfterCommandExecuteDelegate(Action<Manuscript, IManuscriptExpression> afterCommandExecuteDelegate)
        {
            myAfterCommandExecuteDelegates += afterCommandExecuteDelegate;
        }

        public void addCompletedListener(VoidAction completedListener)
        {
            myCompletedListeners += completedListener;
        }

        public bool isCompleted()
        {
            return myIsCompleted;
        }

        /// <summary>Runs the commands, from the current one, as far as they are done.</summary>
        public void execute(float deltaTime)
        {
            if (!myIsStarted || myIsCompleted)
                return;
            while (myCurrentCommand < myCommands.Count)
            {
                IManuscriptExpression command = myCommands[myCurrentCommand];
                if (!command.execute(this, deltaTime))
                    return;
                command.clear();
                if (myAfterCommandExecuteDelegates != null)
                    myAfterCommandExecuteDelegates(this, command);
                myCurrentCommand++;
            }
            myIsCompleted = true;
            if (myCompletedListeners != null)
                myCompletedListeners();
        }

        /// <summary>No longer waits for its trigger.</summary>
        public void stopListen()
        {
            if (myTriggerListener != null)
            {
                myTriggerListener.unlisten();
                myTriggerListener = null;
            }
        }
    }
}
