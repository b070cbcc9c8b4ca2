/*
 * Keeps an in-memory, ordered list of media items for a playlist stored in a SQLite database, with
 * lazy loading, text filtering, reordering and next/previous navigation. Until Load runs, the list
 * is empty and only a cached count is kept. The first Load reads every PIN and order number, sets
 * Inited, and then fills in file details page by page. Add, Remove and SetFilter change the list
 * only after that; before it, they update the count. UpdateIndex moves items and then hands each
 * affected position back its old order number, and SystemPlaylist and FavoritePlaylist supply the
 * queries and say where those numbers are written.
 */
using System;
using System.Data.SQLite;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Reflection;

namespace NewPlaylist
{
    /// <summary>
    /// Base for playlists: holds the items, the count cache and the events. Subclasses override
    /// GetCount, Load, SetFilter, GetOrderIndex, SetOrderIndex and GetInitOrderIndex, whose base
    /// versions return 0 or do nothing.
    /// </summary>
    public abstract class Playlist
    {
        /// <summary>
        /// Handler types for the events below. OnLoad receives the start position and the number of
        /// visible items handled, and OnUpdateOrder receives the first and last positions whose
        /// items changed.
        /// </summary>
        public delegate void OnAddMediaFileEventHandle(Object sender, MediaFileInfo mediaFile);
        public delegate void OnRemoveMediaFileEventHandle(Object sender, MediaFileInfo mediaFile);
        public delegate void OnLoadMediaFileEventHandle(Object sender, int start, int count);
        public delegate void OnFilteredEventHandle(Object sender);
        public delegate void OnUpdateOrderEventHandle(Object sender, int start, int end);
        public delegate void OnCountChangeEventHandle(Object sender, int count);

        /// <summary>
        /// Events fire on the thread that made the change. For SystemPlaylist loading and filtering
        /// that is a newly started thread; for Add, Remove and UpdateIndex it is the caller's.
        /// </summary>
        public event OnAddMediaFileEventHandle OnAdd;
        public event OnRemoveMediaFileEventHandle OnRemove;
        public event OnLoadMediaFileEventHandle OnLoad;
        public event OnFilteredEventHandle OnFiltered;
        public event OnUpdateOrderEventHandle OnUpdateOrder;
        public event OnCountChangeEventHandle OnCountChange;

        public int ID;
        /// <summary>
        /// Turns true once Load has read the full PIN list; from then on the list, not the
        /// database, drives Count, Add, Remove and filtering.
        /// </summary>
        private bool _Inited = false;
        public bool Inited
        {
            get
            {
                return _Inited;
            }
        }

        protected string _Name;
        /// <summary>
        /// Once loaded, this is the list length, which includes items hidden by the filter; before
        /// that it is the cached database count, queried on first use.
        /// </summary>
        public int Count
        {
            get
            {
                if(Inited)
                {
                    return MediaFiles.Count;
                }
                else
                {
                    if (_Count == -1)
                    {
                        _Count = GetCount();
                    }
                    return _Count;
                }
                
            }

        }
        public virtual int GetCount() { return 0;}

        public List<PlaylistItem> MediaFiles
        {
            get
            {
                return _MediaFiles;
            }
        }

        protected List<PlaylistItem> _MediaFiles = new List<PlaylistItem>();
        /// <summary>
        /// Holds the view last built by OrderBy, a reversed or sorted copy; while it is set,
        /// GetNext and GetPrev walk it instead of _MediaFiles.
        /// </summary>
        protected List<PlaylistItem> playlist;

        /// <summary>
        /// -1 means the count has not been read yet; any other value is the last known count for an
        /// unloaded playlist.
        /// </summary>
        protected int _Count = -1;
        protected string _Filter = "";
        /// <summary>
        /// Serializes Load so that two worker threads cannot both read the PIN list and fill
        /// _MediaFiles twice.
        /// </summary>
        private Object loadLock = new Object();

        public Playlist(string name)
        {
            _Name = name;
        }
        public string Name
        {
            get
            {
                return _Name;
            }
        }

        /// <summary>
        /// Linear scan for the first item whose PIN equals the given one; returns null if none
        /// matches.
        /// </summary>
        private PlaylistItem FindPlaylistItem(string PIN)
        {
            // Add, Remove and the filter run on different threads; they take the list's lock
            // while they walk or change it.
            lock (_MediaFiles)
            {
                foreach(PlaylistItem item in MediaFiles)
                {
                    if(String.Compare(item.PIN,PIN) == 0)
                    {
                        return item;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Once loaded, adds the file at the head of the list unless an item with its PIN already
        /// exists, in which case that item is returned and no event fires. Before loading, it only
        /// refreshes the count from the database and returns null. Any exception is traced and also
        /// gives null.
        /// </summary>
        public virtual PlaylistItem Add(MediaFileInfo mediaFile)
        {
            try
            {
                if(Inited)
                {
                    PlaylistItem playlistItem = FindPlaylistItem(mediaFile.PIN);
                    if (playlistItem == null)
                    {
                        playlistItem = new PlaylistItem(mediaFile);
                        // Position 0 is the head of the high-to-low order that
                        // GetIndexByOrderNumber searches, and the subclass decides the new item's
                        // number.
                        playlistItem.Index = GetInitOrderIndex(mediaFile);
                        lock (_MediaFiles)
                        {
                            _MediaFiles.Insert(0, playlistItem);
                        }

                        if (OnAdd != null)
                        {
                            OnAdd(this, mediaFile);
                        }
                        if (OnCountChange != null)
                        {
                            // Count here is the list length, since the playlist is loaded.
                            OnCountChange(this, Count);
                        }

                        return playlistItem;
                    }

                    return playlistItem;
                }
                else 
                {
                    UpdateCount();
                    return null;
                }

            }
            catch (System.Exception e)
            {
                Trace.WriteLine(e.Data.ToString(), this.ToString());
            }

            return null;
        }

        /// <summary>
        /// Re-queries the database count and raises OnCountChange only when it differs from the
        /// cached value; the -1 starting value makes a first real count register as a change.
        /// </summary>
        public void UpdateCount()
        {
            int newCount = GetCount();
            if(newCount != _Count)
            {
                _Count = newCount;

                if (OnCountChange != null)
                {
                    OnCountChange(this, _Count);
                }
            }
        }

        /// <summary>
        /// Reports the cached _Count as it stands, for subclasses that adjust it themselves without
        /// a query.
        /// </summary>
        protected void SendCountChange()
        {
            if (OnCountChange != null)
            {
                OnCountChange(this, _Count);
            }
        }

        /// <summary>
        /// Removes by PIN and raises only OnCountChange, not OnRemove; does nothing before loading
        /// or when no item matches.
        /// </summary>
        public virtual void Remove(string PIN)
        {
            if(Inited)
            {
                PlaylistItem playlistItem = FindPlaylistItem(PIN);
                if (playlistItem != null)
                {
                    lock (_MediaFiles)
                    {
                        _MediaFiles.Remove(playlistItem);
                    }

                    if (OnCountChange != null)
                    {
                        OnCountChange(this, Count);
                    }
                }
            }
            
        }

        /// <summary>
        /// Unlike the PIN overload, raises OnRemove before the item leaves the list, so handlers
        /// still find it there.
        /// </summary>
        public virtual void Remove(MediaFileInfo mediaFile)
        {
            if (Inited)
            {
                PlaylistItem playlistItem = FindPlaylistItem(mediaFile.PIN);
                if (playlistItem != null)
                {

                    if (OnRemove != null)
                    {
                        OnRemove(this, mediaFile);
                    }

                    lock (_MediaFiles)
                    {
                        _MediaFiles.Remove(playlistItem);
                    }

                    if (OnCountChange != null)
                    {
                        OnCountChange(this, Count);
                    }
                }
            }
        }

        public string Filter
        {
            get
            {
                return _Filter;
            }
        }

        /// <summary>
        /// Applies a filter by marking items rather than removing them: hidden items stay in the
        /// list and in Count but are skipped by Load paging and by GetNext and GetPrev. Does
        /// nothing before loading or when the text equals the current filter.
        /// </summary>
        protected void SetFilter(string sql, string filter)
        {
            if(!Inited || _Filter.Equals(filter))
            {
                return;
            }
            // The text is stored only after the early return, so a filter set before loading is
            // not remembered.
            _Filter = filter;

            // Empty or whitespace text clears every mark without running a query.
            if (String.IsNullOrWhiteSpace(filter))
            {
                lock (_MediaFiles)
                {
                    foreach(PlaylistItem item in _MediaFiles)
                    {
                        item.Filtered = false;
                    }
                }
            }
            else 
            {
                SQLiteHelper sqlHelper = SQLiteHelper.GetInterface();
                SQLiteCommand cmd = sqlHelper.Connection.CreateCommand();
                cmd.CommandText = sql;

                // The query must return a PIN column, and Hashtable.Add throws on a repeated key,
                // so each PIN is expected once in its rows.
                Hashtable hashtable = new Hashtable();
                SQLiteDataReader reader = cmd.ExecuteReader();
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        string pin = Convert.ToString(reader["PIN"]);
                        hashtable.Add(pin, pin);
                    }
                }
                reader.Close();

                lock (_MediaFiles)
                {
                    foreach (PlaylistItem item in _MediaFiles)
                    {
                        // An item is hidden exactly when its PIN is absent from the result; for
                        // example, a result of {A, C} over items A, B and C hides only B.
                        item.Filtered = !hashtable.ContainsKey(item.PIN);
                    }
                }
            }

            if(OnFiltered != null)
            {
                OnFiltered(this);
            }
        }

        /// <summary>
        /// Reads the full list of PINs and order numbers on the first call, then makes sure the
        /// requested page of visible items has file details, and raises OnLoad. start is a position
        /// in the whole list, hidden items included, while count is a number of visible items.
        /// </summary>
        protected void Load(String sql, int start, int count)
        {
            int index = start;

            lock (loadLock)
            {
                if (!Inited)
                {
                    // sql must return PIN and OrderIndex columns; rows are appended in the order
                    // the query yields them, and that becomes the list order.
                    SQLiteHelper sqlHelper = SQLiteHelper.GetInterface();
                    SQLiteCommand cmd = sqlHelper.Connection.CreateCommand();
                    cmd.CommandText = sql;
                    SQLiteDataReader reader = cmd.ExecuteReader();
                    
                    if(reader.HasRows)
                    {
                        while(reader.Read())
                        {
                            PlaylistItem item = new PlaylistItem(Convert.ToString(reader["PIN"]));
                            item.Index = Convert.ToUInt32(reader["OrderIndex"]);
                            _MediaFiles.Add(item);
                        }
                    }

                    reader.Close();
                    _Inited = true;
                }

                // A negative start or a non-positive count still completes the first-time read and
                // then reports an empty page.
                if(start < 0 || count <= 0)
                {
                    if(OnLoad != null)
                    {
                        OnLoad(this, 0, 0);
                    }

                    return;
                }

                int loadCount = 0;
                Hashtable hashTable = new Hashtable();
                // Example: start 10, count 3, with item 10 hidden and items 11 to 13 visible. Item
                // 10 is skipped, 11, 12 and 13 are counted, and the loop stops at 13 with
                // loadCount 3. If the list ends first, loadCount comes out smaller than count.
                for (; index < _MediaFiles.Count; index++ )
                {
                    PlaylistItem item = _MediaFiles[index];

                    if(item.Filtered)
                    {
                        continue;
                    }

                    loadCount++;

                    if(item.mediaFile == null)
                    {
                        // The manager is asked first, with false as its second argument; only
                        // items it cannot supply go into the batch query below.
                        item.mediaFile = PlaylistManager.FindMediaFileByPIN(item.PIN, false);
                    }

                    // Keyed by PIN, so a PIN that appears twice on the page is queried once and
                    // only the first such item receives the loaded file.
                    if(item.mediaFile == null && !hashTable.ContainsKey(item.PIN))
                    {
                        hashTable.Add(item.PIN, item);
                    }

                    if(loadCount >= count)
                    {
                        break;
                    }
                }

                if (hashTable.Count > 0)
                {
                    SQLiteHelper sqlHelper = SQLiteHelper.GetInterface();
                    SQLiteCommand cmd = sqlHelper.Connection.CreateCommand();

                    // Builds one parameter per PIN, for example "@pin0, @pin1, @pin2" for three
                    // PINs, so the PIN text enters the query only as parameter values.
                    string pins = string.Empty;
                    int paramIndex = 0;
                    foreach(string pin in hashTable.Keys)
                    {
                        if (!string.IsNullOrWhiteSpace(pins))
                        {
                            pins += ", ";
                        }
                        string paramName = "@pin" + paramIndex++;
                        pins += paramName;
                        cmd.Parameters.AddWithValue(paramName, pin);
                    }

                    cmd.CommandText = string.Format("SELECT * FROM MediaFilesTable WHERE PIN IN ({0})", pins); 
                    SQLiteDataReader reader = cmd.ExecuteReader();
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            MediaFileInfo newMediaFile = MediaFileInfo.Load(reader);
                            // Rows are matched back to items by PIN; a PIN with no row leaves its
                            // item's file null.
                            PlaylistItem item = hashTable[newMediaFile.PIN] as PlaylistItem;
                            if(item != null)
                            {
                                item.mediaFile = newMediaFile;
                            }

                        }
                    }

                    reader.Close();

                }

                if (OnLoad != null)
                {
                    // Reports the start position as given and the number of visible items walked,
                    // not the end position.
                    OnLoad(this, start, loadCount);
                }
            }
            
        }

        /// <summary>
        /// Binary search for the position holding a given order number, in a list whose numbers
        /// fall from front to back: a smaller number at mid means the target lies further left.
        /// Example: numbers [9, 7, 4, 2] and 4. Mid 1 holds 7, so i becomes 2; mid 2 holds 4, and 2
        /// is returned. -1 means not found.
        /// </summary>
        private int GetIndexByOrderNumber(uint number)
        {           
            int i = 0;
            int j = MediaFiles.Count - 1;

            while (j >= i)
            {
                int mid = (i + j) / 2;
                if (MediaFiles[mid].Index < number)
                {
                    j = mid - 1;
                }
                else if (MediaFiles[mid].Index > number)
                {
                    i = mid + 1;
                }
                else
                {
                    return mid;
                }
            }
            return -1;
        }

        /// <summary>
        /// Moves the items holding the given order numbers next to the item whose file is
        /// mediaFileInfo, matched by reference. An order number that is not found maps to -1, which
        /// makes the other overload do nothing.
        /// </summary>
        public void UpdateIndex(List<uint> orderIndex, MediaFileInfo mediaFileInfo)
        {
            int[] IndexArray = new int[orderIndex.Count];
            int count;
            for(count = 0; count < orderIndex.Count; count++)
            {
                IndexArray[count] = GetIndexByOrderNumber(orderIndex[count]);
            }

            int target = 0;

            for (target = 0; target < MediaFiles.Count; target++)
            {
                if(MediaFiles[target].mediaFile == mediaFileInfo)
                {
                    break;
                }
            }

            // A file that is not in the list gives no target, and the items go to the tail.
            UpdateIndex(IndexArray, target < MediaFiles.Count ? target : -1);
        }

        /// <summary>
        /// Moves the items at the given positions together to the target, then gives the affected
        /// positions back the order numbers they held before. The numbers stay in place while the
        /// items under them change. items is sorted in place, so the caller's array is reordered.
        /// </summary>
        public void UpdateIndex(int[] items, int target)
        {
            int count;

            if (items == null)
            {
                return;
            }

            count = items.GetLength(0);

            if (count <= 0)
            {
                return;
            }

            // After sorting, items[0] and items[count-1] are the lowest and highest positions to
            // move, and minIndex and maxIndex bound the range whose contents change.
            Array.Sort(items);

            int maxIndex = items[(count-1)];
            int minIndex = items[0];

            if (maxIndex < 0 || minIndex < 0)
            {
                return;
            }

            int targetIndex = -1;

            // The items go after the target item if they all lie before it, and before it if they
            // all lie after it or if the target falls among them. targetIndex is where the first
            // moved item will sit once the items are taken out.
            if (target >= 0)
            {
                if(maxIndex < target)
                {
                    // Example: items [1, 2], target 5, giving targetIndex 4 and a range of 1 to 5.
                    // With the two items removed, the old item 5 sits at 3, so inserting at 4
                    // lands them right after it.
                    targetIndex = target - count + 1;
                    maxIndex = target;
                }
                else if (minIndex > target)
                {
                    // Example: items [4, 5], target 1. Both go in at 1, ahead of the old item 1,
                    // and the range becomes 1 to 5.
                    targetIndex = target;
                    minIndex = target;
                }
                else
                {
                    int i;
                    for(i = 0; items[i] < target; i++)
                    {
                    }

                    // i counts the moved items before the target, each of which shifts the target
                    // one place left after removal. Example: items [1, 4], target 3. i is 1 and
                    // targetIndex is 2, and the order a1, a2, a3, a4 becomes a2, a1, a4, a3.
                    targetIndex = target - i;
                }
            }
            else
            {
                // With no target, the items go to the tail. For example, 7 items with two to move
                // give targetIndex 5, and the range runs to the last position.
                maxIndex = MediaFiles.Count - 1;
                targetIndex = MediaFiles.Count - count;
            }
            
            // A range of one position has nothing to reorder.
            if(maxIndex == minIndex || targetIndex == -1)
            {
                return;
            }

            int orderIndex = 0;
            // The order numbers are read before any move, one per position from minIndex to
            // maxIndex.
            uint[] orderIndexArray = new uint[maxIndex - minIndex + 1];
            for(int i = minIndex; i <= maxIndex; i++)
            {
                orderIndexArray[orderIndex++] = GetOrderIndex(i);
            }

            List<PlaylistItem> tempPlaylistItemArray = new List<PlaylistItem>();
            // Removing from the highest position down keeps the lower positions valid. The copies
            // end up in reverse order, and inserting each at the same targetIndex restores their
            // original relative order.
            for(int i = count -1; i >= 0; i--)
            {
                tempPlaylistItemArray.Add(MediaFiles[items[i]]);
                MediaFiles.RemoveAt(items[i]);
            }

            foreach (PlaylistItem item in tempPlaylistItemArray)
            {
                MediaFiles.Insert(targetIndex, item);
            }

            // Listeners learn the changed range at once; the stored order numbers are rewritten
            // afterwards.
            if (OnUpdateOrder != null)
            {
                OnUpdateOrder(this, minIndex, maxIndex);
            }

            {

                // Writes the captured numbers back on a new thread inside one transaction, so
                // position minIndex again gets the first captured number, and so on. Each call
                // reaches whichever item occupies that position when the thread runs.
                Thread t = new Thread(() => {
                    SQLiteHelper sqlHelper = SQLiteHelper.GetInterface();
                    sqlHelper.BeginTransaction();
                    orderIndex = 0;
                    for (int i = minIndex; i <= maxIndex; i++)
                    {
                        SetOrderIndex(i, orderIndexArray[orderIndex++]);
                    }
                    sqlHelper.Commit();
                });
                t.Start();
            }
        }

        /// <summary>
        /// Sorts in place by a property of each item's file, named by field and read by reflection.
        /// Values compare by their string forms, so numbers order as text, for example "10" before
        /// "9". Exceptions, such as one for a property name that does not exist, are written to the
        /// console.
        /// </summary>
        private static void ListSort(List<PlaylistItem> infoList, string field, bool asc = true)
        {
            try
            {
                infoList.Sort((info1, info2) => {
                    Type dataType = info1.mediaFile.GetType();
                    PropertyInfo pi = dataType.GetProperty(field);
                    if (!asc)
                    {
                        return pi.GetValue(info2.mediaFile, null).ToString().CompareTo(
                          pi.GetValue(info1.mediaFile, null).ToString());
                    }
                    else
                    {
                        return pi.GetValue(info1.mediaFile, null).ToString().CompareTo(
                            pi.GetValue(info2.mediaFile, null).ToString());
                    }
                });

            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Returns the list for playback order and keeps it for GetNext and GetPrev. An empty field
        /// with asc returns _MediaFiles itself and clears the stored view, and an empty field with
        /// desc returns a reversed copy. Otherwise a copy is sorted by that property. Copies share
        /// the PlaylistItem objects, so later Filtered marks show in both, but later additions and
        /// removals do not appear in a copy.
        /// </summary>
        public List<PlaylistItem> OrderBy(string field, bool asc = true)
        {
            if (playlist != null)
            {
                playlist = null;
            }
            if (String.IsNullOrEmpty(field))
            {
                if (asc) return _MediaFiles;
                playlist = new List<PlaylistItem>(_MediaFiles);
                playlist.Reverse();
                return playlist;
            }
            playlist = new List<PlaylistItem>(_MediaFiles);
            // Items outside the loaded pages are read first, as MediaSeek does, so every one has a
            // file to compare.
            foreach (PlaylistItem item in playlist)
            {
                if (item.mediaFile == null)
                {
                    item.mediaFile = PlaylistManager.FindMediaFileByPIN(item.PIN, true);
                }
            }
            ListSort(playlist, field, asc);
            return playlist;
        }

        /// <summary>
        /// Finds the item by reference to its file in the full list, which holds the same item
        /// objects as any OrderBy copy.
        /// </summary>
        private PlaylistItem GetCurMedia(MediaFileInfo curMedia)
        {
            return _MediaFiles.Find((item) => { return item.mediaFile == curMedia; });
        }

        /// <summary>
        /// Steps from the current file by offset, then keeps moving one place at a time in that
        /// direction past hidden items, loading the file of the item it stops on. There is no wrap:
        /// stepping off either end gives null. With no current file, the walk starts at the first
        /// item going forward or at the last going back.
        /// </summary>
        private MediaFileInfo MediaSeek(MediaFileInfo curMedia, int offset)
        {
            List<PlaylistItem> infoList = _MediaFiles;
            if (playlist != null)
            {
                infoList = playlist;
            }

            int index;
            if (curMedia == null)
            {
                index = offset > 0 ? 0 : infoList.Count - 1;
            }
            else
            {
                PlaylistItem curItem = GetCurMedia(curMedia);
                if (curItem == null)
                {
                    return null;
                }
                index = infoList.IndexOf(curItem);
                // A current file that is not in the list, or a first step past either end, returns
                // null rather than clamping.
                if (index < 0 || index + offset >= infoList.Count || index + offset < 0)
                {
                    return null;
                }
                index = index + offset;
            }

            // Only the first step uses the size of offset; later steps move by one. Example: items
            // A, B (hidden) and C, with current A and offset 1. B is skipped and C is returned.
            int add = offset > 0 ? 1 : -1;
            while (index >= 0 && index < infoList.Count)
            {
                if (index >= 0 && !infoList[index].Filtered)
                {
                    if(infoList[index].mediaFile == null)
                    {
                        infoList[index].mediaFile = PlaylistManager.FindMediaFileByPIN(infoList[index].PIN, true);
                    }

                    return infoList[index].mediaFile;
                }
                index = index + add;
            }

            return null;
        }

        public MediaFileInfo GetNext(MediaFileInfo curMedia)
        {
            return MediaSeek(curMedia, 1);
        }

        public MediaFileInfo GetPrev(MediaFileInfo curMedia)
        {
            return MediaSeek(curMedia, -1);
        }

        /// <summary>
        /// The base versions below do nothing or return 0; SystemPlaylist and FavoritePlaylist give
        /// them meaning.
        /// </summary>
        public virtual uint GetOrderIndex(int index)
        {
            return 0;
        }

        public virtual void SetOrderIndex(int index, uint orderIndex)
        {

        }

        public virtual void Load(int start, int count)
        {

        }

        public virtual void SetFilter(string filter)
        {

        }

        public virtual uint GetInitOrderIndex(MediaFileInfo mediaFile)
        {
            return 0;
        }
    }


    /// <summary>
    /// Playlist over MediaFilesTable. The conditions string is appended to the base queries and
    /// used as a format string: its {0} receives the filter clause in SetFilter and an empty string
    /// elsewhere.
    /// </summary>
    public class SystemPlaylist : Playlist
    {
        protected string LoadString = "SELECT PIN, OrderIndex FROM MediaFilesTable ";
        protected string CountString = "SELECT COUNT(*) FROM MediaFilesTable ";

        private string QueryConditions;

        public SystemPlaylist(string name, string conditions): base(name)
        {
            QueryConditions = conditions;
        }

        /// <summary>
        /// Counts the rows matching the conditions, with no filter clause.
        /// </summary>
        public override int GetCount()
        {
           SQLiteHelper sqlHelper = SQLiteHelper.GetInterface();
           return sqlHelper.ExecuteScalar(string.Format(CountString + QueryConditions, ""));
        }

        public override void Remove(MediaFileInfo mediaFile)
        {
            base.Remove(mediaFile);
        }

       public override void SetFilter(string filter)
       {
            string condition = "";
            if(!string.IsNullOrWhiteSpace(filter))
            {
                // The text is escaped with SqliteInsertEscape and matched as a substring of Title,
                // Album or Artist; the clause starts with AND, so it extends the existing
                // conditions.
                condition = string.Format("AND ( [Title] LIKE '%{0}%' OR [Album] LIKE '%{0}%' OR [Artist] LIKE '%{0}%' ) ", SQLiteHelper.SqliteInsertEscape(filter));
            }
            
            string sql = string.Format(LoadString + QueryConditions, condition);
            // The query runs on a new thread, and OnFiltered is raised there when it finishes.
            Thread t = new Thread(() =>
            {
                SetFilter(sql, filter);
                return;
            });
            t.Start();
        }

        public override void Load(int start, int count)
        {
            // Each call starts its own thread. loadLock in the base Load makes concurrent calls
            // run one after another, and only the first reads the PIN list.
            Thread t = new Thread(() =>
            {
                string sql = string.Format(LoadString + QueryConditions, "");
                Load(sql, start, count);
                return;
            });
            t.Start();
        }

        /// <summary>
        /// The number comes from the item, filled from the OrderIndex column during Load or from
        /// GetInitOrderIndex on Add.
        /// </summary>
        public override uint GetOrderIndex(int index)
        {
            return MediaFiles[index].Index;
        }

        public override void SetOrderIndex(int index, uint orderIndex)
        {
            try
            {
                MediaFiles[index].Index = orderIndex;
                // An item outside the loaded pages has no file yet; it is read to store the number.
                if (MediaFiles[index].mediaFile == null)
                {
                    MediaFiles[index].mediaFile = PlaylistManager.FindMediaFileByPIN(MediaFiles[index].PIN, true);
                }
                // The number is set on both the item and its file object.
                MediaFiles[index].mediaFile.Index = orderIndex;
            }
            catch (System.Exception e)
            {
                Trace.WriteLine(e.Data.ToString());
            }
        }

        /// <summary>
        /// A newly added file keeps the order number it already carries.
        /// </summary>
        public override uint GetInitOrderIndex(MediaFileInfo mediaFile)
        {
            return mediaFile.Index;
        }
    }

    /// <summary>
    /// Playlist of favourites, read by joining MediaFilesTable with PlaylistItemTable; order
    /// numbers are read from and written to PlaylistItemTable. Before loading, it adjusts its
    /// cached count without a new query for each change.
    /// </summary>
    public class FavoritePlaylist : SystemPlaylist
    {
        public FavoritePlaylist(string name, string conditions): base(name, conditions)
        {
            // The joined tables are named here; how their rows are matched is left to the
            // conditions string.
            LoadString = "SELECT MediaFilesTable.PIN, PlaylistItemTable.OrderIndex FROM MediaFilesTable, PlaylistItemTable  ";
            CountString = "SELECT COUNT(*) FROM MediaFilesTable, PlaylistItemTable  ";
        }

        public override uint GetOrderIndex(int index)
        {
            return MediaFiles[index].Index;
        }

        public override void SetOrderIndex(int index, uint orderIndex)
        {
            try
            {
                MediaFiles[index].Index = orderIndex;
                // Writes the new number to the row for this PIN with ListID -1; the PIN is escaped
                // before it is placed in the SQL text.
                string sqlQuery = string.Format("UPDATE PlaylistItemTable SET [OrderIndex] = {0} WHERE [ListID] = -1 AND [FilePIN] == '{1}'", orderIndex, SQLiteHelper.SqliteInsertEscape(MediaFiles[index].PIN));
                SQLiteHelper sqlHelper = SQLiteHelper.GetInterface();
                sqlHelper.ExecuteNonQuery(sqlQuery);
            }
            catch(System.Exception e)
            {
                Trace.WriteLine(e.Data.ToString());
            }
        }

        public override uint GetInitOrderIndex(MediaFileInfo mediaFile)
        {
            // A new favourite takes PlaylistItemTableMaxIndex from PlaylistManager and is placed
            // at the head of the list by the base Add.
            return PlaylistManager.PlaylistItemTableMaxIndex;
        }

        public override PlaylistItem Add(MediaFileInfo mediaFile)
        {
            try
            {
                if (Inited)
                {
                    return base.Add(mediaFile);
                }
                else
                {
                    // Before Load, the cached count is adjusted locally instead of being read
                    // again. The caller has already stored the change, so a first read counts it.
                    if(_Count == -1)
                    {
                        _Count = GetCount();
                    }
                    else
                    {
                        _Count++;
                    }

                    SendCountChange();
                    return null;
                }
            }
            catch (System.Exception e)
            {
                Trace.WriteLine(e.Data.ToString(), this.ToString());
            }
            return null;
        }

        public override void Remove(string PIN)
        {
            if (Inited)
            {
                base.Remove(PIN);
            }
            else
            {
                // Before Load, the cached count is adjusted as in Add: read once, then counted
                // down.
                if (_Count == -1)
                {
                    _Count = GetCount();
                }
                else
                {
                    _Count--;
                }
                SendCountChange();
            }
        }

        /// <summary>
        /// Before loading, falls back to the PIN overload to adjust the count, so OnRemove is not
        /// raised.
        /// </summary>
        public override void Remove(MediaFileInfo mediaFile)
        {
            if (Inited)
            {
                base.Remove(mediaFile);
            }
            else
            {
                Remove(mediaFile.PIN);
            }
        }

    }
}
