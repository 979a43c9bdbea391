/*
 * Keeps a table from action names to key-combination strings, loaded from two JSON config files,
 * and dispatches key events to the Shortcut objects built from them. Config loading only records
 * combinations. registerShortcutAction later turns each recorded combination into a Shortcut and
 * files it by modifier group and key code, so an action registered before its combinations exist
 * gets no shortcuts. On key down, every enabled shortcut matching the current modifiers and key
 * runs, and repeatable ones are remembered until a key up makes their stop() report a
 * cancellation.
 */
using System;
using System.Collections.Generic;
using Audio;
using Collections;
using Tweening;
using ni.serialization;
using ni.utils.str;
using UnityEngine;

namespace ni.ui.shortcuts
{
	public class ShortcutManager
    {
        /// <summary>
        /// There are eight slots, one per modifier group from calculateGroup (three bits). Each
        /// slot holds lists indexed by (int)KeyCode.
        /// </summary>
        private readonly ActionList<ActionList<Shortcut>>[] myShortcutsTable = new ActionList<ActionList<Shortcut>>[8];
        private readonly List<Shortcut> myRepeatable = new List<Shortcut>();

        public void loadShortcuts()
        {
            JsonSerializer json = JsonSerializer.createFromTextFile(Str.create("Config/shortcuts"), false);
            registerShortcuts(json);
            
            // The custom file is read second. Its combinations are appended to those of the same
            // action, and its repeatable flag overwrites the earlier one.
            json = JsonSerializer.createFromTextFile(Str.create("Config/customshortcuts"), false);
            registerShortcuts(json);
        }

        private void registerShortcuts(JsonSerializer json) {
            if (json != null && json.validate())
            {
                JsonSerializer.Array shortcuts = json.getArray("shortcuts");

                for (int i = 0; i < shortcuts.size(); i++)
                {
                    JsonSerializer shortcut = shortcuts.getItem(i);
                    // Several combinations for one action are separated by ';', so "Ctrl+S;F5"
                    // records two.
                    registerShortcutCombination(
                        shortcut.getString("shortcut", "").Split(';'), 
                        shortcut.getStr("shortcutAction"), 
                        shortcut.getBool("repeatable", false));
                }
            }
        }

        private readonly Dictionary<Str, ShortcutItem> myShortcutsCommands = new Dictionary<Str, ShortcutItem>();

        private class ShortcutItem
        {
            public bool repeatable;
            public readonly List<Str> commands = new List<Str>();
        }
        public ShortcutManager()
        {
            loadShortcuts();

            GameContext.eventRouter.registerListener<KeyDownEvent>(evt =>
            {
                // Holding Ctrl and Shift gives group 4+1 = 5, so only shortcuts declared with
                // exactly those modifiers are looked up.
                int group = ShortcutManager.calculateGroup(GameContext.windowManager.isAnyControlPressed(), GameContext.windowManager.isAnyAltPressed(), GameContext.windowManager.isAnyShiftPressed());
                ActionList<ActionList<Shortcut>> groupShortcuts = myShortcutsTable[group];
                if (groupShortcuts != null)
                {
                    ActionList<Shortcut> keys = groupShortcuts.get((int)evt.myKeyCode);
                    if (keys != null)
                    {
                        for (int i = 0; i < keys.size(); i++)
                        {
                            if (keys.get(i) != null)
                            {
                                if (keys.get(i).isEnabled())
                                {
                                    keys.get(i).doAction();
                                    if (keys.get(i).Repeatable)
                                    {
                                        // Repeatable shortcuts are tracked so that the key-up
                                        // handler can stop their repeat jobs.
                                        myRepeatable.Add(keys.get(i));
                                    }
                                }
                            }
                        }
                    }
                }

                return;
            });

            GameContext.eventRouter.registerListener<KeyUpEvent>(evt =>
            {
                // The loop walks backwards so that RemoveAt does not shift entries that are still
                // to be checked. Shortcuts whose stop() returns false stay for the next key up.
                for (int i = myRepeatable.Count-1; i>=0; --i)
                {
                    if (myRepeatable[i].stop())
                    {
                        myRepeatable.RemoveAt(i);
                    }
                }
            });
        }

        /// <summary>
        /// Removes every filed shortcut with this action name from each of the action's
        /// combinations. The recorded combinations stay, so registerShortcutAction can bind the
        /// action again later.
        /// </summary>
        public void unRegisterShortcutByAction(Str shortcutAction)
        {
            ShortcutItem commands;
            myShortcutsCommands.TryGetValue(shortcutAction, out commands);
            if (commands != null)
            {
                for (int i = 0; i < commands.commands.Count; i++)
                {
                    ni.utils.str.Str command = commands.commands[i];
                    ActionList<Shortcut> shortcutList = myShortcutsTable[calculateGroup(command)].get((int)getKeyCode(command));

                    for (int j = shortcutList.size() - 1; j >= 0; --j)
                    {
                        if (shortcutList.get(j).ActionName.Equals(shortcutAction))
                        {
                            shortcutList.removeAt(j);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the method above, this removes only this Shortcut instance from each list its
        /// action's combinations point to.
        /// </summary>
        public void unRegisterShortcut(Shortcut shortcutToRemove)
        {
            ShortcutItem commands;
            myShortcutsCommands.TryGetValue(shortcutToRemove.ActionName, out commands);
            if (commands != null)
            {
                for (int i = 0; i < commands.commands.Count; i++)
                {
                    int index = (int)getKeyCode(commands.commands[i]);
                    myShortcutsTable[calculateGroup(commands.commands[i])].get(index)
                        .remove(shortcutToRemove);
                }
            }
        }

        /// <summary>
        /// The group list and the key list are created on first use. Adding the same shortcut twice
        /// files it twice, and it then runs twice per key press.
        /// </summary>
        public void addShortcut(Shortcut shortcut)
        {
            ActionList<ActionList<Shortcut>> groupShortcuts = myShortcutsTable[shortcut.Group];
            if (groupShortcuts == null)
            {
                groupShortcuts = new ActionList<ActionList<Shortcut>>(8);
                myShortcutsTable[shortcut.Group] = groupShortcuts;
            }

            ActionList<Shortcut> keys = groupShortcuts.get((int)shortcut.KeyCode);
            if (keys == null)
            {
                keys = new ActionList<Shortcut>(8);
                groupShortcuts.set((int)shortcut.KeyCode, keys);
            }

            keys.add(shortcut);
        }

        /// <summary>
        /// Records a bare key name with no modifiers and skips duplicates. The action's repeatable
        /// flag is left as it is.
        /// </summary>
        public void registerShortcutCombination(KeyCode keyCode, Str shortcutActionName)
        {
            ShortcutItem item;
            myShortcutsCommands.TryGetValue(shortcutActionName, out item);
            if (item == null)
            {
                item = new ShortcutItem();
                myShortcutsCommands.Add(shortcutActionName, item);
            }

            Str kc = Str.create(keyCode.ToString());
            if (!item.commands.Contains(kc))
            {
                item.commands.Add(kc);
            }
        }
        
        /// <summary>
        /// Appends without a duplicate check and overwrites the repeatable flag on each call.
        /// </summary>
        public void registerShortcutCombination(string[] shortcuts, Str shortcutActionName, bool repeatable)
        {
            ShortcutItem item;
            myShortcutsCommands.TryGetValue(shortcutActionName, out item);
            if (item == null)
            {
                item = new ShortcutItem();
                myShortcutsCommands.Add(shortcutActionName, item);
            }

            item.repeatable = repeatable;
            for (int i = 0; i < shortcuts.Length; ++i)
            {
                item.commands.Add(Str.create(shortcuts[i]));
            }
        }

        public void registerShortcutAction(Str shortcutAction, ActionCallback actionDelegate, BoolFunc enabledDelegate = null, bool repeatable = false )
        {
            ShortcutItem commands;
            myShortcutsCommands.TryGetValue(shortcutAction, out commands);
            if( commands != null ) {
                for( int i=0; i<commands.commands.Count; ++i ) {
                    Str command = commands.commands[i];
                    // A shortcut repeats if either the config entry or the caller asks for it.
                    addShortcut(new Shortcut(command, shortcutAction, actionDelegate, enabledDelegate, commands.repeatable | repeatable));
                }        
            }
        }


        public static KeyCode getKeyCode(Str str)
        {
            string[] shortcutArray = str.String.Split('+');
            return (KeyCode)Enum.Parse(typeof(KeyCode), shortcutArray[shortcutArray.Length - 1]);
        }

        /// <summary>
        /// Modifier names are matched exactly, so "Ctrl+Alt+X" gives group 6 and "ctrl+X" gives
        /// group 0.
        /// </summary>
        public static int calculateGroup(Str str)
        {
            string[] shortcutArray = str.String.Split('+');
            return calculateGroup(Array.IndexOf(shortcutArray, "Ctrl") != -1, Array.IndexOf(shortcutArray, "Alt") != -1, Array.IndexOf(shortcutArray, "Shift") != -1);
        }

        public static int calculateGroup(bool ctrl, bool alt, bool shift)
        {
            // Ctrl adds 4, Alt 2 and Shift 1, so each of the eight combinations has its own value
            // from 0 to 7.
            return (ctrl ? 4 : 0) + (alt ? 2 : 0) + (shift ? 1 : 0);
        }

    }
}
