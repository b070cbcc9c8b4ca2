/*
 * Keeps a user-created playlist in step with a SQLite database through the shared SQLiteHelper
 * instance. The playlist row lives in PlaylistTable and its entries live in PlaylistItemTable,
 * keyed by this playlist's ID and each file's PIN. For a new playlist, Create assigns ID from the
 * inserted row, and every later statement filters on that ID. Rename, SetFilter and Load return at
 * once and do their database work on a new thread, while the other members run on the caller's
 * thread.
 */
namespace NewPlaylist
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Data.SQLite;
    using System.Threading;
    using System.Diagnostics;
    
    public class UserPlaylist : Playlist
        {
            public delegate void OnRenameEventHandle(object sender, string newName);
            /// <summary>
            /// Raised from Rename on the caller's thread with the new name, before the database
            /// update starts.
            /// </summary>
            public event OnRenameEventHandle OnRename;

            public UserPlaylist(string name) : base(name) 
            {

            }
            public override int GetCount()
            {
                SQLiteHelper sql = SQLiteHelper.GetInterface();
                // Counts stored rows for this ID on every call, independent of what has been
                // loaded into memory.
                return  sql.ExecuteScalar(string.Format("SELECT COUNT(*) FROM PlaylistItemTable WHERE ListID = {0}", ID));
            }
            /// <summary>
            /// The in-memory name and the event change first; the database update runs later on its
            /// own thread, so the caller gets no result and failures only reach Trace.
            /// </summary>
            public void Rename(string name)
            {
                _Name = name;
                if (OnRename != null)
                    OnRename(this, name);
                System.Threading.Thread t = new Thread(new ThreadStart(() =>
                {
                    this.RenamePlaylistName();
                }));
                t.Start();
            }
            private void RenamePlaylistName()
            {
                try  
                {
                // The name is escaped because it sits inside quotes; ID is written as a bare
                // number.
                string cmdText = string.Format("UPDATE PlaylistTable SET [Name] = '{0}' WHERE [ID] = {1}",
                                              SQLiteHelper.SqliteInsertEscape(Name), ID);
                SQLiteHelper sql = SQLiteHelper.GetInterface();
                sql.ExecuteNonQuery(cmdText);
                }
                catch (Exception err)
                {
                    Trace.WriteLine(err.Data.ToString());
                }
            }
            /// <summary>
            /// Runs every single-item Insert inside one transaction so the rows commit together.
            /// Items that single Insert rejects are skipped without stopping the loop. The result
            /// is Commit's result; an exception that escapes rolls back and returns false.
            /// </summary>
            public bool Insert(List<PlaylistItem> playlistItems)
            {
                try
                {
                    SQLiteHelper sql = SQLiteHelper.GetInterface();
                    sql.BeginTransaction();
                    foreach (var item in playlistItems)
                    {
                        this.Insert(item);
                    }
                    return sql.Commit();
                }
                catch (Exception err)
                {
                    Trace.WriteLine(err.Data.ToString());
                    SQLiteHelper.GetInterface().Rollback();
                    return false;
                }
            }
            public bool Insert(PlaylistItem playlistItem)
            {
                if (playlistItem.mediaFile == null)
                {
                    return false;
                }
                // Only media files whose Source is exactly "local" (case-sensitive) are stored.
                if (String.Compare(playlistItem.mediaFile.Source, "local") != 0)
                {
                    return false;
                }
                try
                {
                    // INSERT OR IGNORE lets a row rejected by the table's constraints pass
                    // silently, and the method still returns true.
                    string cmdText = string.Format("INSERT OR IGNORE INTO PlaylistItemTable(ListID, FilePIN, OrderIndex) VALUES ({0}, '{1}', {2})",
                                                  ID, SQLiteHelper.SqliteInsertEscape(playlistItem.mediaFile.PIN), playlistItem.Index);
                    SQLiteHelper sql = SQLiteHelper.GetInterface();
                    sql.ExecuteNonQuery(cmdText);
                    return true;
                }
                catch (Exception err)
                {
                    Trace.WriteLine(err.Data.ToString());
                    return false;
                }
            }
            public override void SetFilter(string filter)
            {
                // Matches the filter as a substring of Title, Album or Artist by joining items to
                // MediaFilesTable on PIN, newest order index first.
                string sql = string.Format("SELECT FilePIN as PIN FROM PlaylistItemTable, MediaFilesTable WHERE ListID = {0} AND FilePIN == PIN  AND ( [Title] LIKE '%{1}%' OR [Album] LIKE '%{1}%' OR [Artist] LIKE '%{1}%' ) ORDER BY PlaylistItemTable.OrderIndex DESC",
                    ID, SQLiteHelper.SqliteInsertEscape(filter));
                System.Threading.Thread t = new Thread(new ThreadStart(() =>
                    {
                        // The query is built on the caller's thread and executed by the base
                        // SetFilter on the new thread.
                        this.SetFilter(sql, filter);
                    }));
                t.Start();
            }
            public override void Load(int start, int count)
            {
                // The query has no LIMIT; start and count are handed to the base Load along with
                // it.
                string sql = string.Format("SELECT FilePIN as PIN, OrderIndex FROM PlaylistItemTable WHERE ListID = {0} ORDER BY OrderIndex DESC", ID);
                System.Threading.Thread t = new Thread(new ThreadStart(() =>
                {
                    this.Load(sql, start, count);
                }));
                t.Start();
            }
            public bool Create()
            {
                try
                {
                    var cmdText = string.Format("INSERT INTO PlaylistTable(Name) VALUES ('{0}')", SQLiteHelper.SqliteInsertEscape(Name));
                    SQLiteHelper sql = SQLiteHelper.GetInterface();
                    // ID becomes the key of the inserted row; on failure ID is left unchanged and
                    // false is returned.
                    ID = sql.ExecuteQueryAndGetID(cmdText, null);
                    return true;
                }
                catch (Exception err)
                {
                    Trace.WriteLine(err.Data.ToString());
                    return false;
                }
            }
            public bool Delete()
            {
                try
                {
                    SQLiteHelper sql = SQLiteHelper.GetInterface();
                    // The playlist row and its item rows are removed in one transaction, so an
                    // exception rolls both back.
                    sql.BeginTransaction();
                    sql.ExecuteNonQuery(string.Format("delete from PlaylistTable where ID={0}", ID));
                    sql.ExecuteNonQuery(string.Format("delete from PlaylistItemTable where ListID={0}", ID));
                    sql.Commit();
                    return true;
                }
                catch (Exception err)
                {
                    Trace.WriteLine(err.Data.ToString());
                    SQLiteHelper.GetInterface().Rollback();
                    return false;
                }
            }
            public override uint GetOrderIndex(int index)
            {
                // index is a position in MediaFiles as loaded, not a stored order value.
                return MediaFiles[index].Index;
            }
            public override void SetOrderIndex(int index, uint orderIndex)
            {
                try
                {
                    // Memory is updated before the database. For example, setting position 2 to 7
                    // changes that entry to 7 and then updates the row for its PIN in this list.
                    MediaFiles[index].Index = orderIndex;
                    string cmdText = string.Format("UPDATE PlaylistItemTable SET [OrderIndex] = {0} WHERE [ListID] = {1} AND [FilePIN] == '{2}'",
                        orderIndex, ID, SQLiteHelper.SqliteInsertEscape(MediaFiles[index].PIN));
                    SQLiteHelper sql = SQLiteHelper.GetInterface();
                    sql.ExecuteNonQuery(cmdText);
                }
                catch(Exception err)
                {
                    Trace.WriteLine(err.Data.ToString());
                }
            }
            public override uint GetInitOrderIndex(MediaFileInfo mediaFile)
            {
                // Every new item gets the manager's current maximum index; mediaFile is not used.
                return PlaylistManager.PlaylistItemTableMaxIndex;
            }
        }
}
