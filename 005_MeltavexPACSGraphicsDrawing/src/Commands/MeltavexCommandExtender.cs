/*
 * Exposes a designer property that binds buttons and tool strip items to commands from
 * StaticCommandManager by a string key. The extender stores each component's key in a dictionary.
 * Setting a key copies the command's name and 16-pixel image onto the component and hooks its
 * Click event to run the command. MeltavexCommandTypeEditor lets the designer pick that key from a
 * drop-down menu of all registered commands.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace Meltavex.PACS.Graphics.Drawing.Commands
{
    /// <summary>
    /// Adds a designer property "MeltavexCommand" to buttons and tool strip items, binding them to
    /// a command key.
    /// </summary>
    [ProvideProperty("MeltavexCommand", typeof(Component))]
    public class MeltavexCommandExtender : Component, IExtenderProvider
    {
        /// <summary>
        /// Backs the extended property; a component has an entry only after a key has been set for
        /// it.
        /// </summary>
        private Dictionary<Component, string> _commandBindings = new Dictionary<Component, string>();

        /// <summary>
        /// Root of the CommandContext for every executed command; it is read when the click
        /// happens, so it may be assigned after the bindings are made.
        /// </summary>
        [Category("Meltavex")]
        [Browsable(true)]
        public Control ControlContext
        {
            get;
            set;
        }

        /// <summary>
        /// An unbound component yields an empty string, which matches the DefaultValue, so the
        /// designer treats it as unset.
        /// </summary>
        [Category("Meltavex")]
        [Browsable(true)]
        [Editor(typeof(MeltavexCommandTypeEditor), typeof(UITypeEditor))]
        [DefaultValue("")]
        public string GetMeltavexCommand(Component c)
        {
            string key;
            if (!_commandBindings.TryGetValue(c, out key))
            {
                key = string.Empty;
            }

            return key;
        }
        public void SetMeltavexCommand(Component c, string value)
        {
            // Clearing the key of a bound component only drops the binding; the text, image and
            // click handler set earlier stay on the component.
            if (string.IsNullOrEmpty(value) && _commandBindings.ContainsKey(c))
            {
                _commandBindings.Remove(c);
                return;
            }

            _commandBindings[c] = value;

            if (c is Button)
            {
                var btn = c as Button;
                var cmd = StaticCommandManager.GetCommand(value);
                if (cmd != null)
                {
                    btn.Text = cmd.Name;
                    if (cmd.Bitmap16 != null)
                    {
                        btn.Image = cmd.Bitmap16;
                    }
                    // The lambda captures the command looked up at set time, so a click runs that
                    // command.
                    btn.Click += (s, e) =>
                    {
                        cmd.Execute(new CommandContext() { Root = ControlContext });
                    };
                }
            }
            else if (c is ToolStripItem)
            {
                var tsb = c as ToolStripItem;
                var cmd = StaticCommandManager.GetCommand(value);
                if (cmd != null)
                {
                    tsb.Text = cmd.Name;
                    if (cmd.Bitmap16 != null)
                    {
                        tsb.Image = cmd.Bitmap16;
                    }
                    // Tool strip items also get the description as a tooltip, which buttons do
                    // not.
                    tsb.ToolTipText = cmd.Description;

                    tsb.Click += (s, e) =>
                    {
                        cmd.Execute(new CommandContext() { Root = ControlContext });
                    };
                    
                }
            }
        }

        public bool CanExtend(object extendee)
        {
            return (extendee is Button) || (extendee is ToolStripItem);
        }
    }

    public class MeltavexCommandTypeEditor : UITypeEditor
    {
        

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        /// <summary>
        /// The menu's click handlers overwrite the captured value with the chosen command's key.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService editorService = null;
            if (provider != null)
            {
                editorService =
                    provider.GetService(typeof(IWindowsFormsEditorService))
                    as IWindowsFormsEditorService;
            }

            if (editorService != null)
            {
                ContextMenuStrip menu = new ContextMenuStrip();

                foreach (var cmd in StaticCommandManager.Commands)
                {
                    ToolStripItem item = new ToolStripMenuItem();
                    item.Text = cmd.Name;
                    item.ToolTipText = cmd.Description;
                    item.Image = cmd.Bitmap16;

                    item.Click += (s, e) =>
                    {
                        value = cmd.Key;
                    };

                    menu.Items.InsertMenuItem(cmd.DefaultPath.GetEnumerator(), item);
                }

                menu.Closed += (s2, e2) =>
                {
                    editorService.CloseDropDown();

                };

                // The editor service hosts this small placeholder; the real menu is popped up at
                // the mouse position on the placeholder's first paint.
                Control c = new Control();
                c.Size = new System.Drawing.Size(10, 10);
                c.Paint += (s, e) =>
                    {
                        if (!menu.Visible)
                        {
                            menu.Show(Control.MousePosition);
                        }
                    };
                // Blocks until CloseDropDown runs from the menu's Closed handler, so value already
                // holds any picked key when this returns.
                editorService.DropDownControl(c);

     
            }
            // With no editor service, or when the menu closes without a pick, the incoming value
            // comes back unchanged.
            return value;
        }

    }
}
