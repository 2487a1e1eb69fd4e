/*
 * Describes toolbar display settings: which elements show, the text direction, where text sits
 * against the image, the bitmap and font sizes, and two automatic layout flags. Matches compares
 * all seven settings, and ToString lists them in the same order.
 */
namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Toolbars
{

    public class ToolbarAppearance
    {
        public enum BitmapSizeEnum
        {
            Small,
            Large
        }
        /// <summary>
        /// Numbered from 1, as TextDirectionEnum is, and ImageAndText (3) equals Text (1) plus
        /// Image (2); fields of either type on a new instance hold 0, which names no member, until
        /// they are set.
        /// </summary>
        public enum ElementsToDisplayEnum
        {
            Text = 1,
            Image = 2,
            ImageAndText = 3
        }
        public enum FontSizeEnum
        {
            Small,
            Medium,
            Large
        }
        public enum TextDirectionEnum
        {
            Horizontal = 1,
            VerticalTopDown = 2,
            VerticalBottomUp = 3

        }
        public enum TextImageRelationEnum
        {
            Overlay,
            ImageAboveText,
            TextAboveImage,
            ImageBeforeText,
            TextBeforeImage
        }

        public ElementsToDisplayEnum ElementsToDisplay;
        public TextDirectionEnum TextDirection;
        public TextImageRelationEnum TextImageRelation;
        public BitmapSizeEnum BitmapSize;
        public FontSizeEnum FontSize;
        public bool AutoLayout;
        public bool AutoSize;

        public override string ToString()
        {
            return string.Format("ElementsToDisplay = {0}, TextDirection = {1}, TextImageRelation = {2}, BitmapSize = {3}, FontSize = {4}, AutoLayout = {5}, AutoSize = {6}",
                                 ElementsToDisplay, TextDirection, TextImageRelation, BitmapSize, FontSize, AutoLayout, AutoSize);
        }

        /// <summary>
        /// ct must not be null, since its fields are read directly without a check.
        /// </summary>
        public bool Matches(ToolbarAppearance ct)
        {
            return (ElementsToDisplay == ct.ElementsToDisplay &&
                    TextDirection == ct.TextDirection &&
                    TextImageRelation == ct.TextImageRelation &&
                    BitmapSize == ct.BitmapSize &&
                    FontSize == ct.FontSize &&
                    AutoLayout == ct.AutoLayout &&
                    AutoSize == ct.AutoSize);
        }
    }

}
