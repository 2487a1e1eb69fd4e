/*
 * Describes commands by key, menu path and resource-backed name, tooltip and icons, and binds them
 * to Windows Forms tool strip items and to WPF's ICommand. BoundCommand pairs a command with a
 * context, caches its appearance and re-queries it whenever the context changes. CommandBinder
 * instances are tracked through weak references and each receives every change to
 * StaticCommandManager.Commands. WireupMenuItem ties a tool strip item to a BoundCommand so clicks
 * execute it and appearance changes update the item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;

namespace Meltavex.PACS.Graphics.Drawing {
    /// <summary>
    /// Subclasses override OnGetAppearance and OnExecute; text and images are resolved through the
    /// string resources using ResourceKey.
    /// </summary>
    public class BaseCommand : IMeltavexCommand, IMeltavexCommandProperties {

        private const string _TOOLTIP = "_tooltip";
        private const string _BITMAP16 = "_image16";
        private const string _BITMAP48 = "_image48";

        private string _key;
        private string _name;
        private string[] _path;
        private string _description;
        private string _group;
        private string _lookup;

        /// <summary>
        /// The last path element is the display name and the earlier ones the menu path: "File",
        /// "Export", "PNG" gives name PNG and path File, Export. Without path elements the name
        /// stays null and comes from resources.
        /// </summary>
        public BaseCommand(string key, params string[] path) {
            _key = key;
            if (path != null && path.Length > 0) {
                _name = path.Last();
                if (path.Length > 1) {
                    _path = path.Take(path.Length - 1).ToArray();
                }
            }
        }

        public string Group { set { _group = value; } }

        /// <summary>
        /// Changes the key used for resource lookups without changing Key.
        /// </summary>
        public string Loopkup { set { _lookup = value; } }

        public string Description { set { _description = value; } }

        /// <summary>
        /// The default OnGetAppearance hides the command when the context rejects this quality.
        /// </summary>
        public CodeQuality Quality { get; set; }
        public IEnumerable<string> RequiredLicenses { get; set; }
        public IEnumerable<string> RequiredPermissions { get; set; }

        string IMeltavexCommandProperties.Key {
            get { return _key; }
        }

        IEnumerable<string> IMeltavexCommandProperties.DefaultPath {
            // An empty sequence rather than null when no menu path was given.
            get { return _path ?? new string[0]; }
        }

        string IMeltavexCommandProperties.Group {
            get { return _group; }
        }

        string IMeltavexCommandProperties.Name {
            get {
                // Falls back to the resource string for ResourceKey, and to ResourceKey itself
                // when that is missing or blank.
                return _name ?? GetResourceString(ResourceKey, ResourceKey);
            }
        }

        string IMeltavexCommandProperties.Description {
            get {
                // Looked up under ResourceKey plus "_tooltip"; empty when absent.
                return _description ?? GetResourceString(ResourceKey + _TOOLTIP, string.Empty);
            }
        }

        Image IMeltavexCommandProperties.Bitmap16 {
            get {
                return GetResourceImage(ResourceKey + _BITMAP16);
            }
        }

        Image IMeltavexCommandProperties.Bitmap48 {
            get {
                return GetResourceImage(ResourceKey + _BITMAP48);
            }
        }

        CommandAppearance IMeltavexCommand.GetAppearance(ICommandContext context) {
            return OnGetAppearance(context);
        }

        ICommandResult IMeltavexCommand.Execute(ICommandContext context) {
            return OnExecute(context);
        }

        protected string ResourceKey {
            get { return _lookup ?? _key; }
        }

        /// <summary>
        /// Null, empty and whitespace-only resource strings all count as missing.
        /// </summary>
        protected static string GetResourceString(string name, string defaultIfEmpty) {
            var s = Strings.ResourceManager.GetString(name, Strings.Culture);
            if (!string.IsNullOrWhiteSpace(s)) {
                return s;
            }
            return defaultIfEmpty;
        }

        /// <summary>
        /// Null when the resource is absent; a resource that is not a Bitmap makes the cast throw.
        /// </summary>
        protected static Image GetResourceImage(string name) {
            var o = Strings.ResourceManager.GetObject(name, Strings.Culture);

            if (o != null) {
                return (Bitmap)o;
            } else {
                return null;
            }
        }

        /// <summary>
        /// Starts from None and adds Hidden when the context rejects the command's quality.
        /// </summary>
        protected virtual CommandAppearance OnGetAppearance(ICommandContext context) {
            CommandAppearance retVal = CommandAppearance.None;
            if (!context.IsQualityOK(Quality)) {
                retVal |= CommandAppearance.Hidden;
            }
            return retVal;
        }

        protected virtual ICommandResult OnExecute(ICommandContext context) {
            return CommandAsyncResult.CreateSynchronousCompletion();
        }
    }

    /// <summary>
    /// Registers a key with no path and is hidden and disabled whatever the context.
    /// </summary>
    public class DummyCommand : BaseCommand {
        public DummyCommand(string key) : base(key) { }

        protected override CommandAppearance OnGetAppearance(ICommandContext context) {
            return CommandAppearance.Hidden | CommandAppearance.Disabled;
        }
    }

    /// <summary>
    /// CanExecute reads the cached appearance and CanExecuteChanged shares its handler list with
    /// AppearanceChanged; the parameter is ignored.
    /// </summary>
    public class BoundCommand : System.Windows.Input.ICommand {
        IMeltavexCommand _command;
        ICommandContext _context;
        CommandAppearance _appearance;

        public event EventHandler Executed;

        bool System.Windows.Input.ICommand.CanExecute(object parameter) {
            return !Appearance.HasFlag(CommandAppearance.Disabled);
        }

        event EventHandler System.Windows.Input.ICommand.CanExecuteChanged {
            add { AppearanceChanged += value; }
            remove { AppearanceChanged -= value; }
        }

        void System.Windows.Input.ICommand.Execute(object parameter) {
            Execute();
        }

        public event EventHandler AppearanceChanged;

        /// <summary>
        /// The context's ContextChanged handler keeps this object referenced for as long as the
        /// context is, and refreshes the appearance on every change.
        /// </summary>
        public BoundCommand(IMeltavexCommand command, ICommandContext context) {
            _command = command;
            _context = context;
            _context.ContextChanged += (s, e) => UpdateAppearance();
            UpdateAppearance();
        }

        public IMeltavexCommandProperties Command {
            get { return _command; }
        }

        public CommandAppearance Appearance {
            get { return _appearance; }
        }

        /// <summary>
        /// Executed is raised after the command returns, whatever its result; the result is passed
        /// through.
        /// </summary>
        public ICommandResult Execute() {
            var retVal = _command.Execute(_context);
            if (Executed != null) {
                Executed(this, new EventArgs());
            }
            return retVal;
        }

        /// <summary>
        /// AppearanceChanged fires only when the newly queried value differs from the cached one.
        /// </summary>
        protected void UpdateAppearance() {
            var modified = _command.GetAppearance(_context);
            if (_appearance != modified) {
                _appearance = modified;
                if (AppearanceChanged != null) {
                    AppearanceChanged(this, new EventArgs());
                }
            }
        }
    }

    /// <summary>
    /// Receives added, removed and reset notifications for the global command collection; each
    /// instance registers itself in its constructor.
    /// </summary>
    public abstract class CommandBinder {

        /// <summary>
        /// Weak references so tracking does not keep binders alive; access is guarded by locking
        /// the list itself.
        /// </summary>
        private static List<WeakReference> _trackedBinders = new List<WeakReference>();
        protected ICommandContext _context;

        protected abstract void OnCommandRemoved(IMeltavexCommand cmd);

        protected abstract void OnCommandAdded(IMeltavexCommand cmd);

        protected abstract void OnCommandsReset();

        /// <summary>
        /// Subscribes once for the type, not per instance; the static handler fans each change out
        /// to the binders still alive.
        /// </summary>
        static CommandBinder() {
            StaticCommandManager.Commands.CollectionChanged += Commands_CollectionChanged_Static;
        }

        /// <summary>
        /// Collected binders are gathered first and removed in a second loop because a List cannot
        /// change while it is being enumerated.
        /// </summary>
        private static void AddBinderForWeakTracking(CommandBinder newBinder) {
            var deadBinders = new List<WeakReference>();
            lock (_trackedBinders) {
                foreach (var item in _trackedBinders) {
                    var binder = (CommandBinder)item.Target;
                    if (binder == null) {
                        deadBinders.Add(item);
                    }
                }
                foreach (var item in deadBinders) {
                    _trackedBinders.Remove(item);
                }
                _trackedBinders.Add(new WeakReference(newBinder));
            }
        }

        protected static void RemoveBinderFromWeakTracking(CommandBinder oldBinder) {
            var deadBinders = new List<WeakReference>();
            lock (_trackedBinders) {
                foreach (var item in _trackedBinders) {
                    var binder = (CommandBinder)item.Target;
                    if (binder == null || binder == oldBinder) {
                        deadBinders.Add(item);
                    }
                }
                foreach (var item in deadBinders) {
                    _trackedBinders.Remove(item);
                }
            }
        }

        /// <summary>
        /// Live binders are copied under the lock and notified after it is released, so a handler
        /// can create or remove binders without changing the list mid-enumeration.
        /// </summary>
        private static void Commands_CollectionChanged_Static(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
            var binders = new List<CommandBinder>();
            lock (_trackedBinders) {
                foreach (var item in _trackedBinders) {
                    var binder = (CommandBinder)item.Target;
                    if (binder != null) {
                        binders.Add(binder);
                    }
                }
            }
            foreach (var binder in binders) {
                binder.Commands_CollectionChanged(sender, e);
            }
        }

        protected CommandBinder(ICommandContext context) {
            _context = context;
            AddBinderForWeakTracking(this);
        }

        /// <summary>
        /// The new binder is not kept here; the tracking list holds it only weakly.
        /// </summary>
        public static void BindAndPopulate(ICommandContext context, ToolStrip menu) {
            var binder = new BoundMenuPopulator(context, menu);
        }

        public static void BindAndUpdate(ICommandContext context, ToolStrip menu) {
            var updender = new BoundMenuUpdater(context, menu);
        }

        /// <summary>
        /// Replace reports removals before additions, Reset calls OnCommandsReset, and Move is not
        /// handled.
        /// </summary>
        protected virtual void Commands_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove ||
                e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Replace) {
                foreach (IMeltavexCommand item in e.OldItems) OnCommandRemoved(item);
            }
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add ||
                e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Replace) {
                foreach (IMeltavexCommand item in e.NewItems) OnCommandAdded(item);
            }
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset) {
                OnCommandsReset();
            }
        }

        /// <summary>
        /// The click handler reads the BoundCommand back from the item's Tag, so the Tag must keep
        /// holding it.
        /// </summary>
        protected void WireupMenuItem(ToolStripItem item, IMeltavexCommand cmd) {
            item.Name = cmd.Key;
            var boundCmd = new BoundCommand(cmd, _context);
            item.Tag = boundCmd;
            item.Click += (sender, args) => {
                ((sender as ToolStripItem).Tag as BoundCommand).Execute();
            };
            UpdateMenuItemAppearance(item, boundCmd);
            // With HighlightBeta on, items for commands below Release quality get a background
            // derived from the default control color.
            if (StaticCommandManager.HighlightBeta && cmd.Quality < CodeQuality.Release) {
                PixelValue defaultColor = PixelValue.FromArgb(Control.DefaultBackColor.ToArgb());
                item.BackColor = Color.FromArgb(defaultColor.GetAlteredColor(0, 1, 0.9f, 1).ToArgb());
            }
            // Later appearance changes re-apply text, image, tooltip and state to this item.
            boundCmd.AppearanceChanged += (s, e) => UpdateMenuItemAppearance(item, boundCmd);
        }

        /// <summary>
        /// Each property is assigned only when it differs from the current value.
        /// </summary>
        protected static void UpdateMenuItemAppearance(ToolStripItem item, BoundCommand bcmd) {
            var modified = bcmd.Appearance;
            var cmd = bcmd.Command;
            if (item.Text != cmd.Name) {
                item.Text = cmd.Name;
            }
            if (item.Image != cmd.Bitmap16) {
                item.Image = cmd.Bitmap16;
            }
            if (item.ToolTipText != cmd.Description) {
                item.ToolTipText = cmd.Description;
            }
            // Hidden controls availability; when the item becomes available while its owner is
            // not, the owner is made visible as well.
            var available = !(modified.HasFlag(CommandAppearance.Hidden));
            if (item.Available && !available) {
                item.MakeItemAndAncestorsUnAvailable();
            } else if (!item.Available && available) {
                item.MakeItemAndAncestorsAvailable();
            }
            if (available && item.OwnerItem != null && !item.OwnerItem.Available) {
                item.OwnerItem.Visible = true;
            }

            var enabled = !(modified.HasFlag(CommandAppearance.Disabled));
            if (item.Enabled != enabled) {
                item.Enabled = enabled;
            }

            // Checked is applied to menu items and buttons; other item types ignore it.
            var highlighted = modified.HasFlag(CommandAppearance.Checked);
            var menuItem = item as ToolStripMenuItem;
            if (menuItem != null && menuItem.Checked != highlighted) {
                menuItem.Checked = highlighted;
            } else {
                var btnItem = item as ToolStripButton;
                if (btnItem != null && btnItem.Checked != highlighted) {
                    btnItem.Checked = highlighted;
                }
            }
        }
    }
}
