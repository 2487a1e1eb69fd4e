/*
 * Three highlight operations that combine two bit-stream regions and differ only in their display
 * name and in the bitwise method they call. In each one the first BitStreamSystem receives the
 * result and the second is the operand. The progress tracker is not used here.
 */
using System;
namespace Meltavex.PACS.Graphics.Drawing.Modules.Highlighting
{
    #region Public Classes (3) 

    #region AndNotOperation

    /// <summary>
    /// Combines two regions so that the first keeps only the bits that are not set in the second.
    /// </summary>
    public class AndNotOperation : HighlightMultiBitStreamSystems
    {
        #region Public Properties (1) 

        public override String Name
        {
            get { return Strings.Andnot; }
        }

        #endregion Public Properties 

        #region Protected Methods (1) 

        /// <summary>
        /// The result stays in first. Which pair of regions is passed, and what is then done with
        /// first, is handled by HighlightMultiBitStreamSystems.
        /// </summary>
        protected override void DoOperationOnTwoBitStreamSystems(BitStreamSystem first, BitStreamSystem second, IProgressTracker tracker)
        {
            first.AndNotBits(second);
        }

        #endregion Protected Methods 
    }

    #endregion AndNotOperation

    #region OrOperation

    public class OrOperation : HighlightMultiBitStreamSystems
    {
        #region Public Properties (1) 

        public override String Name
        {
            get { return Strings.Or; }
        }

        #endregion Public Properties 

        #region Protected Methods (1) 

        /// <summary>
        /// After this call, first holds the union of both regions.
        /// </summary>
        protected override void DoOperationOnTwoBitStreamSystems(BitStreamSystem first, BitStreamSystem second, IProgressTracker tracker)
        {
            first.OrBits(second);
        }

        #endregion Protected Methods 
    }

    #endregion OrOperation

    #region XOrOperation

    public class XOrOperation : HighlightMultiBitStreamSystems
    {
        #region Public Properties (1) 

        public override String Name
        {
            get { return Strings.Xor; }
        }

        #endregion Public Properties 

        #region Protected Methods (1) 

        /// <summary>
        /// After this call, first holds the bits set in exactly one of the two regions.
        /// </summary>
        protected override void DoOperationOnTwoBitStreamSystems(BitStreamSystem first, BitStreamSystem second, IProgressTracker tracker)
        {
            first.XOrBits(second);
        }

        #endregion Protected Methods 
    }

    #endregion XOrOperation

    #endregion Public Classes 
}
