/*
 * Internal contract for running a test with one untyped object parameter.
 */
namespace Meltavex.Applications.PacsViewer.DebugHelpers
{
    interface IRunDebugTest
    {
        void ExecuteTest( object param );
    }
}
