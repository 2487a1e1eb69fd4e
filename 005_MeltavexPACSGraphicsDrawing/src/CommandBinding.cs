using System;
using System.Linq;

namespace Meltavex.PACS.Graphics.Drawing
{
    /// <summary>
    /// Command whose delegates work on the first active object of type T; an instance is hidden and
    /// skipped when no such object is active.
    /// </summary>
    public class GenericCommand<T> : BaseCommand where T : class
    {
        private bool? _fusion;

        /// <summary>
        /// Gets or sets the license restrictions.
        /// </summary>
        /// <value>The license restrictions.</value>
        public LicensedFeature LicenseRestrictions { get; set; }

        /// <summary>
        /// Sets the fusion.
        /// </summary>
        /// <value>The fusion.</value>
        public bool Fusion { set { _fusion = value; } }


        #region Delegates

        public Func<T, CommandAppearance> GetAppearance { private get; set; }
        public Action<T> Execute { private get; set; }
        public Func<T, ICommandResult> ExecuteAsync { private get; set; }

        #endregion




        /// <summary>
        /// Initializes a new instance of the <see cref="GenericCommand&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="path">The path.</param>
        public GenericCommand(string key, params string[] path)
            : base(key, path)
        {
            // New commands default to Release quality.
            Quality = CodeQuality.Release;
        }

        /// <summary>
        /// Called when this instance of [execute].
        /// </summary>
        /// <param name="context">The context.</param>
        protected override ICommandResult OnExecute(ICommandContext context)
        {
            try
            {
                // A licence-restricted command runs only if at least one of its feature flags is
                // licensed.
                if (LicenseRestrictions != LicensedFeature.None && (LicenseRestrictions & Licensing.LicensedFeatures) == LicensedFeature.None)
                {
                    System.Windows.Forms.MessageBox.Show(string.Format("Unable to run \"{0}\" without a license.", ((IMeltavexCommandProperties)this).Name), "Error");
                    return base.OnExecute(context);
                }
                // ExecuteAsync wins over Execute when both are set; with no target object neither
                // runs and the base result is returned.
                var del = GetDelegateParam(context);
                if (del != null && ExecuteAsync != null)
                {
                    return ExecuteAsync(del);
                }
                else if (del != null && Execute != null)
                {
                    Execute(del);
                }
            }
            catch (Exception ex)
            {
                // Failures from the licence check or the delegates are logged and the base result
                // is still returned, so callers never see the exception.
                GraphicsLogging.LogError(ex);
            }
            return base.OnExecute(context);
        }

        /// <summary>
        /// Called when [get appearance].
        /// </summary>
        /// <param name="context">The context.</param>
        protected override CommandAppearance OnGetAppearance(ICommandContext context)
        {
            // Checks are ordered: quality, then licence, then fusion, then the target object, and
            // the first failing check hides the command.
            CommandAppearance a = CommandAppearance.None;
            if (!context.IsQualityOK(Quality))
            {
                a |= CommandAppearance.Hidden;
            }
            else if (LicenseRestrictions != LicensedFeature.None && (LicenseRestrictions & Licensing.LicensedFeatures) == LicensedFeature.None)
            {
                a |= CommandAppearance.Hidden;
            }
            else if (_fusion != null && _fusion.Value != (context.GetActiveObjects<Controls.LayoutPanelFusion>().FirstOrDefault() != null))
            {
                a |= CommandAppearance.Hidden;
            }
            else
            {
                T del = GetDelegateParam(context);

                if (del == null)
                {
                    a |= CommandAppearance.Hidden;
                }
                else if (GetAppearance != null)
                {
                    // The delegate can add flags but cannot clear earlier ones, because the result
                    // is ORed.
                    a |= GetAppearance(del);
                }
            }
            return a;
        }

        /// <summary>
        /// Gets the delegate param.
        /// </summary>
        /// <param name="context">The context.</param>
        protected virtual T GetDelegateParam(ICommandContext context)
        {
            return context.GetActiveObjects<T>().FirstOrDefault();
        }
    }

    /// <summary>
    /// Context Only Command
    /// </summary>
    public class ContextOnlyCommand : GenericCommand<ICommandContext>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ContextOnlyCommand"/> class.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="path">The path.</param>
        public ContextOnlyCommand(string key, params string[] path)
            : base(key, path)
        { }

        /// <summary>
        /// Gets the delegate param.
        /// </summary>
        /// <param name="context">The context.</param>
        protected override ICommandContext GetDelegateParam(ICommandContext context)
        {
            // The context itself is the target, so this command is never hidden for lack of an
            // active object.
            return context;
        }
    }

    /// <summary>
    /// Command that works on a DrawingContainer3D
    /// </summary>
    public class DrawingContainerCommand : GenericCommand<Controls.DrawingContainer3D>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DrawingContainerCommand" /> class.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="path">The path.</param>
        public DrawingContainerCommand(string key, params string[] path)
            : base(key, path)
        { }
    }

    /// <summary>
    /// LayoutPanel Command
    /// </summary>
    public class LayoutPanelCommand : GenericCommand<Controls.LayoutPanel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LayoutPanelCommand"/> class.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="path">The path.</param>
        public LayoutPanelCommand(string key, params string[] path)
            : base(key, path)
        { }
    }

    /// <summary>
    /// LayoutPanelFusion Command
    /// </summary>
    public class LayoutPanelFusionCommand : GenericCommand<Controls.LayoutPanelFusion>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LayoutPanelFusionCommand"/> class.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="path">The path.</param>
        public LayoutPanelFusionCommand(string key, params string[] path)
            : base(key, path)
        { }
    }

    /// <summary>
    /// SwitchableContainer Command
    /// </summary>
    public class SwitchableContainerCommand : GenericCommand<Controls.SwitchableContainer>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SwitchableContainerCommand"/> class.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="path">The path.</param>
        public SwitchableContainerCommand(string key, params string[] path)
            : base(key, path)
        { }
    }
}
