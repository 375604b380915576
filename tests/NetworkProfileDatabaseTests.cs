/*
 * Exercises the Wi-Fi and WWAN profile lists that Module1 keeps, passing fixed-layout structs by
 * pointer and checking return codes, list order and the files written under a per-test temporary
 * folder. xUnit builds a new instance for each test, so every test begins with
 * initNetworkProfileDatabase and ends with deinitNetworkProfileDatabase before its folder is
 * deleted. Fields are written and read at raw byte offsets as null-terminated ASCII. A list is
 * read from its file when its path is set, and a .log file beside the database holds one
 * name-tab-time line per profile in list order.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

namespace Enterprise.Tests
{
    public unsafe class NetworkProfileDatabaseTests : IDisposable
    {
        /// <summary>
        /// A GUID in the folder name keeps instances that run side by side from sharing database
        /// files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "NetworkProfileDatabaseTests-" + Guid.NewGuid().ToString("N"));

        public NetworkProfileDatabaseTests()
        {
            Directory.CreateDirectory(folder);
            // Module1 holds static state, so each test relies on this call and the matching deinit
            // in Dispose to start from empty lists.
            Module1.initNetworkProfileDatabase();
        }

        public void Dispose()
        {
            Module1.deinitNetworkProfileDatabase();
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Marshal.Copy writes text.Length + 1 bytes at the address whatever follows it, so callers
        /// pick text short enough to end before the next field's offset.
        /// </summary>
        private static void Put(byte* field, string text)
        {
            Marshal.Copy(System.Text.Encoding.ASCII.GetBytes(text + "\0"), 0, (IntPtr)field, text.Length + 1);
        }

        /// <summary>
        /// Builds a Wi-Fi element with the name at offset 0, the SSID at 0x21 (the name prefixed
        /// with ssid-), the key at 70 and a 14-digit connect-time string at 0x99.
        /// </summary>
        private static VAWirelessType WiFi(string name, string key = "key", string time = "20260101000000")
        {
            // The & operator does not need the local to be assigned first and counts it as
            // assigned afterwards, which lets the struct be filled purely through pointers.
            VAWirelessType wifi;
            Put((byte*)&wifi, name);
            Put((byte*)&wifi + 0x21, "ssid-" + name);
            Put((byte*)&wifi + 70, key);
            Put((byte*)&wifi + 0x99, time);
            return wifi;
        }

        /// <summary>
        /// A WWAN element carries a carrier name at 0, the numeric id as a 4-byte int at 0x21 and
        /// the connect time at 0x106.
        /// </summary>
        private static VAWWanType WWan(int id, string time = "20260101000000")
        {
            VAWWanType wwan;
            Put((byte*)&wwan, "carrier" + id);
            *(int*)((byte*)&wwan + 0x21) = id;
            Put((byte*)&wwan + 0x106, time);
            return wwan;
        }

        /// <summary>
        /// Reads a null-terminated 8-bit string starting at the given byte offset of an element.
        /// </summary>
        private static string Text(void* element, int offset)
        {
            return new string((sbyte*)element + offset);
        }

        private string SetWiFiPath()
        {
            string path = Path.Combine(folder, "wifi.db");
            // The native ANSI copy of the path lives only for the setter call and is released as
            // soon as it returns.
            IntPtr native = Marshal.StringToHGlobalAnsi(path);
            Module1.setPathofWiFiDatabase((sbyte*)native);
            Marshal.FreeHGlobal(native);
            return path;
        }

        private string SetWWanPath()
        {
            string path = Path.Combine(folder, "wwan.db");
            IntPtr native = Marshal.StringToHGlobalAnsi(path);
            Module1.setPathofWWanDatabase((sbyte*)native);
            Marshal.FreeHGlobal(native);
            return path;
        }

        /// <summary>
        /// Walks indexes 0 to count-1 and collects each element's name, giving the current list
        /// order as an array.
        /// </summary>
        private static string[] WiFiNames()
        {
            uint count;
            Module1.getWiFiProfileNum(&count);
            string[] names = new string[count];
            for (uint i = 0; i < count; i++)
            {
                VAWirelessType wifi;
                Module1.queryWiFiProfilebyIndex(&wifi, i);
                names[i] = Text(&wifi, 0);
            }
            return names;
        }

        [Fact]
        public void WiFiDatabaseAddsMovesUpdatesAndDeletesProfiles()
        {
            string path = SetWiFiPath();
            // Profiles added in order a, b, c each go to the end of the list.
            VAWirelessType a = WiFi("a"), b = WiFi("b"), c = WiFi("c");
            Assert.Equal(_tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success, Module1.addWiFiProfile(&a));
            Module1.addWiFiProfile(&b);
            Module1.addWiFiProfile(&c);
            Assert.Equal(new[] { "a", "b", "c" }, WiFiNames());

            // Index 2 (c) moves to the head; moveWiFiProfiletoNext then shifts c from 0 to 1, and
            // moveWiFiProfiletoPrevious shifts b from 2 to 1, restoring a, b, c.
            Assert.Equal(_tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success, Module1.moveWiFiProfile2Head(2));
            Assert.Equal(new[] { "c", "a", "b" }, WiFiNames());
            Module1.moveWiFiProfiletoNext(&c);
            Assert.Equal(new[] { "a", "c", "b" }, WiFiNames());
            Module1.moveWiFiProfiletoPrevious(&b);
            Assert.Equal(new[] { "a", "b", "c" }, WiFiNames());

            // Only b's local copy gets the new time; the update call writes it into the stored
            // element that matches b.
            Put((byte*)&b + 0x99, "20261214120000");
            Assert.Equal(_tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success, Module1.updateWiFiProfileConnectTime(&b));
            // The query element has name x but SSID ssid-b and comes back named b with the new
            // time, so queryWiFiProfile finds by SSID and fills the caller's element from the
            // stored one.
            VAWirelessType query = WiFi("x");
            Put((byte*)&query + 0x21, "ssid-b");
            Assert.Equal(_tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success, Module1.queryWiFiProfile(&query));
            Assert.Equal("b", Text(&query, 0));
            Assert.Equal("20261214120000", Text(&query, 0x99));

            Assert.Equal(_tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success, Module1.deleteWiFiProfile(&a));
            Assert.Equal(new[] { "b", "c" }, WiFiNames());
            // After deleting a, the log lists b with its updated time and c with its original one.
            Assert.Equal(new[] { "b\t20261214120000", "c\t20260101000000" }, File.ReadAllLines(path + ".log"));
        }

        [Fact]
        public void WWanDatabaseAddsMovesUpdatesAndDeletesProfiles()
        {
            string path = SetWWanPath();
            // Ids 1, 2, 3 are added in order, so three sits at position 2.
            VAWWanType one = WWan(1), two = WWan(2), three = WWan(3);
            Module1.addWWanProfile(&one);
            Module1.addWWanProfile(&two);
            Module1.addWWanProfile(&three);
            Assert.Equal(2, Module1.queryWWanProfilePosition(&three));
            // Moving index 1 to the head gives 2, 1, 3; deleting 1 then leaves 2, 3, so index 1 is
            // carrier3 and the log shows its updated time.
            Assert.Equal(_tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success, Module1.moveWWanProfile2Head(1));
            Assert.Equal(0, Module1.queryWWanProfilePosition(&two));
            Put((byte*)&three + 0x106, "20261214120000");
            Module1.updateWWanProfileConnectTime(&three);
            Assert.Equal(_tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success, Module1.deleteWWanProfile(&one));

            uint count;
            Module1.getWWanProfileNum(&count);
            Assert.Equal(2u, count);
            VAWWanType second;
            Module1.queryWWanProfilebyIndex(&second, 1);
            Assert.Equal("carrier3", Text(&second, 0));
            Assert.Equal(new[] { "carrier2\t20260101000000", "carrier3\t20261214120000" }, File.ReadAllLines(path + ".log"));
        }

        [Fact]
        public void TheModuleStartRunsOnceAndItsUnloadOnce()
        {
            // These statics record module start-up: one initialisation, in the default domain,
            // with one live domain.
            Assert.Equal(1, Module1.s_appDomainInitialized);
            Assert.True(Module1.s_isDefaultDomain);
            Assert.Equal(1, Module1.s_domainCount);

            // The second unload call leaves both counters where the first put them, so teardown
            // runs only once.
            Module1.DomainUnload(null, EventArgs.Empty);
            Module1.DomainUnload(null, EventArgs.Empty);
            Assert.Equal(1, Module1.s_appDomainUninitialized);
            Assert.Equal(0, Module1.s_domainCount);
        }

        [Fact]
        public void TheListSurvivesAFreshReadFromItsFile()
        {
            SetWiFiPath();
            SetWWanPath();
            VAWirelessType a = WiFi("a"), b = WiFi("b");
            VAWWanType one = WWan(1);
            Module1.addWiFiProfile(&a);
            Module1.addWiFiProfile(&b);
            Module1.addWWanProfile(&one);
            // Deinit frees the in-memory lists; after a new init the Wi-Fi count is 0 until the
            // paths are set again, when both lists are read back from their files.
            Module1.deinitNetworkProfileDatabase();

            Module1.initNetworkProfileDatabase();
            uint count;
            Module1.getWiFiProfileNum(&count);
            Assert.Equal(0u, count);
            SetWiFiPath();
            SetWWanPath();
            Assert.Equal(new[] { "a", "b" }, WiFiNames());
            Assert.Equal(0, Module1.queryWWanProfilePosition(&one));
        }

        [Fact]
        public void TheKeyIsScrambledOnDiskAndPlainThroughTheApi()
        {
            string path = SetWiFiPath();
            VAWirelessType a = WiFi("a", "abcdefghij");
            Module1.addWiFiProfile(&a);

            byte[] file = File.ReadAllBytes(path);
            // One element of 0xa9 bytes follows 4 leading bytes in the file.
            Assert.Equal(4 + 0xa9, file.Length);
            // The key field starts 70 bytes into the element, after the 4 leading bytes.
            string onDisk = System.Text.Encoding.ASCII.GetString(file, 4 + 70, 10);
            // Bytes 70, 73 and 79 of the element are XORed with 0x11.
            Assert.Equal("pbcuefghi{", onDisk);

            VAWirelessType read;
            Module1.queryWiFiProfilebyIndex(&read, 0);
            // Reading through the API reverses the scramble and returns the key as it was added.
            Assert.Equal("abcdefghij", Text(&read, 70));
        }

        [Fact]
        public void AFullDatabaseRefusesNewProfilesAndReplacesKnownOnes()
        {
            // Capacity is set before any adds; at two profiles a third new one is refused with
            // DatabaseFull.
            Module1.setSizeofWiFiDatabase(2);
            VAWirelessType a = WiFi("a"), b = WiFi("b"), c = WiFi("c");
            Module1.addWiFiProfile(&a);
            Module1.addWiFiProfile(&b);
            Assert.Equal(_tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_DatabaseFull, Module1.addWiFiProfile(&c));

            // a2 shares a's name and SSID, so the add replaces a at index 0 with the new key
            // instead of counting as a new profile, and succeeds even though the list is full.
            VAWirelessType a2 = WiFi("a", "newkey");
            Assert.Equal(_tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success, Module1.addWiFiProfile(&a2));
            Assert.Equal(new[] { "a", "b" }, WiFiNames());
            VAWirelessType read;
            Module1.queryWiFiProfilebyIndex(&read, 0);
            Assert.Equal("newkey", Text(&read, 70));

            // The WWAN capacity is set separately; one entry fills it.
            Module1.setSizeofWWanDatabase(1);
            VAWWanType one = WWan(1), two = WWan(2);
            Module1.addWWanProfile(&one);
            Assert.Equal(_tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_DatabaseFull, Module1.addWWanProfile(&two));
        }

        [Fact]
        public void EmptyAndUnknownProfilesGiveTheirCodes()
        {
            VAWirelessType a = WiFi("a"), b = WiFi("b");
            VAWWanType one = WWan(1), two = WWan(2);
            // On empty lists the index query, delete and both kinds of move all report
            // DatabaseEmpty.
            Assert.Equal(_tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_DatabaseEmpty, Module1.queryWiFiProfilebyIndex(&a, 0));
            Assert.Equal(_tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_DatabaseEmpty, Module1.deleteWiFiProfile(&a));
            Assert.Equal(_tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_DatabaseEmpty, Module1.moveWiFiProfile2Head(0));
            Assert.Equal(_tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_DatabaseEmpty, Module1.moveWWanProfiletoNext(&one));

            Module1.addWiFiProfile(&a);
            Module1.addWWanProfile(&one);
            // With one entry present, an unknown profile gives position -1 from the position query
            // and NotExistInDatabase from each other call here.
            Assert.Equal(-1, Module1.queryWiFiProfilePosition(&b));
            Assert.Equal(_tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_NotExistInDatabase, Module1.queryWiFiProfile(&b));
            Assert.Equal(_tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_NotExistInDatabase, Module1.deleteWiFiProfile(&b));
            Assert.Equal(_tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_NotExistInDatabase, Module1.updateWiFiProfileConnectTime(&b));
            Assert.Equal(_tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_NotExistInDatabase, Module1.moveWiFiProfiletoPrevious(&b));
            Assert.Equal(_tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_NotExistInDatabase, Module1.deleteWWanProfile(&two));
        }

        [Fact]
        public void MovesAtEitherEndAndIndexesOutOfRange()
        {
            VAWirelessType a = WiFi("a"), b = WiFi("b");
            Module1.addWiFiProfile(&a);
            Module1.addWiFiProfile(&b);
            // Moving the first entry up or the last entry down succeeds and leaves the order as it
            // was.
            Assert.Equal(_tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success, Module1.moveWiFiProfiletoPrevious(&a));
            Assert.Equal(_tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success, Module1.moveWiFiProfiletoNext(&b));
            Assert.Equal(new[] { "a", "b" }, WiFiNames());

            // Index 2 on a two-entry list and -1 are both out of range and give UnknownParasError.
            Assert.Equal(_tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_UnknownParasError, Module1.moveWiFiProfile2Head(2));
            Assert.Equal(_tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_UnknownParasError, Module1.moveWiFiProfile2Head(-1));
            VAWirelessType read;
            Assert.Equal(_tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_UnknownParasError, Module1.queryWiFiProfilebyIndex(&read, 2));

            VAWWanType one = WWan(1);
            Module1.addWWanProfile(&one);
            VAWWanType wwan;
            // The same range rule holds for WWAN: with one entry only index 0 is valid.
            Assert.Equal(_tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_UnknownParasError, Module1.queryWWanProfilebyIndex(&wwan, 1));
            Assert.Equal(_tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_UnknownParasError, Module1.moveWWanProfile2Head(1));
        }

        [Fact]
        public void DeletingFromAFullListStaysInsideIt()
        {
            // A WWAN entry is added first so its list can be checked after heavy Wi-Fi activity.
            VAWWanType one = WWan(1);
            Module1.addWWanProfile(&one);
            VAWirelessType first = WiFi("first");
            // Two hundred adds all succeed, so the default Wi-Fi capacity is at least 200; the
            // first entry is kept so it can be deleted from the head of the full list.
            for (int i = 0; i < 200; i++)
            {
                VAWirelessType wifi = i == 0 ? first : WiFi("w" + i);
                Assert.Equal(_tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success, Module1.addWiFiProfile(&wifi));
            }
            Module1.deleteWiFiProfile(&first);

            // The WWAN count still being 1, and a further add succeeding, show that the Wi-Fi
            // delete left the WWAN list untouched.
            uint count;
            Module1.getWWanProfileNum(&count);
            Assert.Equal(1u, count);
            VAWWanType two = WWan(2);
            Assert.Equal(_tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success, Module1.addWWanProfile(&two));

            // Ids 3 to 20 bring the WWAN list to 20 entries, all accepted; deleting the head then
            // leaves 19.
            for (int id = 3; id <= 20; id++)
            {
                VAWWanType wwan = WWan(id);
                Module1.addWWanProfile(&wwan);
            }
            Module1.deleteWWanProfile(&one);
            Module1.getWWanProfileNum(&count);
            Assert.Equal(19u, count);
            // Freeing the database finds the heap past its end intact.
            Module1.deinitNetworkProfileDatabase();
            // Init again so that the deinit in Dispose runs on a live database.
            Module1.initNetworkProfileDatabase();
        }
    }
}
