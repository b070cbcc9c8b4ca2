/*
 * Tests that drive the playlist library end to end. Each test gets its own temporary folder and
 * config folder, and a PlaylistManager singleton rebuilt by reflection, then checks results both
 * in memory and after Reopen, which closes the manager and builds a new one from the library file.
 * Many library calls finish on other threads and report through events, so the helpers block until
 * something settles, each failing after 10 seconds. WaitFor waits for an event, Wait for a
 * condition, WaitForThread for a started thread to end, and Settle for open transactions to
 * commit. Sql reads the stored rows directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using NewPlaylist;
using Xunit;

namespace TelbeLor.Tests
{
    /// <summary>PlaylistManager is a process-wide singleton, and the config folder comes from
    /// the environment: these tests run alone.</summary>
    [CollectionDefinition("NewPlaylist", DisableParallelization = true)]
    public class NewPlaylistCollection { }

    /// <summary>
    /// Drives PlaylistManager as the player does, each test over a new library in its own
    /// config folder (XDG_CONFIG_HOME is where ApplicationData comes from on Linux).
    /// </summary>
    [Collection("NewPlaylist")]
    public class NewPlaylistTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own root; the "N"
        /// format gives a GUID with no dashes.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "np-" + Guid.NewGuid().ToString("N"));
        PlaylistManager pm;

        /// <summary>
        /// The variable is set before Open, so the library that Init creates lands under this
        /// test's root; the first test asserts that path.
        /// </summary>
        public NewPlaylistTests()
        {
            Directory.CreateDirectory(root);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(root, "config"));
            Open();
        }

        public void Dispose()
        {
            // The manager is closed before the tree is deleted, and the tree holds both the
            // library and the media files that NewFile wrote.
            pm.Close();
            Directory.Delete(root, true);
        }

        // ---- helpers ----

        static void Wait(Func<bool> done)
        {
            // The condition is checked before the first sleep, so a condition that already holds
            // returns at once; otherwise it is polled every 10 ms until 10 s have passed.
            var sw = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(sw.ElapsedMilliseconds < 10000, "timed out");
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// start receives ev.Set to pass on as a callback. A ManualResetEventSlim stays set, so a
        /// callback raised before Wait begins, even synchronously inside start, is not lost.
        /// </summary>
        static void WaitFor(Action<Action> start)
        {
            var ev = new ManualResetEventSlim();
            start(ev.Set);
            Assert.True(ev.Wait(10000), "timed out");
        }

        /// <summary>Waits for any open transaction to be committed.</summary>
        static void Settle()
        {
            SQLiteHelper.GetInterface().BeginTransaction();
            SQLiteHelper.GetInterface().Commit();
        }

        /// <summary>
        /// Used for COUNT(*) and OrderIndex reads, and also for DDL statements whose result the
        /// callers ignore.
        /// </summary>
        static int Sql(string sql) => SQLiteHelper.GetInterface().ExecuteScalar(sql);

        /// <summary>A fresh PlaylistManager over the library file, as a new run of the player
        /// gets: the singleton and its file cache are reset (Init twice would add every list
        /// again).</summary>
        void Open()
        {
            // Dropping the static instance makes GetInstance build a new manager. Clearing the
            // static file cache means that FindMediaFile without a library lookup misses after a
            // reopen, as FindMediaFile_ByPath asserts.
            typeof(PlaylistManager).GetField("_playlistManager", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            ((IDictionary)typeof(PlaylistManager).GetField("MediaFiles", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            pm = PlaylistManager.GetInstance();
            bool ok = false;
            // The handler is attached before Init, so a success flag raised while Init is still
            // running is still caught.
            WaitFor(done => { pm.OnInit += (s, success) => { ok = success; done(); }; pm.Init(); });
            Assert.True(ok);
        }

        void Reopen()
        {
            // The old manager is closed before the singleton is dropped, so the new one reads what
            // the old one stored.
            pm.Close();
            Open();
        }

        /// <summary>
        /// Gives null for a name that no list has; several tests assert this after a rename or a
        /// removal.
        /// </summary>
        Playlist List(string name) => pm.Get(name);

        void Load(Playlist list, int start = 0, int count = 100)
        {
            // Each call attaches one more handler that is never removed. The older handlers only
            // set events that are no longer waited on, so calling Load again on the same list is
            // harmless.
            WaitFor(done => { list.OnLoad += (s, a, b) => done(); list.Load(start, count); });
        }

        /// <summary>
        /// Only valid once every item is loaded: in a paged load the unloaded items have a null
        /// mediaFile, and this would throw on them.
        /// </summary>
        string[] Paths(Playlist list) => list.MediaFiles.Select(i => Path.GetFileName(i.mediaFile.Path)).ToArray();

        MediaFileInfo NewFile(string name, MediaFileType type, string source = "local")
        {
            string path = Path.Combine(root, name);
            // Three bytes give the file a real size of 3, which FindMediaFile_ByPath checks as
            // FileSize 3.0.
            File.WriteAllBytes(path, new byte[] { 1, 2, 3 });
            return new MediaFileInfo { Path = path, Url = "", JsonInfo = "", FormatID = "", Source = source, Type = type };
        }

        /// <summary>
        /// Exactly one row must exist, so this also catches a file that was stored twice.
        /// </summary>
        bool Stored(MediaFileInfo file) => Sql($"SELECT COUNT(*) FROM MediaFilesTable WHERE PIN = '{file.PIN}'") == 1;

        /// <summary>Adds one file, waiting for the count of the system list it lands in.</summary>
        void Add(MediaFileInfo file, string systemList)
        {
            Playlist list = List(systemList);
            // The handler goes on the system list the file should land in, and the row check comes
            // after it fires. A file that lands in another list never raises it, so the test times
            // out.
            WaitFor(done => { list.OnCountChange += (s, c) => done(); pm.AddMediaFile(file); });
            Assert.True(Stored(file));
        }

        /// <summary>Starts a batch add as the player does and waits until its thread has ended.</summary>
        void AddBatch(List<MediaFileInfo> files, UserPlaylist playlist = null) => WaitForThread(() => pm.AddMediaFiles(files, playlist));

        /// <summary>Makes a call that starts one library thread and waits until that thread has
        /// ended, so that nothing it still does meets a closed library: the thread takes the flag
        /// set here with its execution context, and drops it when it ends.</summary>
        static void WaitForThread(Action start)
        {
            // The callback on the AsyncLocal runs when a thread that captured the true value
            // switches its context back. That happens as the thread ends: previous true, current
            // false, ThreadContextChanged set, so done fires.
            WaitFor(done =>
            {
                var started = new AsyncLocal<bool>(c => { if (c.ThreadContextChanged && c.PreviousValue && !c.CurrentValue) done(); });
                // Threads started inside start take a copy of the execution context, with this
                // value set to true.
                started.Value = true;
                start();
                // This change on the test thread is not a thread context change, so it does not
                // fire done. It also keeps any later thread from inheriting true. If start begins
                // no thread, WaitFor times out.
                started.Value = false;
            });
        }

        UserPlaylist NewPlaylist(string name)
        {
            bool ok = false;
            // The cast below fails the test if the name resolves to a system list rather than a
            // user playlist.
            WaitFor(done => { pm.OnAdd += (s, p, success) => { ok = success; done(); }; pm.Add(name); });
            Assert.True(ok);
            var list = (UserPlaylist)List(name);
            Load(list);
            return list;
        }

        /// <summary>A row as a tagged file leaves it, written through MediaFileInfo.Insert.</summary>
        MediaFileInfo Tagged(string name, string title, string album, string artist, uint order)
        {
            // Written straight through Insert, so no count event is raised, and the manager's
            // lists see the row only on a later Load. Higher order values come first: orders 1 to
            // 5 load as 5.mp3 down to 1.mp3.
            MediaFileInfo file = NewFile(name, MediaFileType.Audio);
            file.Title = title;
            file.Album = album;
            file.Artist = artist;
            file.InitOrderIndex(order);
            Assert.True(file.Insert(true));
            return file;
        }

        // ---- the jobs ----

        [Fact]
        public void OpenOrCreate_FileIsEncrypted_AndReopeningKeepsListsAndFiles()
        {
            // GetConfigPath ends with a separator, as the next assert shows, so plain
            // concatenation gives the library file's path.
            string db = General.GetConfigPath() + "playlist.db";
            Assert.Equal(Path.Combine(root, "config", "TelbeLor") + Path.DirectorySeparatorChar, General.GetConfigPath());
            // A new library starts with seven system lists, and after "Road" is added the reopened
            // manager must have eight.
            Assert.Equal(7, pm.Count);
            NewPlaylist("Road");
            Add(NewFile("a.mp4", MediaFileType.Video), "Local Video");

            Reopen();

            // A plain SQLite file begins with the header "SQLite format 3". The first 15 bytes
            // must differ, so the file is not stored as plain SQLite.
            Assert.NotEqual("SQLite format 3", Encoding.ASCII.GetString(File.ReadAllBytes(db), 0, 15));
            Assert.Equal(8, pm.Count);
            Assert.NotNull(List("Road") as UserPlaylist);
            Assert.Equal(1, List("Local Video").Count);
        }

        /// <summary>
        /// Newest files come first. two.mkv comes before one.mp4, and within the batch three.wav
        /// comes before two.flac: a later item of a batch sits higher. The order is checked after a
        /// reopen, so it comes from what was stored.
        /// </summary>
        [Fact]
        public void AddOneAndBatch_EachLandsInItsListByType_AndStaysAfterReopening()
        {
            Add(NewFile("one.mp4", MediaFileType.Video), "Local Video");
            Add(NewFile("one.mp3", MediaFileType.Audio), "Local Audio");
            AddBatch(new List<MediaFileInfo> { NewFile("two.mkv", MediaFileType.Video), NewFile("two.flac", MediaFileType.Audio), NewFile("three.wav", MediaFileType.Audio) });

            Reopen();

            Load(List("Local Video"));
            Load(List("Local Audio"));
            Assert.Equal(new[] { "two.mkv", "one.mp4" }, Paths(List("Local Video")));
            Assert.Equal(new[] { "three.wav", "two.flac", "one.mp3" }, Paths(List("Local Audio")));
            Assert.Equal(0, List("YouTube Video").Count + List("AirRecord").Count);
        }

        /// <summary>
        /// The list is never loaded, yet its count follows the changes: 1, then 3 after the batch,
        /// then 2 once gone.mp3 is deleted and cleaned up. Inited stays false through all of it.
        /// </summary>
        [Fact]
        public void CountOfAListNotLoaded_FollowsABatchAddAndACleanup()
        {
            Add(NewFile("one.mp3", MediaFileType.Audio), "Local Audio");
            Playlist list = List("Local Audio");
            int shown = list.Count;
            list.OnCountChange += (s, c) => shown = c;
            MediaFileInfo gone = NewFile("gone.mp3", MediaFileType.Audio);

            // AddBatch returns only once the adding thread has ended, so the count event has fired
            // by the time shown is checked.
            AddBatch(new List<MediaFileInfo> { NewFile("two.mp3", MediaFileType.Audio), gone });
            Assert.Equal(3, shown);
            File.Delete(gone.Path);
            WaitFor(done => { pm.OnEndCleanup += s => done(); pm.Cleanup(); });

            Assert.Equal(2, shown);
            Assert.Equal(2, list.Count);
            Assert.False(list.Inited);
        }

        /// <summary>
        /// Without the second argument only the in-memory cache is searched, and the cache is empty
        /// after a reopen. With true the library is read. The path match ignores case: the
        /// upper-case lookup returns the very object the first lookup cached.
        /// </summary>
        [Fact]
        public void FindMediaFile_ByPath_FromCacheAndFromLibrary()
        {
            MediaFileInfo file = NewFile("Find.mp4", MediaFileType.Video);
            Add(file, "Local Video");
            Assert.Same(file, PlaylistManager.FindMediaFile(file.Path));

            Reopen();

            Assert.Null(PlaylistManager.FindMediaFile(file.Path));
            MediaFileInfo found = PlaylistManager.FindMediaFile(file.Path, true);
            Assert.Equal(file.Path, found.Path);
            Assert.Equal(MediaFileType.Video, found.Type);
            Assert.Equal("local", found.Source);
            Assert.Equal(3.0, found.FileSize);
            Assert.Same(found, PlaylistManager.FindMediaFile(file.Path.ToUpper(), true));
            Assert.Null(PlaylistManager.FindMediaFile(Path.Combine(root, "none.mp4"), true));
        }

        /// <summary>
        /// Single adds have no helper, so GetCount is polled. After the reopen the batch order c, b
        /// is followed by a. Removing the playlist deletes its items but not the files: Local Audio
        /// still holds a.mp3 and b.mp3.
        /// </summary>
        [Fact]
        public void UserPlaylist_CreateRenameAddDelete_KeptAfterReopening()
        {
            UserPlaylist list = NewPlaylist("Mix");
            MediaFileInfo a = NewFile("a.mp3", MediaFileType.Audio);
            pm.AddMediaFile(a, list);
            Wait(() => list.GetCount() == 1);
            AddBatch(new List<MediaFileInfo> { NewFile("b.mp3", MediaFileType.Audio), NewFile("c.mp4", MediaFileType.Video) }, list);
            list.Rename("Mix 2");
            Wait(() => Sql("SELECT COUNT(*) FROM PlaylistTable WHERE Name = 'Mix 2'") == 1);

            Reopen();

            Assert.Null(List("Mix"));
            list = (UserPlaylist)List("Mix 2");
            Load(list);
            Assert.Equal(new[] { "c.mp4", "b.mp3", "a.mp3" }, Paths(list));
            bool ok = false;
            WaitFor(done => { pm.OnRemove += (s, p, success) => { ok = success; done(); }; pm.Remove(list); });
            Assert.True(ok);

            Reopen();

            Assert.Null(List("Mix 2"));
            Assert.Equal(0, Sql("SELECT COUNT(*) FROM PlaylistItemTable"));
            Assert.Equal(2, List("Local Audio").Count);
        }

        /// <summary>
        /// Passing the playlist removes only its entry for a, and a's row stays in the library.
        /// Passing no playlist deletes b from the library and from the user list as well. Settle
        /// lets that removal commit before the counts are read.
        /// </summary>
        [Fact]
        public void RemoveFiles_FromUserPlaylistOnly_VersusFromTheWholeLibrary()
        {
            UserPlaylist list = NewPlaylist("Mix");
            MediaFileInfo a = NewFile("a.mp3", MediaFileType.Audio), b = NewFile("b.mp3", MediaFileType.Audio);
            AddBatch(new List<MediaFileInfo> { a, b }, list);
            // Every list is loaded first, so the removals below are seen by lists that already
            // hold items.
            foreach (Playlist p in pm.Playlists) Load(p, 0, 0);

            pm.RemoveMediaFiles(new List<MediaFileInfo> { a }, list);
            Wait(() => list.GetCount() == 1);
            Assert.True(Stored(a));

            pm.RemoveMediaFiles(new List<MediaFileInfo> { b });
            Wait(() => !Stored(b));
            Settle();
            Assert.Equal(0, list.GetCount());
            Assert.Equal(new[] { a.PIN }, List("Local Audio").MediaFiles.Select(i => i.PIN));

            Reopen();

            Assert.Equal(0, List("Mix").Count);
            Assert.Equal(1, List("Local Audio").Count);
            Assert.Null(PlaylistManager.FindMediaFile(b.Path, true));
        }

        /// <summary>
        /// OnCleanupFile is raised for gone.mp4 only, while kept.mp4 survives both in the list
        /// count and in the library.
        /// </summary>
        [Fact]
        public void Cleanup_RemovesEntriesWhoseFilesAreGone()
        {
            MediaFileInfo kept = NewFile("kept.mp4", MediaFileType.Video), gone = NewFile("gone.mp4", MediaFileType.Video);
            AddBatch(new List<MediaFileInfo> { kept, gone });
            File.Delete(gone.Path);
            var cleaned = new List<MediaFileInfo>();
            pm.OnCleanupFile += (s, f) => cleaned.Add(f);

            WaitFor(done => { pm.OnEndCleanup += s => done(); pm.Cleanup(); });

            Assert.Equal(new[] { gone }, cleaned);
            Reopen();
            Assert.Equal(1, List("Local Video").Count);
            Assert.Null(PlaylistManager.FindMediaFile(gone.Path, true));
            Assert.NotNull(PlaylistManager.FindMediaFile(kept.Path, true));
        }

        /// <summary>
        /// UpdateFavorite changes the favorites list's count at once, since no wait comes before
        /// the assert.
        /// </summary>
        [Fact]
        public void Favorite_OnAndOff_IsKeptAndShownInTheFavoritesLists()
        {
            MediaFileInfo video = NewFile("v.mp4", MediaFileType.Video), audio = NewFile("s.mp3", MediaFileType.Audio);
            AddBatch(new List<MediaFileInfo> { video, audio });
            Assert.Equal(0, List("Favorites Video").Count);
            Assert.Equal(0, List("Favorites Audio").Count);
            video.Favorite = 1;
            pm.UpdateFavorite(video);
            audio.Favorite = 1;
            pm.UpdateFavorite(audio);
            Assert.Equal(1, List("Favorites Video").Count);

            Reopen();

            Playlist favorites = List("Favorites Video");
            Load(favorites);
            Load(List("Local Video"));
            Assert.Equal(new[] { "v.mp4" }, Paths(favorites));
            MediaFileInfo loaded = favorites.MediaFiles[0].mediaFile;
            Assert.Equal(1, loaded.Favorite);
            // After a reopen, the favorites list and Local Video hand out one shared object for
            // the same file.
            Assert.Same(loaded, List("Local Video").MediaFiles[0].mediaFile);
            Assert.Equal(1, List("Favorites Audio").Count);

            loaded.Favorite = 0;
            pm.UpdateFavorite(loaded);
            Assert.Equal(0, favorites.Count);

            Reopen();

            Assert.Equal(0, List("Favorites Video").Count);
            Assert.Equal(0, PlaylistManager.FindMediaFile(video.Path, true).Favorite);
            Assert.Equal(1, List("Favorites Audio").Count);
        }

        /// <summary>
        /// The filter ignores case and matches the title (Blue Moon), the album (Blue Album) or the
        /// artist (Blue Boy). Filtered items stay in MediaFiles with their Filtered flag set.
        /// OrderBy sorts ascending by default, and with false descending. An empty field name
        /// returns MediaFiles itself.
        /// </summary>
        [Fact]
        public void Search_ByTitleAlbumOrArtist_AndOrderBy()
        {
            Tagged("1.mp3", "Blue Moon", "Nights", "Ann", 1);
            Tagged("2.mp3", "Red Sun", "Days", "Bob", 2);
            Tagged("3.mp3", "Green", "Blue Album", "Cid", 3);
            Tagged("4.mp3", "Yellow", "Days", "Blue Boy", 4);
            Tagged("5.mp3", "It's", "O'Neil", "Eve", 5);
            Playlist list = List("Local Audio");
            Load(list);
            Assert.Equal(new[] { "5.mp3", "4.mp3", "3.mp3", "2.mp3", "1.mp3" }, Paths(list));

            WaitFor(done => { list.OnFiltered += s => done(); list.SetFilter("blue"); });
            Assert.Equal(new[] { "4.mp3", "3.mp3", "1.mp3" }, list.MediaFiles.Where(i => !i.Filtered).Select(i => Path.GetFileName(i.mediaFile.Path)));
            Assert.Equal("blue", list.Filter);

            Assert.Equal(new[] { "Blue Moon", "Green", "It's", "Red Sun", "Yellow" }, list.OrderBy("Title").Select(i => i.mediaFile.Title));
            Assert.Equal(new[] { "Eve", "Cid", "Bob", "Blue Boy", "Ann" }, list.OrderBy("Artist", false).Select(i => i.mediaFile.Artist));
            Assert.Same(list.MediaFiles, list.OrderBy(""));
        }

        /// <summary>
        /// Loading from position 1 with count 2 over the order t4, t3, t2, t1 fills only positions
        /// 1 and 2 (t3, t2). The other positions keep a null mediaFile, yet ordering by title still
        /// yields all four titles.
        /// </summary>
        [Fact]
        public void Paging_LoadFillsOnlyTheRequestedPage()
        {
            for (uint i = 1; i <= 4; i++) Tagged(i + ".mp3", "t" + i, "", "", i);
            Playlist list = List("Local Audio");
            int start = -1, count = -1;
            list.OnLoad += (s, a, b) => { start = a; count = b; };

            Load(list, 1, 2);

            Assert.Equal((1, 2), (start, count));
            Assert.Equal(new[] { false, true, true, false }, list.MediaFiles.Select(i => i.mediaFile != null));
            Assert.Equal("t3", list.MediaFiles[1].mediaFile.Title);
            Assert.Equal(new[] { "t1", "t2", "t3", "t4" }, list.OrderBy("Title").Select(i => i.mediaFile.Title));
        }

        /// <summary>
        /// Orders 3, 2 and 1 give the list A, B, C. A null argument starts at the first item for
        /// GetNext and at the last for GetPrev, and stepping past an end gives null.
        /// </summary>
        [Fact]
        public void GetNextAndGetPrev_StartAtTheEnds_AndSkipFilteredItems()
        {
            Tagged("a.mp3", "A", "", "", 3);
            Tagged("b.mp3", "B", "", "", 2);
            Tagged("c.mp3", "C", "", "", 1);
            Playlist list = List("Local Audio");
            Load(list, 0, 0);
            MediaFileInfo a = list.GetNext(null);
            Assert.Equal("A", a.Title);
            MediaFileInfo c = list.GetPrev(null);
            Assert.Equal("C", c.Title);
            Assert.Equal("B", list.GetNext(a).Title);
            Assert.Same(a, list.GetPrev(list.GetNext(a)));
            Assert.Null(list.GetNext(c));

            // Once the filter keeps only B, stepping in either direction from B must give null.
            WaitFor(done => { list.OnFiltered += s => done(); list.SetFilter("B"); });
            Assert.Null(list.GetNext(list.GetNext(null)));
            MediaFileInfo prev = a;
            // The backward seek runs on a background thread with a 500 ms join, so a seek that
            // never stops fails the test instead of hanging it.
            var seek = new Thread(() => prev = list.GetPrev(list.GetNext(null))) { IsBackground = true };
            seek.Start();
            Assert.True(seek.Join(500), "the backward seek must stop at the first item");
            Assert.Null(prev);
        }

        /// <summary>
        /// The list is 4, 3, 2, 1. Moving position 3 (1.mp3) to position 0 gives 1, 4, 3, 2, and
        /// OnUpdateOrder reports the span (0, 3). The moved item then stores OrderIndex 4, the
        /// highest of the four.
        /// </summary>
        [Fact]
        public void UpdateIndex_MovesItems_AndTheNewOrderIsKept()
        {
            for (uint i = 1; i <= 4; i++) Tagged(i + ".mp3", "t" + i, "", "", i);
            Playlist list = List("Local Audio");
            Load(list);
            int from = -1, to = -1;
            list.OnUpdateOrder += (s, a, b) => { from = a; to = b; };

            list.UpdateIndex(new[] { 3 }, 0);

            Assert.Equal((0, 3), (from, to));
            Assert.Equal(new[] { "1.mp3", "4.mp3", "3.mp3", "2.mp3" }, Paths(list));
            Wait(() => Sql($"SELECT OrderIndex FROM MediaFilesTable WHERE PIN = '{list.MediaFiles[0].PIN}'") == 4);
            Settle();
            Reopen();
            Load(List("Local Audio"));
            Assert.Equal(new[] { "1.mp3", "4.mp3", "3.mp3", "2.mp3" }, Paths(List("Local Audio")));

            list = List("Local Audio");
            // Given file indexes and a target file that is not in the list, the first item is
            // moved to the end: 1.mp3 goes after 2.mp3. This overload works on its own thread.
            WaitForThread(() => list.UpdateIndex(new List<uint> { list.MediaFiles[0].Index }, NewFile("none.mp3", MediaFileType.Audio)));
            Assert.Equal(new[] { "4.mp3", "3.mp3", "2.mp3", "1.mp3" }, Paths(list));
        }

        /// <summary>
        /// Only position 0 is loaded when the item at position 2 is moved to the top. In Local
        /// Video that turns 3, 2, 1 into 1, 3, 2, and after a reopen both lists must show that
        /// order.
        /// </summary>
        [Fact]
        public void Reordering_ItemsOutsideTheLoadedPage_IsKept()
        {
            var files = new List<MediaFileInfo> { NewFile("1.mp4", MediaFileType.Video), NewFile("2.mp4", MediaFileType.Video), NewFile("3.mp4", MediaFileType.Video) };
            AddBatch(files);
            foreach (MediaFileInfo file in files) { file.Favorite = 1; pm.UpdateFavorite(file); }
            string[] lists = { "Favorites Video", "Local Video" };
            Reopen();
            foreach (string name in lists)
            {
                Load(List(name), 0, 1);
                WaitForThread(() => List(name).UpdateIndex(new[] { 2 }, 0));
            }

            Reopen();

            foreach (string name in lists)
            {
                Load(List(name));
                Assert.Equal(new[] { "1.mp4", "3.mp4", "2.mp4" }, Paths(List(name)));
            }
        }

        [Fact]
        public void RemovingAPlaylist_WhenADeleteFails_KeepsItAndTheLibraryWorks()
        {
            UserPlaylist list = NewPlaylist("Mix");
            // A TEMP trigger lives only on the connection that created it. Its RAISE(ABORT) makes
            // the playlist delete fail, so Remove must report false; the trigger is dropped again
            // before the library is used further.
            Sql("CREATE TEMP TRIGGER keep BEFORE DELETE ON PlaylistTable BEGIN SELECT RAISE(ABORT, 'busy'); END");
            bool ok = true;
            WaitFor(done => { pm.OnRemove += (s, p, success) => { ok = success; done(); }; pm.Remove(list); });
            Assert.False(ok);
            Sql("DROP TRIGGER keep");

            // After the failed removal the same playlist still takes a batch, and after a reopen
            // it keeps that file.
            AddBatch(new List<MediaFileInfo> { NewFile("a.mp3", MediaFileType.Audio) }, list);

            Reopen();
            Assert.Equal(1, List("Mix").Count);
            Assert.Equal(1, List("Local Audio").Count);
        }

        [Fact]
        public void CheckStringCode_RedecodesMisdecodedText_AndTakesNull()
        {
            // .NET Core needs this provider before it can use code pages such as 1252 and gb2312.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            // The text's gb2312 bytes are read back as code page 1252, producing the misdecoded
            // text that CheckStringCode must turn back into the original.
            string misread = Encoding.GetEncoding(1252).GetString(Encoding.GetEncoding("gb2312").GetBytes("我的中文歌曲名字测试"));
            Assert.Equal("我的中文歌曲名字测试", General.CheckStringCode(misread));
            Assert.Equal("", General.CheckStringCode(null));
            // Genuine Western European text must come back unchanged, not be re-decoded.
            Assert.Equal("Ärger über Öl", General.CheckStringCode("Ärger über Öl"));
        }

        // ---- rules the jobs rest on ----

        [Fact]
        public void Adding_SkipsIsoAndKnownFiles_AndProbesUnknownTypes()
        {
            // K.MP4 matches k.mp4 regardless of case, so it is not stored twice. x.bin is given
            // twice but is stored once, after its BOTH type is probed to Video. The iso is
            // skipped. So Local Video ends with 2, and the youtube download lands in YouTube
            // Video.
            MediaFileInfo known = NewFile("k.mp4", MediaFileType.Video);
            Add(known, "Local Video");
            MediaFileInfo again = NewFile("K.MP4", MediaFileType.Video);
            MediaFileInfo both = NewFile("x.bin", MediaFileType.BOTH);
            MediaFileInfo download = NewFile("y.bin", MediaFileType.YDDownload, "youtube");
            MediaFileInfo iso = NewFile("d.iso", MediaFileType.Video);
            AddBatch(new List<MediaFileInfo> { again, both, download, both, iso });

            Assert.Equal(MediaFileType.Video, both.Type);
            Assert.Equal(1, Sql($"SELECT COUNT(*) FROM MediaFilesTable WHERE PIN = '{known.PIN}'"));
            Assert.Equal(0, Sql("SELECT COUNT(*) FROM MediaFilesTable WHERE FilePath LIKE '%.iso'"));
            Reopen();
            Assert.Equal(2, List("Local Video").Count);
            Assert.Equal(1, List("YouTube Video").Count);
        }

        [Fact]
        public void Probe_ReadsFfmpegsReport_AndTheStreamsAreKept()
        {
            // The code runs <config>package\ffmpeg.exe: on Linux one file of that name.
            string ffmpeg = General.GetConfigPath() + @"package\ffmpeg.exe";
            // The script prints a canned ffmpeg report to stderr and exits with code 1, and the
            // probe still parses the report. 00:03:25.47 becomes 205470 ms (3×60 + 25 = 205 s,
            // plus 470 ms), and "stereo" becomes 2 channels. SetUnixFileMode makes the script
            // executable and works on Unix only.
            File.WriteAllText(ffmpeg, "#!/bin/sh\ncat >&2 <<'EOF'\n" +
                "  Duration: 00:03:25.47, start: 0.000000, bitrate: 4600 kb/s\n" +
                "    Stream #0:0(eng): Video: h264 (High), yuv420p(progressive), 1920x1080 [SAR 1:1 DAR 16:9], 4417 kb/s, 23.98 fps\n" +
                "    Stream #0:1(jpn): Audio: aac (LC), 48000 Hz, stereo, fltp, 128 kb/s\n" +
                "    Stream #0:2(eng): Subtitle: subrip\nEOF\nexit 1\n");
            File.SetUnixFileMode(ffmpeg, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            MediaFileInfo file = NewFile("film.mkv", MediaFileType.Video);
            Add(file, "Local Video");

            Reopen();

            MediaFileInfo loaded = PlaylistManager.FindMediaFile(file.Path, true);
            Assert.Equal(205470, loaded.Duration);
            VideoStream v = loaded.VideoStreams.Single();
            Assert.Equal((0u, "h264 (High)", "eng", 1920u, 1080u, 4417u), (v.Index, v.Codec, v.Language, v.Width, v.Height, v.Bitrate));
            AudioStream a = loaded.AudioStreams.Single();
            Assert.Equal((1u, "aac (LC)", "jpn", 2u, 48000u, 128u), (a.Index, a.Codec, a.Language, a.Channel, a.Rate, a.Bitrate));
            Assert.Equal("subrip", loaded.SubtitleStreams.Single().Codec);
        }

        /// <summary>
        /// A quote in the path and in the title must survive storage and reading back. A second
        /// Insert of the same file returns false and adds no row.
        /// </summary>
        [Fact]
        public void Insert_KeepsQuotedText_AndWritesAPinOnce()
        {
            MediaFileInfo file = NewFile("it's.mp3", MediaFileType.Audio);
            file.Title = "Don't";
            Assert.True(file.Insert(true));
            Assert.False(file.Insert(true));

            Reopen();

            MediaFileInfo loaded = PlaylistManager.FindMediaFile(file.Path, true);
            Assert.NotSame(file, loaded);
            Assert.Equal((file.Path, "Don't", MediaFileType.Audio), (loaded.Path, loaded.Title, loaded.Type));
            Assert.Equal(1, Sql("SELECT COUNT(*) FROM MediaFilesTable"));
        }

        /// <summary>
        /// Setting Favorite or Index on a file with no row stores nothing, so after the add the
        /// loaded file has neither value. Once the row exists, setting Index writes OrderIndex at
        /// once, while InitOrderIndex leaves the stored value at 42.
        /// </summary>
        [Fact]
        public void SettersWriteOnlyOnceTheRowExists()
        {
            MediaFileInfo file = NewFile("f.mp4", MediaFileType.Video);
            file.Favorite = 1;
            file.Index = 42;
            Assert.Equal(0, Sql("SELECT COUNT(*) FROM PlaylistItemTable"));
            file.Favorite = 0;
            Add(file, "Local Video");

            Reopen();

            MediaFileInfo loaded = PlaylistManager.FindMediaFile(file.Path, true);
            Assert.Equal(0, loaded.Favorite);
            Assert.NotEqual(42u, loaded.Index);
            loaded.Index = 42;
            loaded.InitOrderIndex(7);
            Assert.Equal(42, Sql($"SELECT OrderIndex FROM MediaFilesTable WHERE PIN = '{file.PIN}'"));
        }
    }
}
