/*
 * Integer window and level settings, inversion, and a combined setter with an apply-to-all flag.
 */
namespace Meltavex.Applications.PacsViewer.DicomViewer.Interfaces
{
    public interface IWindowLevel
    {
        int Window { get; set; }
        
        int Level { get; set; }

        void InvertWindowLevel();

        void SetWindowAndLevel(int window, int level, bool applyToAll);
    }
}
