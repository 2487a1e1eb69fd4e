/*
 * Mutable drag-tracking state (drag state, index and position) held on a Freezable. The
 * constructor calls Reset, so a new instance starts with State None and with both Index and
 * Position at -2.
 */
namespace Meltavex.Pacs.OrbitalMenu.Models
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;

    public class OrbitalDragModel : Freezable
    {
        #region Constructors and Destructors

        public OrbitalDragModel()
        {
            Reset();
        }

        #endregion

        #region Public Methods and Operators
        /// <summary>
        /// Freezable needs this factory; it returns a fresh, reset instance. The three values are
        /// plain properties, not dependency properties.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new OrbitalDragModel();
        }

        [SuppressMessage(
            "Microsoft.Usage", 
            "CA2214:DoNotCallOverridableMethodsInConstructors",
            Justification = "Reviewed. Suppression is OK here."),
         SuppressMessage(
           "Microsoft.Usage",
           "CA1062:ValidateArgumentsOfPublicMethods",
           Justification = "Reviewed. Suppression is OK here.")]
        public void Reset()
        {
            this.State = DragState.None;
            this.Index = -2;
            this.Position = -2;
        }
        #endregion

        #region Public Properties

        public DragState State { get; set; }

        public int Index { get; set; }

        public double Position { get; set; }

        #endregion
    }
}
