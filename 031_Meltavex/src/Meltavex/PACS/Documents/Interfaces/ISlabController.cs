namespace Meltavex.Pacs.Documents.Interfaces
{
    using System;

    /// <summary>
    /// Holds a slab thickness, reports whether slabs can be created, and signals thickness changes.
    /// </summary>
    public interface ISlabController
    {
        /// <summary>
        /// Gets or sets the slab thickness.
        /// </summary>
        /// <value>The slab thickness.</value>
        uint SlabThickness { get; set; }

        /// <summary>
        /// Can create slabs.
        /// </summary>
        /// <value><c>true</c> if [can create slabs]; otherwise, <c>false</c>.</value>
        bool CanCreateSlabs { get; }

        /// <summary>
        /// Slab thickness changed.
        /// </summary>
        event Action SlabThicknessChanged;
    }
}
