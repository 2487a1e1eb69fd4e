/*
 * Wraps one settable DummyHighlightCollection, which stays null until assigned.
 */
namespace Meltavex.PACS.Graphics.Drawing
{
    public class DummyHighlightHolder
    {
        public DummyHighlightCollection Highlights { get; set; }

    }
}
