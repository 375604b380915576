using System.Runtime.InteropServices;

// The native types of the module, as C++/CLI native types appear in C#: opaque structs of fixed
// size that the code reaches by raw byte offsets.

// The Wi-Fi block from 0 (size +4, list slot +8, count +12, 200 elements of 0xa9 bytes from
// +0x10) and the WWAN block from 0x8418 (size +0x841c, list slot +0x8420, count +0x8424, 20
// elements of 0x115 bytes from +0x8428).
[StructLayout(LayoutKind.Sequential, Size = 0x99cc)]
internal struct VANetworkProfileDatabase
{
}

[StructLayout(LayoutKind.Sequential, Size = 0xa9)]
internal struct VAWirelessType
{
}

[StructLayout(LayoutKind.Sequential, Size = 0x115)]
internal struct VAWWanType
{
}

internal enum _tagEVANetProfileDatabaseReturnCode
{
    vaNetProfileDatabase_Success,
    vaNetProfileDatabase_UnknownParasError,
    vaNetProfileDatabase_NotExistInDatabase,
    vaNetProfileDatabase_DatabaseEmpty,
    vaNetProfileDatabase_DatabaseFull
}

// The C library's FILE.
[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct _iobuf
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct _EXCEPTION_POINTERS
{
}

internal class ThisModule
{
}

namespace CrtImplementationDetails
{
    internal class Progress
    {
        internal enum State
        {
            Init
        }
    }

    // Both hold a 4-byte GCHandle value at their start.
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct LanguageSupport
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct ExceptionMessageHolder
    {
    }
}

internal enum __enative_startup_state
{
    __uninitialized
}
