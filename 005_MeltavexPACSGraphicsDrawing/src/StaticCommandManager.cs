/*
 * Holds the process-wide list of commands, filled in the static constructor from
 * StaticCommands.GetAllStaticCommands(). A dictionary from key to command is kept in step through
 * the list's CollectionChanged event. Lookup and execution by key search the list itself in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing
{
    public static class StaticCommandManager
    {
        private static ObservableCollection<IMeltavexCommand> _commands = new ObservableCollection<IMeltavexCommand>();
        public static ObservableCollection<IMeltavexCommand> Commands { get { return _commands; } }

        public static bool HighlightBeta = true;

        /// <summary>
        /// Only the first command with a given key is entered. Later duplicates stay in the list
        /// but are not indexed.
        /// </summary>
        private static Dictionary<string, IMeltavexCommand> _dict = new Dictionary<string, IMeltavexCommand>();

        static StaticCommandManager()
        {
            // The handler is attached before the first AddCommands, so the initial commands are
            // indexed too.
            _commands.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(_commands_CollectionChanged);
            AddCommands(StaticCommands.GetAllStaticCommands());
        }

        private static void _commands_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove ||
                e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Replace)
            {
                foreach (IMeltavexCommand c in e.OldItems)
                {
                    _dict.Remove(c.Key);
                }
            }
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add ||
                e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Replace)
            {
                foreach (IMeltavexCommand c in e.NewItems)
                {
                    if (!_dict.ContainsKey(c.Key))
                        _dict.Add(c.Key, c);
                }
            }
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                _dict.Clear();
                foreach (IMeltavexCommand c in _commands)
                {
                    if (!_dict.ContainsKey(c.Key))
                        _dict.Add(c.Key, c);
                }
            }
        }

        public static void AddCommands(IEnumerable<IMeltavexCommand> commands)
        {
            foreach (var c in commands)
            {
                _commands.Add(c);
            }
        }

        public static void InsertCommands(int index, IEnumerable<IMeltavexCommand> commands)
        {
            // Clamps the start into range: on 10 commands, -3 becomes 0 and 15 becomes 10. Each
            // insert advances the index, so the given order is kept.
            index = Math.Min(Commands.Count, Math.Max(0, index));
            foreach (var c in commands)
            {
                Commands.Insert(index++, c);
            }
        }

        public static IMeltavexCommand GetCommand(string key)
        {
            // Returns the first match in list order, or null when no command has the key.
            return Commands.FirstOrDefault(c => c.Key == key);
        }

        public static ICommandResult RunCommand(string key, ICommandContext context)
        {
            try
            {
                // First throws when no command has the key. That exception and any thrown by
                // Execute are turned into a synchronous error result.
                return Commands.First(c => c.Key == key).Execute(context);
            }
            catch (Exception)
            {
                return CommandAsyncResult.CreateSynchronousError();
            }
        }

        public static IEnumerable<TreeNode> GetCommandsForTreeView()
        {
            var root = new TreeNode();
            foreach (var item in Commands)
            {
                var currentNode = root;
                foreach (var nodeName in item.DefaultPath)
                {
                    // Looks up a child by its Name, so commands that share path segments share
                    // folder nodes.
                    var newNode = currentNode.Nodes[nodeName];
                    if (newNode == null)
                    {
                        newNode = new TreeNode() { Name = nodeName, Text = nodeName };
                        currentNode.Nodes.Add(newNode);
                    }
                    currentNode = newNode;
                }
                // Each command becomes a leaf with its Key as Name, its display Name as Text and
                // the command in Tag. The unnamed root is dropped by returning only its children.
                currentNode.Nodes.Add(new TreeNode() { Name = item.Key, Text = item.Name, Tag = item });
            }
            return root.Nodes.Cast<TreeNode>();
        }
    }
}
