// Stand-in for the IMAPI2 type library's enums (imapi2.h/imapi2fs.h) that the patient CD creators use:
// the physical media types, the data writer's actions and media states, the burn verification levels,
// and the structured-storage flags (STATFLAG, STGM, STGC from objidl.h) the ISO writer passes. Values
// are the native ones.
namespace IMAPI2.Interop
{
    /// <summary>
    /// imapi2.h also has IMAPI_MEDIA_TYPE_MAX (0x13), which this stub does not name.
    /// </summary>
    public enum IMAPI_MEDIA_PHYSICAL_TYPE
    {
        IMAPI_MEDIA_TYPE_UNKNOWN = 0,
        IMAPI_MEDIA_TYPE_CDROM = 1,
        IMAPI_MEDIA_TYPE_CDR = 2,
        IMAPI_MEDIA_TYPE_CDRW = 3,
        IMAPI_MEDIA_TYPE_DVDROM = 4,
        IMAPI_MEDIA_TYPE_DVDRAM = 5,
        IMAPI_MEDIA_TYPE_DVDPLUSR = 6,
        IMAPI_MEDIA_TYPE_DVDPLUSRW = 7,
        IMAPI_MEDIA_TYPE_DVDPLUSR_DUALLAYER = 8,
        IMAPI_MEDIA_TYPE_DVDDASHR = 9,
        IMAPI_MEDIA_TYPE_DVDDASHRW = 10,
        IMAPI_MEDIA_TYPE_DVDDASHR_DUALLAYER = 11,
        IMAPI_MEDIA_TYPE_DISK = 12,
        IMAPI_MEDIA_TYPE_DVDPLUSRW_DUALLAYER = 13,
        IMAPI_MEDIA_TYPE_HDDVDROM = 14,
        IMAPI_MEDIA_TYPE_HDDVDR = 15,
        IMAPI_MEDIA_TYPE_HDDVDRAM = 16,
        IMAPI_MEDIA_TYPE_BDROM = 17,
        IMAPI_MEDIA_TYPE_BDR = 18,
        IMAPI_MEDIA_TYPE_BDRE = 19
    }

    public enum IMAPI_FORMAT2_DATA_WRITE_ACTION
    {
        IMAPI_FORMAT2_DATA_WRITE_ACTION_VALIDATING_MEDIA = 0,
        IMAPI_FORMAT2_DATA_WRITE_ACTION_FORMATTING_MEDIA = 1,
        IMAPI_FORMAT2_DATA_WRITE_ACTION_INITIALIZING_HARDWARE = 2,
        IMAPI_FORMAT2_DATA_WRITE_ACTION_CALIBRATING_POWER = 3,
        IMAPI_FORMAT2_DATA_WRITE_ACTION_WRITING_DATA = 4,
        IMAPI_FORMAT2_DATA_WRITE_ACTION_FINALIZATION = 5,
        IMAPI_FORMAT2_DATA_WRITE_ACTION_COMPLETED = 6,
        IMAPI_FORMAT2_DATA_WRITE_ACTION_VERIFYING = 7
    }

    [System.Flags]
    public enum IMAPI_FORMAT2_DATA_MEDIA_STATE
    {
        UNKNOWN = 0,
        INFORMATIONAL_MASK = 0xf,
        UNSUPPORTED_MASK = 0xfc00,
        OVERWRITE_ONLY = 0x1,
        RANDOMLY_WRITABLE = 0x1,
        BLANK = 0x2,
        APPENDABLE = 0x4,
        FINAL_SESSION = 0x8,
        DAMAGED = 0x400,
        ERASE_REQUIRED = 0x800,
        NON_EMPTY_SESSION = 0x1000,
        WRITE_PROTECTED = 0x2000,
        FINALIZED = 0x4000,
        UNSUPPORTED_MEDIA = 0x8000
    }

    public enum IMAPI_BURN_VERIFICATION_LEVEL
    {
        IMAPI_BURN_VERIFICATION_NONE = 0,
        IMAPI_BURN_VERIFICATION_QUICK = 1,
        IMAPI_BURN_VERIFICATION_FULL = 2
    }

    public enum STATFLAG
    {
        STATFLAG_DEFAULT = 0,
        STATFLAG_NONAME = 1,
        STATFLAG_NOOPEN = 2
    }

    /// <summary>
    /// Only six of objidl.h's STGM flags are named; others, such as STGM_SHARE_EXCLUSIVE (0x10) or
    /// STGM_TRANSACTED (0x10000), can pass only as cast numbers.
    /// </summary>
    [System.Flags]
    public enum STGM
    {
        STGM_READ = 0x0,
        STGM_WRITE = 0x1,
        STGM_READWRITE = 0x2,
        STGM_SHARE_DENY_NONE = 0x40,
        STGM_SHARE_DENY_WRITE = 0x20,
        STGM_CREATE = 0x1000
    }

    /// <summary>
    /// objidl.h also has STGC_DANGEROUSLYCOMMITMERELYTODISKCACHE (4) and STGC_CONSOLIDATE (8),
    /// which are not named here.
    /// </summary>
    public enum STGC
    {
        STGC_DEFAULT = 0,
        STGC_OVERWRITE = 1,
        STGC_ONLYIFCURRENT = 2
    }
}
