/*
 * Keeps one shared set of playlists backed by a SQLite database, with each media file stored once
 * and listed in the playlists that hold it. Init opens or rebuilds the database and builds the
 * seven fixed system lists from a table of SQL filters. It then loads the user lists from
 * PlayListTable and seeds two running index counters from sqlite_sequence. Add, remove and cleanup
 * calls each start a new thread and report back through events, not return values. A new media
 * file is probed through the player library, with ffmpeg output as a fallback, and gets a
 * screenshot or cover image. It is then cached in a static dictionary keyed by PIN, saved, and
 * sorted into a system list by source and type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using Declarations;
using Declarations.Players;
using Declarations.Media;
using Implementation;
using System.Threading;
using System.Drawing;
using System.IO;

namespace NewPlaylist
{
    
    /// <summary>
    /// Single instance reached through GetInstance. The private constructor leaves the probe
    /// objects null so GetFileInfo creates them on first use.
    /// </summary>
    public class PlaylistManager
    {
        /// <summary>
        /// Handler shapes for the events below. For add and remove, success is the result of the
        /// list's own Create or Delete. For init, it tells whether the database could be opened and
        /// read.
        /// </summary>
        public delegate void OnAddPlaylistEventHandle(object sender, Playlist playlist, bool success);
        public delegate void OnRemovePlaylistEventHandle(object sender, Playlist playlist, bool success);
        public delegate void OnInitEventHandle(object sender, bool success);
        public delegate void OnAddMediaFileEventHandle(object sender, MediaFileInfo mediaFileInfo);
        public delegate void OnCleanupFileEventHandle(object sender, MediaFileInfo mediaFileInfo);
        public delegate void OnStartCleanupEventHandle(object sender);
        public delegate void OnEndCleanupEventHandle(object sender);

        /// <summary>
        /// Every event except OnClose is raised on one of the worker threads started by the public
        /// methods, not on the caller's thread.
        /// </summary>
        public event OnAddPlaylistEventHandle OnAdd;
        public event OnRemovePlaylistEventHandle OnRemove;
        public event OnInitEventHandle OnInit;
        public event EventHandler OnClose;
        public event OnAddMediaFileEventHandle OnAddMediaFile;
        public event OnCleanupFileEventHandle OnCleanupFile;
        public event OnStartCleanupEventHandle OnStartCleanup;
        public event OnEndCleanupEventHandle OnEndCleanup;

        /// <summary>
        /// Static lock objects for the two post-increment counters below. They make each
        /// read-and-increment atomic across the worker threads.
        /// </summary>
        static private object MediaFilesTableMaxIndexLock = new object();
        static private object PlaylistItemTableMaxIndexLock = new object();

        /// <summary>
        /// Factory, player and current media used only for probing new files. GetFileInfo creates
        /// them under m_probeLock.
        /// </summary>
        private IMediaPlayerFactory m_factory;
        private IDiskPlayer m_player;
        private IMedia m_media;
        private object m_probeLock = new object();

        public UserPlaylist ActivePlaylist;

        /// <summary>
        /// Returns the live list itself. Worker threads append to it and remove from it while
        /// callers may be reading it.
        /// </summary>
        public List<Playlist> Playlists { get { return _Playlists; } }

        List<Playlist> _Playlists = new List<Playlist>();
        /// <summary>
        /// Cache of file records keyed by PIN, shared by all callers. FindMediaFileByPIN consults
        /// it before the database, and the probe, append and remove paths add or drop entries.
        /// </summary>
        static private Dictionary<string, MediaFileInfo> MediaFiles = new Dictionary<string, MediaFileInfo>();

        /// <summary>
        /// One row of the fixed-list table. SQL is the WHERE and ORDER BY tail for the list, with a
        /// {0} slot left unformatted here. ClassName picks which Playlist subclass
        /// InitPlaylistThreadMethod builds.
        /// </summary>
        private class SystemPlaylistDefine
        {
            public string Name;
            public string SQL;
            public string ClassName;
        }
        /// <summary>
        /// The Name values must match the strings that AddMediaFileToSystemTable and UpdateFavorite
        /// pass to Get(name), or those lookups return null and the file goes into no list. In the
        /// SQL, Type 0 rows feed the video lists and Type 1 rows the audio lists. The favorite rows
        /// join PlaylistItemTable rows with ListID -1.
        /// </summary>
        SystemPlaylistDefine[] systemPlaylistDefine = {
            new SystemPlaylistDefine{ Name = "Favorites Video",   SQL = "WHERE Favorite > 0 and Type = 0 and ListID == -1 and MediaFilesTable.[PIN] == PlaylistItemTable.[FilePIN] {0} ORDER BY PlaylistItemTable.OrderIndex DESC",       ClassName = "FavoritePlaylist"},
            new SystemPlaylistDefine{ Name = "Favorites Audio",   SQL = "WHERE Favorite > 0 and Type = 1 and ListID == -1 and MediaFilesTable.[PIN] == PlaylistItemTable.[FilePIN] {0} ORDER BY PlaylistItemTable.OrderIndex DESC",       ClassName = "FavoritePlaylist"},
            new SystemPlaylistDefine{ Name = "YouTube Video",     SQL = "WHERE Source != 'local' and Source != 'mirror' and Type = 0 {0} ORDER BY OrderIndex DESC",                                          ClassName = "SystemPlaylist"},
            new SystemPlaylistDefine{ Name = "YouTube Audio",     SQL = "WHERE Source != 'local' and Source != 'mirror' and Type = 1 {0} ORDER BY OrderIndex DESC",                                          ClassName = "SystemPlaylist"},
            new SystemPlaylistDefine{ Name = "Local Video",       SQL = "WHERE (Source = 'local' or Source = 'mirror') and Type = 0 {0} ORDER BY OrderIndex DESC",                                           ClassName = "SystemPlaylist"},
            new SystemPlaylistDefine{ Name = "Local Audio",       SQL = "WHERE (Source = 'local' or Source = 'mirror') and Type = 1 {0} ORDER BY OrderIndex DESC",                                           ClassName = "SystemPlaylist"},
            new SystemPlaylistDefine{ Name = "AirRecord",      SQL = "WHERE Source = 'mirror' and Type = 0 {0} ORDER BY OrderIndex DESC",                                                  ClassName = "SystemPlaylist"}
        };
        private static PlaylistManager _playlistManager = null;

        private PlaylistManager()
        {
            m_media = null;
            m_factory = null;
            m_player = null;
        }


        /// <summary>
        /// Creates the instance on the first call. Every later call returns that same object.
        /// </summary>
        public static PlaylistManager GetInstance()
        {
            if (_playlistManager == null)
            {
                _playlistManager = new PlaylistManager();
            }
            return _playlistManager;
        }

        /// <summary>
        /// Each read returns the current value and then increments it, so reading it has a side
        /// effect. For example, after Init seeds 120, the first read gives 120 and the next gives
        /// 121. GetFileInfo takes one value per probed file.
        /// </summary>
        public static uint MediaFilesTableMaxIndex 
        {
            get
            {
                lock (MediaFilesTableMaxIndexLock)
                {
                    uint result = _MediaFilesTableMaxIndex;
                    _MediaFilesTableMaxIndex++;
                    return result;
                }
            }
        }

        /// <summary>
        /// Works like MediaFilesTableMaxIndex, with its own lock and counter for PlaylistItemTable.
        /// </summary>
        public static uint PlaylistItemTableMaxIndex
        {
            get
            {
                lock (PlaylistItemTableMaxIndexLock)
                {
                    uint result = _PlaylistItemTableMaxIndex;
                    _PlaylistItemTableMaxIndex++;
                    return result;
                }
            }
        }
        /// <summary>
        /// InitPlaylistThreadMethod resets both counters and then seeds them from sqlite_sequence.
        /// </summary>
        static private uint _MediaFilesTableMaxIndex = 0;
        static private uint _PlaylistItemTableMaxIndex = 0;

        /// <summary>
        /// Chooses at most one system list from Source and Type. The choice mirrors the SQL filters
        /// in systemPlaylistDefine, where Local Audio also covers mirror audio. If the type is
        /// neither video nor audio, or the list is not built yet, nothing is added.
        /// </summary>
        private void AddMediaFileToSystemTable(MediaFileInfo mediaFile)
        {
            Playlist playlist = null;

            // This is a case-sensitive comparison, so a Source of "Local" goes to the YouTube
            // branch.
            if (string.Compare(mediaFile.Source, "local") == 0)
            {
                if (mediaFile.Type == MediaFileType.Video)
                {
                    playlist = Get("Local Video");
                }
                else if (mediaFile.Type == MediaFileType.Audio)
                {
                    playlist = Get("Local Audio");
                }
            }
            else if (string.Compare(mediaFile.Source, "mirror") == 0)
            {
                if (mediaFile.Type == MediaFileType.Video)
                {
                    playlist = Get("AirRecord");
                }
                else if (mediaFile.Type == MediaFileType.Audio)
                {
                    playlist = Get("Local Audio");
                }
            }
            else if (mediaFile.Type == MediaFileType.Video)
            {
                playlist = Get("YouTube Video");
            }
            else if (mediaFile.Type == MediaFileType.Audio)
            {
                playlist = Get("YouTube Audio");
            }

            if (playlist != null)
            {
                playlist.Add(mediaFile);
            }
        }

        /// <summary>
        /// Syncs the favorites list for the file's type with its Favorite value. Any value above
        /// zero adds the file, and zero or below removes it. An Unknown type, or a missing list,
        /// leaves everything unchanged.
        /// </summary>
        public void UpdateFavorite(MediaFileInfo mediaFile)
        {
            Playlist playlist = null;

            if (mediaFile.Type == MediaFileType.Video)
            {
                playlist = Get("Favorites Video");
            }
            else if (mediaFile.Type == MediaFileType.Audio)
            {
                playlist = Get("Favorites Audio");
            }

            if (playlist != null)
            {
                if (mediaFile.Favorite > 0)
                {
                    playlist.Add(mediaFile);
                    return;
                }
                playlist.Remove(mediaFile);
            }
        }

        /// <summary>
        /// The setter discards any value. Only the number of loaded lists can be read.
        /// </summary>
        public int Count { 
            get 
            {
                if (_Playlists != null)
                {
                    return _Playlists.Count;
                }

                return 0;
            } 
            set { } 
        }

        /// <summary>
        /// Linear search for the first list whose name equals the argument exactly, ordinal and
        /// case-sensitive. Returns null when no list matches.
        /// </summary>
        public Playlist Get(string name)
        {
            foreach (Playlist playlist in _Playlists)
            {
                if (playlist.Name.Equals(name))
                {
                    return playlist;
                }
            }

            return null;
        }

        /// <summary>
        /// An index outside 0 to Count-1 returns null instead of throwing. System lists come first,
        /// in table order, because Init adds them before the user lists.
        /// </summary>
        public Playlist Get(int index)
        {
            if (index < 0 || index >= _Playlists.Count)
            {
                return null;
            }

            return _Playlists[index];
        }

        /// <summary>
        /// Returns false at once if a list with this name is already loaded. A true result only
        /// means the worker has started. Whether Create worked arrives later through OnAdd.
        /// </summary>
        public bool Add(string name)
        {
            Playlist playlist = Get(name);
            if (playlist != null)
            {
                return false;
            }

            playlist = new UserPlaylist(name);
            ParameterizedThreadStart ts = new ParameterizedThreadStart(AddPlaylistThreadMethod);
            Thread addThread = new Thread(ts);
            addThread.Start(playlist);

            return true;
        }

        /// <summary>
        /// A null list is ignored and raises no event. Otherwise the delete runs on a new thread
        /// and reports through OnRemove.
        /// </summary>
        public void Remove(UserPlaylist playlist)
        {
            if (playlist == null)
            {
                return;
            }

            ParameterizedThreadStart ts = new ParameterizedThreadStart(RemovePlaylistThreadMethod);
            Thread removeThread = new Thread(ts);
            removeThread.Start(playlist);
        }

        /// <summary>
        /// The database file is playlist.db under the config path. Completion, success or failure,
        /// arrives only through OnInit.
        /// </summary>
        public void Init()
        {
            string databasePath = General.GetConfigPath() + @"playlist.db";
            ParameterizedThreadStart ts = new ParameterizedThreadStart(InitPlaylistThreadMethod);
            Thread initThread = new Thread(ts);

            initThread.Start(databasePath);
        }

        /// <summary>
        /// Runs on the caller's thread. It closes the shared SQLite helper before raising OnClose.
        /// </summary>
        public void Close()
        {
            SQLiteHelper sqlHelper = SQLiteHelper.GetInterface();
            sqlHelper.Close();
            if (OnClose != null)
            {
                OnClose(this, new EventArgs());
            }
        }

        /// <summary>
        /// Each call gets its own thread. With no playlist, the file is only stored and sorted into
        /// a system list.
        /// </summary>
        public void AddMediaFile(MediaFileInfo mediaFile, UserPlaylist playlist = null)
        {
            Thread t = new Thread(
                new ThreadStart(
                    () =>
                    {
                        AddMediaFileThreadMethod(mediaFile, playlist);
                    }
                    )
                    );
            t.Start();
        }

        /// <summary>
        /// One thread handles the whole batch. Unlike AddMediaFile, it writes the new media rows
        /// together in one transaction after every file is probed.
        /// </summary>
        public void AddMediaFiles(List<MediaFileInfo> mediaFiles, UserPlaylist playlist = null)
        {
            Thread t = new Thread(
                new ThreadStart(
                    () =>
                    {
                        AddMediaFilesThreadMethod(mediaFiles, playlist);
                    }
                    )
                    );
            t.Start();
        }

        /// <summary>
        /// Caches a record without touching the database. An existing entry for the same PIN is
        /// kept. Any exception, such as a null PIN, is traced and swallowed.
        /// </summary>
        public static void AppendMediaFile(MediaFileInfo mediaFile)
        {
            try
            {
                if (!MediaFiles.ContainsKey(mediaFile.PIN))
                {
                    MediaFiles.Add(mediaFile.PIN, mediaFile);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Data.ToString(), "AppendMediaFile");
            }
        }

        public void Cleanup()
        {
            Thread t = new Thread(
                new ThreadStart(
                    () =>
                    {
                        CleanupThreadMethod();
                    }
                    )
                    );
            t.Start();
        }

        public void RemoveMediaFiles(List<MediaFileInfo> mediaFiles, Playlist playlist = null)
        {
            Thread t = new Thread(
                new ThreadStart(
                    () =>
                    {
                        RemoveMediaFilesThreadMethod(mediaFiles, playlist);
                    }
                    )
                    );
            t.Start();
        }

        /// <summary>
        /// Looks in the cache first, and queries MediaFilesTable only when lookupFromDatabase is
        /// true. A database hit is not added to the cache here. Every exception, including a null
        /// key, is caught, so null means not found or lookup failed.
        /// </summary>
        static public MediaFileInfo  FindMediaFileByPIN(string key, bool lookupFromDatabase = false)
        {
            try
            {
                // 查閱媒體檔案是否已訪問過，若已訪問過就不需再查數據庫
                if (MediaFiles.ContainsKey(key))
                {
                    return MediaFiles[key];
                }

                if (lookupFromDatabase)
                {
                    MediaFileInfo mediaFile = null;

                    SQLiteHelper sqlHelper = SQLiteHelper.GetInterface();
                    SQLiteCommand cmd = sqlHelper.Connection.CreateCommand();

                    cmd.CommandText = "SELECT * FROM MediaFilesTable WHERE PIN == @PIN";
                    cmd.Parameters.AddWithValue("@PIN", key);
                    SQLiteDataReader sqlReader = cmd.ExecuteReader();
                    // Only the first matching row is loaded.
                    if (sqlReader.HasRows && sqlReader.Read())
                    {
                        mediaFile = MediaFileInfo.Load(sqlReader);
                    }
                    sqlReader.Close();

                    return mediaFile;
                }

                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The PIN is General.GetMd5Hash of the lowercased path, so paths that differ only in
        /// letter case map to the same record.
        /// </summary>
        static public MediaFileInfo FindMediaFile(string path, bool lookupFromDatabase = false)
        {
            return FindMediaFileByPIN(General.GetMd5Hash(path.ToLower()), lookupFromDatabase);
        }

        /// <summary>
        /// Runs on the init thread. It opens or rebuilds the database, builds the system lists and
        /// then the user lists, seeds both counters, and reports through OnInit. Any exception
        /// along the way raises OnInit(false). Lists already added before the exception stay in
        /// _Playlists.
        /// </summary>
        private void InitPlaylistThreadMethod(object ParObject)
        {
            string databasePath = Convert.ToString(ParObject);
            
            try
            {
                bool success = true;

                SQLiteHelper sqlHelper = SQLiteHelper.GetInterface();
                // A database that fails to open is created new. An open one is rebuilt when either
                // interface number is higher. For example, interface 1.3 against database 2.1 is
                // also rebuilt, because 3 > 1 even though the major numbers do not trigger it.
                if (!sqlHelper.Open(databasePath))
                {
                    // 資料庫不存在，重建立資料庫
                    success = sqlHelper.Create(databasePath);
                }
                else if (sqlHelper.InterfaceMajor > sqlHelper.DatabaseMajor || sqlHelper.InterfaceMinor > sqlHelper.DatabaseMinor)
                {
                    // 資表格版本不相同，重建立資料庫
                    sqlHelper.Close();
                    // The helper is closed first so the file is not held open, then the file is
                    // deleted so Create starts from nothing.
                    if (System.IO.File.Exists(databasePath))
                    {
                        System.IO.File.Delete(databasePath);
                    }
                    success = sqlHelper.Create(databasePath);
                }
                // On failure, OnInit(false) is raised and the method returns before any list is
                // built.
                if (!success)
                {
                    if (OnInit != null)
                    {
                        OnInit(this, false);
                    }
                    return;
                }

                // 建立清單
                int number = systemPlaylistDefine.GetLength(0);
                // Entries with an unknown ClassName are skipped. The others are added in table
                // order, ahead of every user list.
                for (int index = 0; index < number; index++)
                {
                    Playlist playlist = null;

                    if (systemPlaylistDefine[index].ClassName == "SystemPlaylist")
                    {
                        playlist = new SystemPlaylist(systemPlaylistDefine[index].Name, systemPlaylistDefine[index].SQL);
                    }
                    else if (systemPlaylistDefine[index].ClassName == "FavoritePlaylist")
                    {
                        playlist = new FavoritePlaylist(systemPlaylistDefine[index].Name, systemPlaylistDefine[index].SQL);
                    }
                    else
                    {
                        continue;
                    }

                    _Playlists.Add(playlist);
                }

                // 建立歌單
                SQLiteCommand cmd = sqlHelper.Connection.CreateCommand();
                // Each row becomes a UserPlaylist carrying its Name and ID. These are appended
                // after the system lists.
                cmd.CommandText = String.Format("select * from PlayListTable");

                SQLiteDataReader sqlReader = cmd.ExecuteReader();
                if (sqlReader.HasRows)
                {
                    while (sqlReader.Read())
                    {
                        Playlist playlist = new UserPlaylist(Convert.ToString(sqlReader["Name"]));
                        playlist.ID = Convert.ToInt32(sqlReader["ID"]);
                        _Playlists.Add(playlist);
                    }
                }
                sqlReader.Close();

                // Reset first, so a new database with no sqlite_sequence rows starts both counters
                // at 0. SQLite keeps the largest AUTOINCREMENT value per table in sqlite_sequence.
                _MediaFilesTableMaxIndex = 0;
                _PlaylistItemTableMaxIndex = 0;
                cmd.CommandText = String.Format("SELECT * FROM sqlite_sequence");
                sqlReader = cmd.ExecuteReader();
                if (sqlReader.HasRows)
                {
                    while (sqlReader.Read())
                    {
                        string tableKey = Convert.ToString(sqlReader["name"]);

                        if (tableKey.Equals("MediaFilesTable"))
                        {
                            // Because the getter returns before incrementing, the first value
                            // handed out equals the stored seq.
                            _MediaFilesTableMaxIndex = Convert.ToUInt32(sqlReader["seq"]);
                        }
                        else if (tableKey.Equals("PlaylistItemTable"))
                        {
                            _PlaylistItemTableMaxIndex = Convert.ToUInt32(sqlReader["seq"]);
                        }
                    }
                }
                sqlReader.Close();

                if (OnInit != null)
                {
                    OnInit(this, true);
                }
            }
            catch (Exception ex)
            {
                // Only the exception's Data is traced, then OnInit(false) is raised.
                System.Diagnostics.Trace.WriteLine(ex.Data.ToString());
                if (OnInit != null)
                {
                    OnInit(this, false);
                }
            }
        }

        /// <summary>
        /// The list is appended only if Create succeeded. OnAdd is raised either way, after the
        /// append, so a handler already sees a new list in Playlists.
        /// </summary>
        private void AddPlaylistThreadMethod(object ParObject)
        {
            UserPlaylist playlist = ParObject as UserPlaylist;

            if (playlist == null)
            {
                return;
            }

            bool success = playlist.Create();
            if (success)
            {
                _Playlists.Add(playlist);
            }

            if (OnAdd != null)
            {
                OnAdd(this, playlist, success);
            }

        }
        /// <summary>
        /// OnRemove is raised before the list leaves _Playlists, so a handler still finds it there.
        /// The list is dropped only when Delete succeeded.
        /// </summary>
        private void RemovePlaylistThreadMethod(object ParObject)
        {
            UserPlaylist playlist = ParObject as UserPlaylist;

            if (playlist == null)
            {
                return;
            }

            bool success = playlist.Delete();

            if (OnRemove != null)
            {
                OnRemove(this, playlist, success);
            }

            if (success)
            {
                _Playlists.Remove(playlist);
            }
        }
        /// <summary>
        /// Skips null files, blank paths and .iso files; the extension is lowercased, so ".ISO" is
        /// skipped too. A file not yet stored is probed, inserted and sorted into a system list
        /// first. A stored file only joins the given list. A null from playlist.Add means no item
        /// row is written.
        /// </summary>
        private void AddMediaFileThreadMethod(MediaFileInfo mediaFile, UserPlaylist playlist = null)
        {
            if (mediaFile == null)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(mediaFile.Path))
            {
                return;
            }

            if (Path.GetExtension(mediaFile.Path).ToLower().Equals(".iso"))
            {
                return;
            }

            // A cache hit counts as already stored without querying the database.
            MediaFileInfo dbMediaFile = FindMediaFileByPIN(mediaFile.PIN, true);
            if (dbMediaFile == null)
            {
                // 檔案資料庫中不存在，
                // 先尋找並存入檔案基本資料
                GetFileInfo(mediaFile);
                mediaFile.Insert(true);
                AddMediaFileToSystemTable(mediaFile);

                // 再新增到特定歌單中
                if (playlist != null)
                {
                    PlaylistItem playlistItem = playlist.Add(mediaFile);
                    if (playlistItem != null)
                    {
                        playlist.Insert(playlistItem);
                    }
                }
            }
            else
            {
                // 檔案資料庫已存在，
                // 加到特定歌單中
                if (playlist != null)
                {
                    PlaylistItem playlistItem = playlist.Add(dbMediaFile);
                    if (playlistItem != null)
                    {
                        playlist.Insert(playlistItem);
                    }
                }
            }
        }

        /// <summary>
        /// Same filters and the same stored-or-new split as the single-file path. Every new file is
        /// probed one at a time before any media row is written. The rows are then inserted in one
        /// transaction, and the list items in one batch call.
        /// </summary>
        private void AddMediaFilesThreadMethod(List<MediaFileInfo> mediaFiles, UserPlaylist playlist = null)
        {
            if (mediaFiles == null)
            {
                return;
            }

            List<MediaFileInfo> appendMediaFiles = new List<MediaFileInfo>();
            List<PlaylistItem> appendPlaylistItems = new List<PlaylistItem>();

            foreach (MediaFileInfo mediaFile in mediaFiles)
            {
                // 過濾資料夾與 ISO 格式
                if (string.IsNullOrWhiteSpace(mediaFile.Path) || Path.GetExtension(mediaFile.Path).ToLower().Equals(".iso"))
                {
                    continue;
                }

                // Each lookup may query the database separately. New files are only collected here
                // and are inserted after the loop.
                MediaFileInfo dbMediaFile = FindMediaFileByPIN(mediaFile.PIN, true);
                if (dbMediaFile == null)
                {
                    // 檔案資料庫中不存在，
                    // 先尋找並存入檔案基本資料
                    GetFileInfo(mediaFile);
                    AddMediaFileToSystemTable(mediaFile);
                    appendMediaFiles.Add(mediaFile);

                    // 再新增到特定歌單中
                    if (playlist != null)
                    {
                        PlaylistItem playlistItem = playlist.Add(mediaFile);
                        if (playlistItem != null)
                        {
                            appendPlaylistItems.Add(playlistItem);
                        }
                    }
                }
                else
                {
                    // 檔案資料庫已存在，
                    // 加到特定歌單中
                    if (playlist != null)
                    {
                        PlaylistItem playlistItem = playlist.Add(dbMediaFile);
                        if (playlistItem != null)
                        {
                            appendPlaylistItems.Add(playlistItem);
                        }
                    }
                }
            }

            Thread.Sleep(100);

            // 再存入播放清單中
            {
                SQLiteHelper SQLdb = SQLiteHelper.GetInterface();
                try
                {
                    // An exception in any insert skips Commit and is only traced. The playlist
                    // item insert and the count refresh below still run.
                    SQLdb.BeginTransaction();
                    foreach (MediaFileInfo mediaFile in appendMediaFiles)
                    {
                        mediaFile.Insert(false);
                    }
                    SQLdb.Commit();
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex.Data.ToString(), this.ToString());
                }
                if (playlist != null)
                {
                    playlist.Insert(appendPlaylistItems);
                }
                // A list not yet inited re-read its count when each file was added to it, before
                // the rows above existed, so it reads it again now.
                UpdateNotInitedCounts();
            }
        }

        /// <summary>
        /// Only lists not yet inited get their count refreshed from the database.
        /// </summary>
        private void UpdateNotInitedCounts()
        {
            foreach (Playlist subPlaylist in _Playlists)
            {
                if (!subPlaylist.Inited)
                {
                    subPlaylist.UpdateCount();
                }
            }
        }

        /// <summary>
        /// Scans every stored file path and treats each file that no longer exists on disk as
        /// removed. It drops that file from all in-memory lists and the cache, raises OnCleanupFile
        /// for it, and collects its PIN. The collected PINs are then deleted from three tables in
        /// one transaction. OnStartCleanup and OnEndCleanup bracket the whole run.
        /// </summary>
        private void CleanupThreadMethod()
        {
            if (OnStartCleanup != null)
            {
                OnStartCleanup(this);
            }

            SQLiteHelper sqlHelper = SQLiteHelper.GetInterface();

            SQLiteCommand cmd = sqlHelper.Connection.CreateCommand();
            cmd.CommandText = String.Format("SELECT PIN, FilePath FROM MediaFilesTable");
            SQLiteDataReader sqlReader = cmd.ExecuteReader();
            string removeFileInfoPINs = string.Empty;
            if (sqlReader.HasRows)
            {
                while (sqlReader.Read())
                {
                    string mediaFilePath = Convert.ToString(sqlReader["FilePath"]);
                    // A path that no longer exists on disk marks the file for removal.
                    if (!File.Exists(mediaFilePath))
                    {
                        string PIN = Convert.ToString(sqlReader["PIN"]);

                        MediaFileInfo mediaFileInfo = FindMediaFileByPIN(PIN, false);
                       // The separator goes before every PIN but the first. For example, PINs a
                       // and b build "'a', 'b'".
                       if (!string.IsNullOrWhiteSpace(removeFileInfoPINs))
                        {
                            removeFileInfoPINs += ", ";
                        }
                        // Single quotes are doubled so each PIN stays inside its SQL string
                        // literal. For example, O'x becomes 'O''x'.
                        removeFileInfoPINs += string.Format("'{0}'", PIN.Replace("'", "''"));

                        if (mediaFileInfo != null)
                        {
                            foreach (Playlist playlist in _Playlists)
                            {
                                playlist.Remove(mediaFileInfo);
                            }
                        }
                        else
                        {
                            // 若沒有，還是得從根據PIN從系統列表中刪除
                            foreach (Playlist playlist in _Playlists)
                            {
                                playlist.Remove(PIN);
                            }
                        }
                        // The cache entry is dropped whether or not the record was found in it.
                        MediaFiles.Remove(PIN);

                        if (OnCleanupFile != null)
                        {
                            // mediaFileInfo is null here when the file was not cached, so handlers
                            // receive null for those files.
                            OnCleanupFile(this, mediaFileInfo);
                        }
                    }
                }
            }
            sqlReader.Close();

            // 由於沒有外來鍵參考，刪除資料並直接設定即可
            sqlHelper.BeginTransaction();
            // All three deletes take the same PIN list and run inside the transaction opened just
            // above.
            sqlHelper.ExecuteNonQuery(String.Format(@"DELETE FROM StreamTable WHERE FilePIN IN ({0})", removeFileInfoPINs));
            sqlHelper.ExecuteNonQuery(String.Format(@"DELETE FROM MediaFilesTable WHERE PIN IN ({0})", removeFileInfoPINs));
            sqlHelper.ExecuteNonQuery(String.Format(@"DELETE FROM PlaylistItemTable WHERE FilePIN IN ({0})", removeFileInfoPINs));
            sqlHelper.Commit();
            // Remove does nothing for a list not yet inited, so its count is read again from the
            // database.
            UpdateNotInitedCounts();

            if (OnEndCleanup != null)
            {
                OnEndCleanup(this);
            }
        }

        /// <summary>
        /// Removing from no list, or from a SystemPlaylist, removes the file everywhere. That means
        /// every in-memory list, the cache, and its rows in StreamTable, MediaFilesTable and
        /// PlaylistItemTable. Removing from any other list touches only that list and its
        /// PlaylistItemTable rows with that ListID, and the media record stays. For example,
        /// removing from "Local Video" deletes the file outright, while removing from a user list
        /// does not.
        /// </summary>
        private void RemoveMediaFilesThreadMethod(List<MediaFileInfo> mediaFiles, Playlist playlist)
        {
            if (mediaFiles == null)
            {
                return;
            }

            string PINString = string.Empty;
            List<MediaFileInfo> removeFiles = new List<MediaFileInfo>();
            removeFiles.AddRange(mediaFiles);

            // 1.從播放清單移除
            // 若不是從歌單(含我的最愛)移除，需一併移除其他清單中指定檔案
            bool removeOther = false;
            // The as-cast tests the runtime type, so a subclass of SystemPlaylist also takes the
            // remove-everywhere path.
            if (playlist == null || (playlist as SystemPlaylist) != null)
            {
                removeOther = true;
            }

            if (removeOther)
            {
                foreach (MediaFileInfo mediaFile in removeFiles)
                {
                   foreach (Playlist subPlaylist in _Playlists)
                    {
                        subPlaylist.Remove(mediaFile);
                    }

                    if (!string.IsNullOrWhiteSpace(PINString))
                    {
                        PINString += ", ";
                    }
                    // A null PIN is written as '' in the SQL list. Quotes are doubled as in
                    // cleanup.
                    PINString += string.Format("'{0}'", (mediaFile.PIN ?? string.Empty).Replace("'", "''"));

                    MediaFiles.Remove(mediaFile.PIN);

                }

                // 由於沒有外來鍵參考，刪除資料並直接設定即可
                {
                    SQLiteHelper SQLdb = SQLiteHelper.GetInterface();
                    SQLdb.BeginTransaction();
                    SQLdb.ExecuteNonQuery(String.Format(@"DELETE FROM StreamTable WHERE FilePIN IN ({0})", PINString));
                    SQLdb.ExecuteNonQuery(String.Format(@"DELETE FROM MediaFilesTable WHERE PIN IN ({0})", PINString));
                    SQLdb.ExecuteNonQuery(String.Format(@"DELETE FROM PlaylistItemTable WHERE FilePIN IN ({0})", PINString));
                    SQLdb.Commit();
                }
                // 2.更新個曲目數
                // Inited lists were already updated through the Remove calls above.
                UpdateNotInitedCounts();
            }
            else
            {
                // In this path the cache is left alone, no transaction is opened, and
                // UpdateNotInitedCounts is not called.
                foreach (MediaFileInfo mediaFile in removeFiles)
                {
                    playlist.Remove(mediaFile);

                    if (!string.IsNullOrWhiteSpace(PINString))
                    {
                        PINString += ", ";
                    }
                    PINString += string.Format("'{0}'", (mediaFile.PIN ?? string.Empty).Replace("'", "''"));
                }
                {
                    SQLiteHelper SQLdb = SQLiteHelper.GetInterface();
                    // The ListID condition uses the list's ID, so the same files in other lists
                    // keep their rows.
                    SQLdb.ExecuteNonQuery(String.Format(@"DELETE FROM PlaylistItemTable WHERE FilePIN IN ({0}) and ListID = {1}", PINString, playlist.ID));
                }

            }
        }

        /// <summary>
        /// One factory and player are created lazily and then reused for every probe. A new media
        /// object is made per file and kept in m_media. Add threads probe one file at a time.
        /// </summary>
        private void GetFileInfo(MediaFileInfo mediaFile)
        {
            // The lock covers creation, open, parse and the whole second overload. That includes
            // the ffmpeg image step that writes the shared screenshot.jpg.
            lock (m_probeLock)
            {
                if (m_factory == null)
                {
                    m_factory = new MediaPlayerFactory(null, false, false);
                    m_player = m_factory.CreatePlayer<IDiskPlayer>();
                }
                // m_media is replaced on every call, so it holds the most recently probed file.
                m_media = m_factory.CreateMedia<IMediaFromFile>(mediaFile.Path);
                m_player.Open(m_media);
                m_media.Parse(false);
                GetFileInfo(m_media, mediaFile);
            }
        }

        /// <summary>
        /// Step 1 builds stream records from the library's track list, or from ffmpeg output when
        /// the list cannot be read. Errors in step 1 are swallowed, and streams added before the
        /// error remain. Step 2 fills size, tags, order index, duration, image and type. It then
        /// caches the record and raises OnAddMediaFile before the caller inserts the row.
        /// </summary>
        private void GetFileInfo(IMedia media, MediaFileInfo mediaFile)
        {
            // step 1: 取得串流流資訊
            UInt32 streamIndex = 0;
            MediaTrack[] tracks = null;
            try
            {
                try {
                    // If reading TracksInfoEx throws, tracks stays null, which sends the file to
                    // the ffmpeg fallback. An empty array does not.
                    tracks = media.TracksInfoEx;
                } catch { }
                if (tracks != null)
                {
                    foreach (MediaTrack track in tracks)
                    {
                        MediaStream newStream = null;

                        if (track.TrackType == Declarations.TrackType.Video)
                        {
                            VideoTrack videoTrack = track as VideoTrack;
                            VideoStream videoStream = new VideoStream();
                            videoStream.Width = videoTrack.Width;
                            videoStream.Height = videoTrack.Height;
                            videoStream.Frame_rate_num = videoTrack.Frame_rate_num;
                            videoStream.Frame_rate_den = videoTrack.Frame_rate_den;
                            newStream = videoStream;
                            mediaFile.VideoStreams.Add(videoStream);
                        }
                        else if (track.TrackType == Declarations.TrackType.Audio)
                        {
                            AudioTrack audioTrack = track as AudioTrack;
                            AudioStream audioStream = new AudioStream();
                            audioStream.Channel = audioTrack.Channels;
                            audioStream.Rate = audioTrack.Rate;
                            newStream = audioStream;
                            mediaFile.AudioStreams.Add(audioStream);
                        }
                        else if (track.TrackType == Declarations.TrackType.Text)
                        {
                            SubtitlesTrack subtitlesTrack = track as SubtitlesTrack;
                            SubtitleStream subtitleStream = new SubtitleStream();
                            subtitleStream.Encoding = General.CheckStringCode(subtitlesTrack.Encoding).Trim();
                            newStream = subtitleStream;
                            mediaFile.SubtitleStreams.Add(subtitleStream);
                        }
                        
                        if (newStream != null)
                        {
                            // These shared fields are set only for video, audio and text tracks.
                            newStream.Index = streamIndex;
                            newStream.Codec = track.Codec.Trim();
                            newStream.ID = track.Id;
                            newStream.Language = General.CheckStringCode(track.Language).Trim();
                            newStream.Description = General.CheckStringCode(track.Description).Trim();
                            newStream.Bitrate = track.Bitrate;
                        }

                        // The index advances for every track, including types not handled above.
                        // For example, tracks video, other and audio give the audio stream Index
                        // 2.
                        streamIndex++;
                    }
                }
                else
                {
                    // GetMediaInfo may also set Duration, which step 2 then keeps.
                    GetMediaInfo(mediaFile);
                }
            }
            catch { }

            // step 2: 其他
            FileInfo fInfo = new FileInfo(mediaFile.Path);
            // This read runs outside the try, so an exception here reaches the calling thread.
            mediaFile.FileSize = fInfo.Length;
            IMediaFromFile mediaFromFile = media as IMediaFromFile;
            mediaFile.Album = General.CheckStringCode(mediaFromFile.GetMetaData(MetaDataType.Album)).Trim();
            mediaFile.Artist = General.CheckStringCode(mediaFromFile.GetMetaData(MetaDataType.Artist)).Trim();
            mediaFile.Title = General.CheckStringCode(mediaFromFile.GetMetaData(MetaDataType.Title)).Trim();
            // Takes the next value from the counter, consuming one number per probed file.
            mediaFile.InitOrderIndex(MediaFilesTableMaxIndex);

            // The library's duration is used only when ffmpeg parsing left Duration at 0.
            if (mediaFile.Duration == 0)
            {
                mediaFile.Duration = mediaFromFile.Duration;
            }

            // A file with any video stream gets a frame grab. Otherwise it gets an embedded cover,
            // which GetMusicCover skips if an image is already set.
            if (mediaFile.VideoStreams.Count > 0)
            {
                GetScreenshot(mediaFile);
            }
            else
            {
                GetMusicCover(mediaFile);
            }

            // An Unknown type is inferred from the streams: video streams give Video, otherwise
            // audio streams give Audio, otherwise Video. For example, a file with only audio
            // streams becomes Audio.
            if (mediaFile.Type == MediaFileType.Unknown)
            {
                if (mediaFile.VideoStreams.Count > 0)
                {
                    mediaFile.Type = MediaFileType.Video;
                }
                else if (mediaFile.AudioStreams.Count > 0)
                {
                    mediaFile.Type = MediaFileType.Audio;
                }
                else
                {
                    mediaFile.Type = MediaFileType.Video;
                }
            }

            try
            {
                // Dictionary.Add throws on a duplicate PIN. The exception is swallowed, so the
                // first cached record stays.
                MediaFiles.Add(mediaFile.PIN, mediaFile);
            }
            catch { }

            // Raised after the record is filled and cached, but before the caller inserts the
            // database row.
            if (OnAddMediaFile != null)
            {
                OnAddMediaFile(this, mediaFile);
            }
        }

        /// <summary>
        /// Runs ffmpeg with only an input file and parses the stream summary it prints on stderr.
        /// The exit code is not checked; only the printed lines are used. Each line is tested as
        /// audio first. Otherwise it is tested as a subtitle and then as video. A line that is
        /// neither video nor audio is tested for duration. All errors are traced and swallowed.
        /// </summary>
        public void GetMediaInfo(MediaFileInfo mediaFile)
        {
            try
            {
                System.Diagnostics.Process pc = new System.Diagnostics.Process();
                pc.StartInfo.FileName = General.GetConfigPath() + @"package\ffmpeg.exe";
                // The path is wrapped in double quotes so paths with spaces stay one argument.
                pc.StartInfo.Arguments += String.Format(" -hide_banner -i \"{0}\"", mediaFile.Path);

                pc.StartInfo.CreateNoWindow = true;
                pc.StartInfo.RedirectStandardOutput = false;
                pc.StartInfo.RedirectStandardError = true;
                pc.StartInfo.RedirectStandardInput = false;
                pc.StartInfo.UseShellExecute = false;
                pc.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                pc.EnableRaisingEvents = false;

                pc.Start();
                List<String> strs = new List<String>();
                // stderr is read to the end before WaitForExit, so the child never blocks on a
                // full pipe.
                using (StreamReader sr = pc.StandardError)
                {
                    string str;
                    while ((str = sr.ReadLine()) != null)
                    {
                        strs.Add(str);
                    }
                }

                pc.WaitForExit();
                // Video: H.264 (High), yuv420p(tv, bt709), 1920x1080 [SAR 1:1 DAR 16:9], 4417 kb/s, 23.98 fps, 23.98 tbr, 16k tbn, 47.95 tbc (default)
                // Audio: mp3, 44100 Hz, stereo, fltp, 266 kb/s (default)
                System.Text.RegularExpressions.Regex regDurationex = new System.Text.RegularExpressions.Regex(@"Duration:\s*(\d+):(\d+):(\d+)\.(\d+),\s*start:\s*([\d|.]+),\s*bitrate:\s*(\d+)\s*\S*");
                // Group 1 is the stream index and group 2 the text before the colon. In "Stream
                // #0:1(eng): Audio: mp3," that gives 1, "(eng)" and mp3.
                System.Text.RegularExpressions.Regex regVideoex = new System.Text.RegularExpressions.Regex(@"Stream #0:(\d*)(\S*):\s*Video:\s*([^,]+),");
                System.Text.RegularExpressions.Regex regAudioex = new System.Text.RegularExpressions.Regex(@"Stream #0:(\d+)(\S*):\s*Audio:\s*([^,]+),");
                System.Text.RegularExpressions.Regex regSubex = new System.Text.RegularExpressions.Regex(@"Stream #0:(\d+)(\S*):\s*Subtitle:\s*(\S+)");

                for (int i = 0; i < strs.Count; i++)
                {
                    string str = strs[i];
                    System.Diagnostics.Trace.WriteLine(str);
                    System.Text.RegularExpressions.Match m = null;
                    // An audio match takes precedence, so the same line is not tested for
                    // subtitle, video or duration.
                    m = regAudioex.Match(str);
                    if (m.Success)
                    {
                        AudioStream audioStream = new AudioStream();
                        audioStream.Index = Convert.ToUInt32(m.Groups[1].Value);

                        // The language is the suffix without its first and last characters:
                        // "(eng)" becomes eng. A suffix such as "[0x1](und)" starts with '[' and
                        // leaves Language unset.
                        string lang = m.Groups[2].Value;
                        if (lang.Length > 0 && lang[0] == '(')
                        {
                            audioStream.Language = lang.Substring(1, lang.Length - 2);
                        }

                        audioStream.Codec = m.Groups[3].Value;

                        System.Text.RegularExpressions.Regex regAudioRateex = new System.Text.RegularExpressions.Regex(@"(\d+) Hz,");

                        m = regAudioRateex.Match(str);
                        if (m.Success)
                        {
                            audioStream.Rate = Convert.ToUInt32(m.Groups[1].Value);
                        }

                        System.Text.RegularExpressions.Regex regAudioChannelex = new System.Text.RegularExpressions.Regex(@"(\d+)\s*channels,");

                        m = regAudioChannelex.Match(str);
                        if (m.Success)
                        {
                            audioStream.Channel = Convert.ToUInt32(m.Groups[1].Value);
                        }
                        else
                        {
                            // Without an explicit "N channels," text, "stereo" gives 2 and "5.1"
                            // gives 6. Any other layout leaves Channel unset.
                            if (str.ToLower().IndexOf("stereo") != -1)
                            {
                                audioStream.Channel = 2;
                            }
                            else if (str.IndexOf("5.1") != -1)
                            {
                                audioStream.Channel = 6;
                            }
                        }

                        System.Text.RegularExpressions.Regex regAudioBitrateex = new System.Text.RegularExpressions.Regex(@"(\d+) kb/s");
                        m = regAudioBitrateex.Match(str);
                        if (m.Success)
                        {
                            audioStream.Bitrate = Convert.ToUInt32(m.Groups[1].Value);
                        }

                        mediaFile.AudioStreams.Add(audioStream);
                    }
                    else
                    {
                        // The subtitle match does not stop the video test below, which runs on the
                        // same line.
                        m = regSubex.Match(str);
                        if (m.Success)
                        {
                            SubtitleStream subStream = new SubtitleStream();
                            subStream.Index = Convert.ToUInt32(m.Groups[1].Value);
                            string lang = m.Groups[2].Value;
                            if (lang.Length > 0 && lang[0] == '(')
                            {
                                subStream.Language = lang.Substring(1, lang.Length - 2);
                            }
                            subStream.Codec = m.Groups[3].Value;
                            mediaFile.SubtitleStreams.Add(subStream);
                        }

                        // A line that matches video is not tested for duration.
                        m = regVideoex.Match(str);
                        if (m.Success)
                        {
                            VideoStream videoStream = new VideoStream();
                            videoStream.Index = Convert.ToUInt32(m.Groups[1].Value);
                            string lang = m.Groups[2].Value;
                            if (!string.IsNullOrWhiteSpace(lang) && lang[0] == '(')
                            {
                                videoStream.Language = lang.Substring(1, lang.Length - 2);
                            }
                            videoStream.Codec = m.Groups[3].Value;

                            // Size is read only with a literal "[SAR 1:1 DAR w:h]". A line such as
                            // "1920x1080 [SAR 1:1 DAR 16:9]" gives 1920 by 1080. Any other SAR
                            // leaves Width and Height unset.
                            System.Text.RegularExpressions.Regex regVideoSizeex = new System.Text.RegularExpressions.Regex(@"(\d+)x(\d+) \[SAR 1:1 DAR (\d+):(\d+)\]");
                            m = regVideoSizeex.Match(str);
                            if (m.Success)
                            {
                                videoStream.Width = Convert.ToUInt32(m.Groups[1].Value);
                                videoStream.Height = Convert.ToUInt32(m.Groups[2].Value);
                            }

                            System.Text.RegularExpressions.Regex regVideoBitrateex = new System.Text.RegularExpressions.Regex(@"(\d+) kb/s");
                            m = regVideoBitrateex.Match(str);
                            if (m.Success)
                            {
                                videoStream.Bitrate = Convert.ToUInt32(m.Groups[1].Value);
                            }

                            mediaFile.VideoStreams.Add(videoStream);
                        }
                        else
                        {
                            m = regDurationex.Match(str);
                            if (m.Success)
                            {
                                // The fraction is treated as hundredths. "Duration: 00:03:25.42"
                                // gives ((0*60+3)*60+25)*1000 + 42*10 = 205420 ms. The regex also
                                // needs a numeric bitrate, so "bitrate: N/A" lines set nothing.
                                int hour = Convert.ToInt32(m.Groups[1].Value);
                                int minute = Convert.ToInt32(m.Groups[2].Value);
                                int sec = Convert.ToInt32(m.Groups[3].Value);
                                int msec = Convert.ToInt32(m.Groups[4].Value) * 10;
                                mediaFile.Duration = ((hour * 60 + minute) * 60 + sec) * 1000 + msec;
                            }
                            else
                            {
                                System.Diagnostics.Trace.WriteLine(str);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString(), this.ToString());
            }
        }

        

        /// <summary>
        /// Extracts the file's embedded picture stream to the shared screenshot.jpg with ffmpeg and
        /// loads it as the record's image. Returns at once if an image is already set.
        /// </summary>
        public void GetMusicCover(MediaFileInfo mediaFile)
        {
            try
            {
                // An image that is already set is kept and ffmpeg is not run.
                if (mediaFile.Screenshot != null)
                {
                    return;
                }

                System.Diagnostics.Process pc = new System.Diagnostics.Process();
                pc.StartInfo.FileName = General.GetConfigPath() + @"package\ffmpeg.exe";
                // -y lets ffmpeg overwrite a leftover screenshot.jpg. -an drops audio, and -vcodec
                // copy writes the picture stream unchanged.
                pc.StartInfo.Arguments = "-y";
                pc.StartInfo.Arguments += String.Format(" -hide_banner -i \"{0}\"", mediaFile.Path);
                pc.StartInfo.Arguments += " -an -vcodec copy";

                // Both image helpers use the same temporary path. The add threads call them inside
                // the probe lock, so only one of them writes it at a time.
                string screenshotPath = General.GetConfigPath() + @"screenshot.jpg";
                pc.StartInfo.Arguments += String.Format(" \"{0}\"", screenshotPath);

                pc.StartInfo.CreateNoWindow = true;
                pc.StartInfo.RedirectStandardOutput = false;
                pc.StartInfo.RedirectStandardError = true;
                pc.StartInfo.RedirectStandardInput = false;
                pc.StartInfo.UseShellExecute = false;
                pc.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                pc.EnableRaisingEvents = false;

                pc.Start();
                // stderr is read to the end before WaitForExit so a full pipe cannot stall the
                // child. The text is traced only on failure.
                string output = pc.StandardError.ReadToEnd();

                pc.WaitForExit();
                // 取出圖片
                if (pc.ExitCode == 0)
                {
                    if (File.Exists(screenshotPath))
                    {
                        // 開啟文件檔，並載入資料流中
                        BinaryReader binReader = new BinaryReader(File.Open(screenshotPath, FileMode.Open));
                        FileInfo fInfo = new FileInfo(screenshotPath);
                        // The bytes are read into memory so the image does not depend on the file.
                        // This lets the temporary file be deleted right after.
                        byte[] bytes = binReader.ReadBytes((int)fInfo.Length);
                        binReader.Close();

                        // 設定圖片到
                        lock (mediaFile.ObjectLock)
                        {
                            // The assignment happens under the record's own lock.
                            mediaFile.Screenshot = System.Drawing.Image.FromStream(new MemoryStream(bytes));
                        }
                        File.Delete(screenshotPath);
                    }
                }
                else
                {
                    // On a non-zero exit, Screenshot is set to null and ffmpeg's message is
                    // traced.
                    mediaFile.Screenshot = null;
                    System.Diagnostics.Trace.WriteLine(output, this.ToString());
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString(), this.ToString());
            }
        }

        public void GetScreenshot(MediaFileInfo mediaFile)
        {
            try
            {
                // 已經有圖了，不處理
                if (mediaFile.Screenshot != null)
                {
                    return;
                }

                // Duration is in milliseconds. For example, 10000 grabs the frame at 0 s and 60000
                // grabs it at 15 s.
                int second = 0;
                // 影片長度超過15秒就以第15秒的畫面當截圖
                if (mediaFile.Duration > 15000)
                {
                    second = 15;
                }

                System.Diagnostics.Process pc = new System.Diagnostics.Process();
                pc.StartInfo.FileName = General.GetConfigPath() + @"package\ffmpeg.exe";
                pc.StartInfo.Arguments = " -hide_banner -y";
                // -ss comes before -i, so ffmpeg seeks in the input before decoding the single
                // frame.
                pc.StartInfo.Arguments += string.Format(" -ss {0}", second);
                pc.StartInfo.Arguments += string.Format(" -i \"{0}\"", mediaFile.Path);
                pc.StartInfo.Arguments += " -f image2 -vcodec mjpeg -vframes 1";  // 輸出第一幀
                // The first video stream sets the thumbnail size. If it is wider than tall, height
                // is scaled to 200, so 1920x1080 comes out about 356 wide. Otherwise width is
                // scaled to 200. A stream whose size was not parsed is 0 by 0 and takes the
                // width-200 branch.
                if (mediaFile.VideoStreams.Count > 0)
                {
                    if (mediaFile.VideoStreams[0].Width > mediaFile.VideoStreams[0].Height)
                    {
                        pc.StartInfo.Arguments += " -vf scale=-1:200";
                    }
                    else
                    {
                        pc.StartInfo.Arguments += " -vf scale=200:-1";
                    }
                }

                string screenshotPath = General.GetConfigPath() + @"screenshot.jpg";
                pc.StartInfo.Arguments += String.Format(" \"{0}\"", screenshotPath);

                pc.StartInfo.CreateNoWindow = true;
                pc.StartInfo.RedirectStandardOutput = false;
                pc.StartInfo.RedirectStandardError = true;
                pc.StartInfo.RedirectStandardInput = false;
                pc.StartInfo.UseShellExecute = false;
                pc.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                pc.EnableRaisingEvents = false;

                pc.Start();
                string output = pc.StandardError.ReadToEnd();

                pc.WaitForExit();
                // The image is loaded only on exit code 0 with the file present. Otherwise
                // Screenshot is set to null and ffmpeg's message is traced.
                if (pc.ExitCode == 0)
                {
                    // 取出圖片
                    if (File.Exists(screenshotPath))
                    {
                        // 開啟文件檔，並載入資料流中
                        BinaryReader binReader = new BinaryReader(File.Open(screenshotPath, FileMode.Open));
                        FileInfo fInfo = new FileInfo(screenshotPath);
                        byte[] bytes = binReader.ReadBytes((int)fInfo.Length);
                        binReader.Close();

                        // 設定圖片到
                        lock (mediaFile.ObjectLock)
                        {
                            mediaFile.Screenshot = System.Drawing.Image.FromStream(new MemoryStream(bytes));
                        }
                        File.Delete(screenshotPath);
                    }


                }
                else
                {
                    mediaFile.Screenshot = null;
                    System.Diagnostics.Trace.WriteLine(output, this.ToString());
                }


            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString(), this.ToString());
            }
        }
    }
}
