/*
 * Drives the network profile database the way a caller would. It starts the database, points the
 * Wi-Fi list at a temporary file, then adds three profiles, reorders, updates and deletes them
 * while printing the list. It then adds two WWAN profiles and moves one before deinit. Profiles
 * are built as raw byte blocks by writing zero-terminated text at fixed offsets, and the list
 * file's size and its .log are printed after each section.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

// Uses part 001's network profile database as a caller would.
internal static class Program
{
    // A Wi-Fi profile: name at 0, SSID at 0x21 (the key the database compares), key at 70,
    // connect time at 0x99. A WWAN profile: name at 0, id at 0x21, connect time at 0x106.
    private static unsafe void Put(byte* field, string text)
    {
        // Copies the text as ASCII with a terminating zero, text.Length + 1 bytes, to the given
        // address; characters outside ASCII become '?'.
        Marshal.Copy(System.Text.Encoding.ASCII.GetBytes(text + "\0"), 0, (IntPtr) field, text.Length + 1);
    }

    private static unsafe VAWirelessType WiFi(string name, string ssid, string key, string time)
    {
        VAWirelessType wifi;
        byte* p = (byte*) &wifi;
        Put(p, name);
        Put(p + 0x21, ssid);
        Put(p + 70, key);
        Put(p + 0x99, time);
        return wifi;
    }

    private static unsafe void ListWiFi()
    {
        uint count;
        // Reads the count first, then fetches each profile by index into a local block and prints
        // its four text fields.
        Module1.getWiFiProfileNum(&count);
        for (uint i = 0; i < count; i++)
        {
            VAWirelessType wifi;
            Module1.queryWiFiProfilebyIndex(&wifi, i);
            byte* p = (byte*) &wifi;
            Console.WriteLine("  {0}: {1} (SSID {2}, key {3}, connected {4})", i, new string((sbyte*) p),
                new string((sbyte*) p + 0x21), new string((sbyte*) p + 70), new string((sbyte*) p + 0x99));
        }
    }

    private static unsafe void Main()
    {
        string folder = Path.Combine(Path.GetTempPath(), "NetworkProfileExample");
        Directory.CreateDirectory(folder);
        string wifiPath = Path.Combine(folder, "wifi.db");
        string wwanPath = Path.Combine(folder, "wwan.db");
        // Deleting any earlier files makes the run start from an empty list; File.Delete ignores a
        // missing file.
        File.Delete(wifiPath);
        File.Delete(wwanPath);

        Module1.initNetworkProfileDatabase();
        IntPtr path = Marshal.StringToHGlobalAnsi(wifiPath);
        Module1.setPathofWiFiDatabase((sbyte*) path);
        // The buffer can be freed at once because the path setter keeps its own copy of the text.
        Marshal.FreeHGlobal(path);

        VAWirelessType home = WiFi("Home", "home-net", "secret-home", "20261201080000");
        VAWirelessType office = WiFi("Office", "office-net", "secret-office", "20261202090000");
        VAWirelessType cafe = WiFi("Cafe", "cafe-net", "secret-cafe", "20261203100000");
        // The three adds run left to right, in argument order.
        Console.WriteLine("add Home, Office, Cafe: {0} {1} {2}", Module1.addWiFiProfile(&home), Module1.addWiFiProfile(&office), Module1.addWiFiProfile(&cafe));
        ListWiFi();
        // The position comes from a query with Cafe's profile, so no index is hardcoded.
        Console.WriteLine("move Cafe to the head: {0}", Module1.moveWiFiProfile2Head(Module1.queryWiFiProfilePosition(&cafe)));
        Console.WriteLine("move Cafe down: {0}", Module1.moveWiFiProfiletoNext(&cafe));
        ListWiFi();
        // Only Office's connect time, at offset 0x99, is rewritten before the update is called.
        Put((byte*) &office + 0x99, "20261214120000");
        Console.WriteLine("update Office's connect time: {0}", Module1.updateWiFiProfileConnectTime(&office));
        Console.WriteLine("delete Home: {0}", Module1.deleteWiFiProfile(&home));
        ListWiFi();
        Console.WriteLine("{0}: {1} bytes; {0}.log:", wifiPath, new FileInfo(wifiPath).Length);
        Console.Write(File.ReadAllText(wifiPath + ".log"));

        path = Marshal.StringToHGlobalAnsi(wwanPath);
        Module1.setPathofWWanDatabase((sbyte*) path);
        Marshal.FreeHGlobal(path);
        for (int id = 1; id <= 2; id++)
        {
            VAWWanType wwan;
            Put((byte*) &wwan, "Carrier " + id);
            *((int*) ((byte*) &wwan + 0x21)) = id;
            // For id 1, the time string is 20261211070000.
            Put((byte*) &wwan + 0x106, "2026121" + id + "070000");
            Console.WriteLine("add WWAN Carrier {0}: {1}", id, Module1.addWWanProfile(&wwan));
        }
        // With the two WWAN profiles added, moving index 1 to the head swaps them.
        Console.WriteLine("move WWAN at 1 to the head: {0}", Module1.moveWWanProfile2Head(1));
        Console.WriteLine("{0}: {1} bytes; {0}.log:", wwanPath, new FileInfo(wwanPath).Length);
        Console.Write(File.ReadAllText(wwanPath + ".log"));

        Console.WriteLine("deinit: {0}", Module1.deinitNetworkProfileDatabase());
    }
}
