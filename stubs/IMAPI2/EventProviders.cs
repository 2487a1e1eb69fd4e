// Stand-in for the IMAPI2 interop's connection-point event providers (DiscFormat2Data_EventProvider and
// the rest), which ComEventInterface names beside each source interface in Interop.IMAPIv2.cs. They
// only join a COM object's events; the managed stand-ins here raise their events themselves, so these
// are named types with nothing to connect.
namespace IMAPI2.Interop
{
    internal sealed class DiscFormat2Data_EventProvider { }

    internal sealed class DiscFormat2Erase_EventProvider { }

    internal sealed class DiscFormat2RawCD_EventProvider { }

    internal sealed class DiscFormat2TrackAtOnce_EventProvider { }

    internal sealed class DiscMaster2_EventProvider { }

    internal sealed class DFileSystemImage_EventProvider { }

    internal sealed class DFileSystemImageImport_EventProvider { }

    internal sealed class DWriteEngine2_EventProvider { }
}
