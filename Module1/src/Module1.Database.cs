/*
 * Keeps one shared network profile database in native memory, with a Wi-Fi list and a WWAN list,
 * each of which can be mirrored to a binary list file and a text log at a path set for that list.
 * initNetworkProfileDatabase must run first: it allocates the block once and sets each list's
 * capacity, and it clears both paths, so a list lives only in memory until its path setter is
 * called. Adding rewrites the list file and the log after the change. Moving to the head first
 * reloads the list from its file, then shifts the element down to index 0 and writes both files
 * back.
 */
using System.IO;

// The database's own logic: its creation, the paths, add, move to the head, and the list file and
// log that every operation reads and writes.
internal partial class Module1
{
    /// <summary>
    /// The single block that later calls work on; null until the first initNetworkProfileDatabase
    /// allocates it.
    /// </summary>
    internal static unsafe VANetworkProfileDatabase* g_pVANetworkProfileDatabase;

    /// <summary>
    /// Counts init calls, not profiles: it rises on every call, including calls that find the block
    /// already allocated.
    /// </summary>
    internal static uint g_unVANetworkProfileDatabaseCount;

    // The paths live in memory of the module's own: the list slots at +8 and +0x8420 are 4 bytes
    // wide, and a pointer does not fit in them here.
    internal static unsafe sbyte* g_pcPathofWiFiDatabase;

    internal static unsafe sbyte* g_pcPathofWWanDatabase;

    internal unsafe static _tagEVANetProfileDatabaseReturnCode initNetworkProfileDatabase()
    {
        if (g_pVANetworkProfileDatabase == null)
        {
            // Only the first call allocates. The size is 0x10 + 200 × 0xa9 = 0x8418 for the Wi-Fi
            // block plus 0x10 + 20 × 0x115 = 0x15b4 for the WWAN block, 0x99cc in all.
            g_pVANetworkProfileDatabase = (VANetworkProfileDatabase*) @new((uint) sizeof(VANetworkProfileDatabase));
            // Zeroing sets both counts to 0, so both lists start empty; the capacities 200 and 20
            // are then written at +4 and +0x841c.
            memset(g_pVANetworkProfileDatabase, 0, (uint) sizeof(VANetworkProfileDatabase));
            *((int*) ((byte*) g_pVANetworkProfileDatabase + 4)) = 200;
            *((int*) ((byte*) g_pVANetworkProfileDatabase + 0x841c)) = 20;
            // A freshly created database therefore starts memory-only until a path is set.
            ReplacePath(ref g_pcPathofWiFiDatabase, null);
            ReplacePath(ref g_pcPathofWWanDatabase, null);
        }
        g_unVANetworkProfileDatabaseCount++;
        return _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
    }

    /// <summary>
    /// Frees the owned path first, then stores a private copy of pcNewPath; a null pcNewPath leaves
    /// the path null. Because the text is copied, the caller may free its own buffer as soon as a
    /// setter returns.
    /// </summary>
    internal unsafe static void ReplacePath(ref sbyte* pcPath, sbyte* pcNewPath)
    {
        if (pcPath != null)
        {
            delete(pcPath);
            pcPath = null;
        }
        if (pcNewPath != null)
        {
            // strlen + 1 leaves room for the terminating zero that strcpy copies.
            pcPath = (sbyte*) @new(strlen(pcNewPath) + 1);
            strcpy(pcPath, pcNewPath);
        }
    }

    // No path: null, and the list lives in memory only. A path but no file yet: null too.
    internal unsafe static _iobuf* OpenDatabaseFile(sbyte* pcPath, char cMode)
    {
        if (pcPath == null)
        {
            return null;
        }
        // The mode gets a 'b', so 'r' becomes "rb" and no newline translation touches the binary
        // list.
        sbyte* pcMode = stackalloc sbyte[] { (sbyte) cMode, (sbyte) 'b', 0 };
        return fopen(pcPath, pcMode);
    }

    // One line a profile in list order: its name and its connect time.
    internal unsafe static void WriteProfileLog(sbyte* pcPath, byte* pElements, int nCount, int nSize, int nTimeOffset)
    {
        if (pcPath == null)
        {
            return;
        }
        // Each name is read as a zero-terminated string from the element's start, and the connect
        // time from nTimeOffset inside it; with nCount 0 the log is rewritten empty.
        string[] lines = new string[nCount];
        for (int index = 0; index < nCount; index++)
        {
            sbyte* element = (sbyte*) (pElements + (index * nSize));
            lines[index] = new string(element) + "\t" + new string(element + nTimeOffset);
        }
        // The log sits beside the list file, with .log appended, and is overwritten whole, so it
        // shows the order after the latest change.
        File.WriteAllLines(new string(pcPath) + ".log", lines);
    }

    /// <summary>
    /// databasePointer is not used: the path is a module-wide global.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode m_setPathofWiFiDatabase(VANetworkProfileDatabase* databasePointer, sbyte* pcPathofWiFiDatabase)
    {
        ReplacePath(ref g_pcPathofWiFiDatabase, pcPathofWiFiDatabase);
        return _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
    }

    internal unsafe static _tagEVANetProfileDatabaseReturnCode m_addWiFiProfile(VANetworkProfileDatabase* databasePointer, VAWirelessType* psWiFi)
    {
        int position = m_queryWiFiProfilePosition(databasePointer, psWiFi);
        _tagEVANetProfileDatabaseReturnCode code;
        // Full applies only to a profile not already found: an existing one is overwritten in
        // place even when the count (+12) has reached the capacity (+4).
        if ((position == -1) && (*((int*) ((byte*) databasePointer + 12)) >= *((int*) ((byte*) databasePointer + 4))))
        {
            code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_DatabaseFull;
        }
        else
        {
            if (position == -1)
            {
                // A new profile is appended at index count, and count grows by one: with count 3
                // it lands at 0x10 + 3 × 0xa9 = 0x20b, and count becomes 4.
                position = *((int*) ((byte*) databasePointer + 12));
                *((int*) ((byte*) databasePointer + 12)) = position + 1;
            }
            CopyWiFiElement(databasePointer, (VAWirelessType*) ((byte*) databasePointer + 0x10 + (position * 0xa9)), psWiFi);
            // The list file and then the log are rewritten after a successful add; a full database
            // writes neither.
            WriteWiFiProfileList(databasePointer);
            WriteWiFiProfileLog(databasePointer);
            code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
        }
        return code;
    }

    /// <summary>
    /// On a miss psWiFi is left untouched; on a hit the stored element is copied into it, the
    /// reverse of the copy in m_addWiFiProfile.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode m_queryWiFiProfile(VANetworkProfileDatabase* databasePointer, VAWirelessType* psWiFi)
    {
        int position = m_queryWiFiProfilePosition(databasePointer, psWiFi);
        _tagEVANetProfileDatabaseReturnCode code;
        if (position == -1)
        {
            code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_NotExistInDatabase;
        }
        else
        {
            CopyWiFiElement(databasePointer, psWiFi, (VAWirelessType*) ((byte*) databasePointer + 0x10 + (position * 0xa9)));
            code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
        }
        return code;
    }

    internal unsafe static _tagEVANetProfileDatabaseReturnCode m_moveWiFiProfile2Head(VANetworkProfileDatabase* databasePointer, int nPos)
    {
        // The list is reloaded from its file first, if one exists, so nPos indexes the stored
        // order; with no path or no file, the in-memory list is used as it is.
        ReadWiFiProfileList(databasePointer);
        _tagEVANetProfileDatabaseReturnCode code;
        // Empty is checked before the range, so any nPos on an empty list gives DatabaseEmpty.
        if (*((int*) ((byte*) databasePointer + 12)) == 0)
        {
            code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_DatabaseEmpty;
        }
        else if ((nPos < 0) || (nPos >= *((int*) ((byte*) databasePointer + 12))))
        {
            code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_UnknownParasError;
        }
        else
        {
            // Adjacent swaps keep the others in order: with nPos 2, swaps (2,1) then (1,0) turn
            // A,B,C into C,A,B. With nPos 0 no swap is made, but both files are still rewritten.
            for (int index = nPos; index > 0; index--)
            {
                SwapWiFiElement(databasePointer, index, index - 1);
            }
            WriteWiFiProfileList(databasePointer);
            WriteWiFiProfileLog(databasePointer);
            code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
        }
        return code;
    }

    internal unsafe static void ReadWiFiProfileList(VANetworkProfileDatabase* databasePointer)
    {
        _iobuf* file = OpenDatabaseFile(g_pcPathofWiFiDatabase, 'r');
        if (file == null)
        {
            return;
        }
        // The file holds the 4-byte count, read straight over the count field, followed by that
        // many 0xa9-byte elements read into the element array.
        fread((byte*) databasePointer + 12, 4, 1, file);
        fread((byte*) databasePointer + 0x10, 0xa9, (uint) *((int*) ((byte*) databasePointer + 12)), file);
        fclose(file);
        // Each loaded element goes through UnscrambleWiFiKey once, after the file is closed.
        for (int index = 0; index < *((int*) ((byte*) databasePointer + 12)); index++)
        {
            UnscrambleWiFiKey(databasePointer, (VAWirelessType*) ((byte*) databasePointer + 0x10 + (index * 0xa9)));
        }
    }

    internal unsafe static void WriteWiFiProfileLog(VANetworkProfileDatabase* databasePointer)
    {
        // 0x99 is the connect-time offset within a Wi-Fi element.
        WriteProfileLog(g_pcPathofWiFiDatabase, (byte*) databasePointer + 0x10, *((int*) ((byte*) databasePointer + 12)), 0xa9, 0x99);
    }

    internal unsafe static void SwapWiFiElement(VANetworkProfileDatabase* databasePointer, int nFirst, int nSecond)
    {
        VAWirelessType* psFirst = (VAWirelessType*) ((byte*) databasePointer + 0x10 + (nFirst * 0xa9));
        VAWirelessType* psSecond = (VAWirelessType*) ((byte*) databasePointer + 0x10 + (nSecond * 0xa9));
        // The whole 0xa9-byte element is copied through a temporary, so all its fields move
        // together.
        VAWirelessType sWiFi = *psFirst;
        *psFirst = *psSecond;
        *psSecond = sWiFi;
    }

    internal unsafe static void EraseWiFiElement(VANetworkProfileDatabase* databasePointer, int nPos)
    {
        // Zeroes one slot without changing the count.
        memset((byte*) databasePointer + 0x10 + (nPos * 0xa9), 0, 0xa9);
    }

    internal unsafe static _tagEVANetProfileDatabaseReturnCode m_setPathofWWanDatabase(VANetworkProfileDatabase* databasePointer, sbyte* pcPathofWWanDatabase)
    {
        ReplacePath(ref g_pcPathofWWanDatabase, pcPathofWWanDatabase);
        return _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
    }

    internal unsafe static _tagEVANetProfileDatabaseReturnCode m_addWWanProfile(VANetworkProfileDatabase* databasePointer, VAWWanType* psWWan)
    {
        int position = m_queryWWanProfilePosition(databasePointer, psWWan);
        _tagEVANetProfileDatabaseReturnCode code;
        // Same rule as for Wi-Fi, with the WWAN fields: count at +0x8424 against capacity at
        // +0x841c, elements of 0x115 bytes from +0x8428.
        if ((position == -1) && (*((int*) ((byte*) databasePointer + 0x8424)) >= *((int*) ((byte*) databasePointer + 0x841c))))
        {
            code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_DatabaseFull;
        }
        else
        {
            if (position == -1)
            {
                // With count 1, the new element goes to 0x8428 + 0x115 = 0x853d.
                position = *((int*) ((byte*) databasePointer + 0x8424));
                *((int*) ((byte*) databasePointer + 0x8424)) = position + 1;
            }
            CopyWWanElement(databasePointer, (VAWWanType*) ((byte*) databasePointer + 0x8428 + (position * 0x115)), psWWan);
            WriteWWanProfileList(databasePointer);
            WriteWWanProfileLog(databasePointer);
            code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
        }
        return code;
    }

    internal unsafe static _tagEVANetProfileDatabaseReturnCode m_moveWWanProfile2Head(VANetworkProfileDatabase* databasePointer, int nPos)
    {
        // As with Wi-Fi, the stored order, if a file exists, is reloaded before nPos is checked.
        ReadWWanProfileList(databasePointer);
        _tagEVANetProfileDatabaseReturnCode code;
        if (*((int*) ((byte*) databasePointer + 0x8424)) == 0)
        {
            code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_DatabaseEmpty;
        }
        else if ((nPos < 0) || (nPos >= *((int*) ((byte*) databasePointer + 0x8424))))
        {
            code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_UnknownParasError;
        }
        else
        {
            for (int index = nPos; index > 0; index--)
            {
                SwapWWanElement(databasePointer, index, index - 1);
            }
            WriteWWanProfileList(databasePointer);
            WriteWWanProfileLog(databasePointer);
            code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
        }
        return code;
    }

    internal unsafe static void ReadWWanProfileList(VANetworkProfileDatabase* databasePointer)
    {
        _iobuf* file = OpenDatabaseFile(g_pcPathofWWanDatabase, 'r');
        if (file == null)
        {
            return;
        }
        // Same layout as the Wi-Fi file: the count, then that many 0x115-byte elements, used as
        // read.
        fread((byte*) databasePointer + 0x8424, 4, 1, file);
        fread((byte*) databasePointer + 0x8428, 0x115, (uint) *((int*) ((byte*) databasePointer + 0x8424)), file);
        fclose(file);
    }

    internal unsafe static void WriteWWanProfileLog(VANetworkProfileDatabase* databasePointer)
    {
        // 0x106 is the connect-time offset within a WWAN element.
        WriteProfileLog(g_pcPathofWWanDatabase, (byte*) databasePointer + 0x8428, *((int*) ((byte*) databasePointer + 0x8424)), 0x115, 0x106);
    }

    internal unsafe static void SwapWWanElement(VANetworkProfileDatabase* databasePointer, int nFirst, int nSecond)
    {
        VAWWanType* psFirst = (VAWWanType*) ((byte*) databasePointer + 0x8428 + (nFirst * 0x115));
        VAWWanType* psSecond = (VAWWanType*) ((byte*) databasePointer + 0x8428 + (nSecond * 0x115));
        VAWWanType sWWan = *psFirst;
        *psFirst = *psSecond;
        *psSecond = sWWan;
    }

    internal unsafe static void EraseWWanElement(VANetworkProfileDatabase* databasePointer, int nPos)
    {
        memset((byte*) databasePointer + 0x8428 + (nPos * 0x115), 0, 0x115);
    }
}
