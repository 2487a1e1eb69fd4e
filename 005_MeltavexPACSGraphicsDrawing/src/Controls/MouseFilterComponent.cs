/*
 * Component whose constructors only run designer initialisation, one of them first registering it
 * with a container.
 */
using System.ComponentModel;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    public partial class MouseFilterComponent : Component
    {
        public MouseFilterComponent()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Adding itself to the container means that disposing the container also disposes this
        /// component.
        /// </summary>
        public MouseFilterComponent(IContainer container)
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);

            InitializeComponent();
        }
    }
}
