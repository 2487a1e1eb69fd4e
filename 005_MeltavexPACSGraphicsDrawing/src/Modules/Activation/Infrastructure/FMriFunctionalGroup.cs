/*
 * A plain data holder pairing a FunctionalGroup with a priority, a name and a description, with no
 * behavior of its own.
 */
using System;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Activation.Infrastructure
{
    class fMriFunctionalGroup
    {
        public uint Priority { get; set; }
        public FunctionalGroup Group { get; set; }
        public String Name { get; set; }
        public String Description { get; set; }
    }
}
