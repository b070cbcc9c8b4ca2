/*
 * A process-wide single instance wraps one connection to a password-protected SQLite file that
 * holds playlists, their items, opened media files and per-file stream properties. Create makes a
 * new file, sets its password, builds the schema and records the interface version in SystemTable.
 * Open connects with the same password and reads that stored version back into DatabaseMajor and
 * DatabaseMinor. Callers pass SQL as strings to the Execute methods, which join the shared
 * transaction TX when BeginTransaction has started one. BeginTransaction takes a static mutex that
 * only Commit or Rollback release, so each must be paired with it on the same thread. The escape
 * helpers double single quotes for building string literals into that SQL.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Threading;
using System.Diagnostics;

using System.Data.SQLite;
using System.Drawing.Imaging;


namespace NewPlaylist
{
    public class SQLiteHelper
    {
        /// <summary>
        /// Zero-based column ordinals of MediaFilesTable as created below: for example, Title is 9
        /// and PIN is 12. They match a reader only when the query returns columns in table order,
        /// as select * does.
        /// </summary>
        public enum MediaFilesTableFieldIndex : int
        {
            ID = 0,
            FilePath,
            Source,
            Type ,
            WebUrl ,
            VideoInfoJson ,
            FormatID,
            Favorite ,
            Screenshot ,
            Title ,
            Album ,
            Artist ,
            PIN ,
            Duration ,
            FileSize ,
            OrderIndex ,
        }

        /// <summary>
        /// Each value is the zero-based position of a column in the StreamTable CREATE statement.
        /// Keep both in the same order.
        /// </summary>
        public enum StreamTableFieldIndex : int
        {
            ID = 0,
            FilePIN ,
            StreamID ,
            StreamIndex ,
            Type ,
            Bitrate ,
            Codec ,
            Language ,
            Description ,
            Width ,
            Height ,
            RateDen,
            RateNum ,
            Channel,
            Rate ,
            Encoding ,
        }

        /// <summary>
        /// Static and shared by every caller, it is held from BeginTransaction until Commit or
        /// Rollback. A Mutex belongs to the thread that acquired it, so releasing it from another
        /// thread throws.
        /// </summary>
        static Mutex mut = new Mutex();

        /// <summary>
        /// CreateTable writes this major and minor pair into SystemTable when a new file is made.
        /// </summary>
        private const int _InterfaceMajor = 1;
        private const int _InterfaceMinor = 25;
        /// <summary>
        /// Create applies it with ChangePassword after opening the new file without one; Open
        /// passes it in the connection string.
        /// </summary>
        private const string password = "<DATABASE_PASSWORD>";

        /// <summary>
        /// 数据库连接
        /// </summary>
        private SQLiteConnection _Connection = null;
        /// <summary>
        /// Null until Create or Open succeeds, and null again after Close.
        /// </summary>
        public SQLiteConnection Connection
        {
            get { return _Connection; }
        }

        /// <summary>
        /// 接口的主版本
        /// </summary>
        public int InterfaceMajor
        {
            get { return _InterfaceMajor; }
        }

        /// <summary>
        /// 接口的此版本
        /// </summary>
        public int InterfaceMinor
        {
            get { return _InterfaceMinor; }
        }

        /// <summary>
        /// 数据库的主版本
        /// </summary>
        public int DatabaseMajor
        {
            // -1 until Open reads a row from SystemTable; Create does not set it.
            get { return _DatabaseMajor; }
        }

        /// <summary>
        /// 数据库的次版本
        /// </summary>
        public int DatabaseMinor
        {
            get { return _DatabaseMinor; }
        }

        /// <summary>
        /// 数据库的主版本
        /// </summary>
        private int _DatabaseMajor = -1;

        /// <summary>
        /// 数据库的次版本
        /// </summary>
        private int _DatabaseMinor = -1;

        /// <summary>
        /// 创建数据表的指令
        /// </summary>
        private string[] CreateTableCommandText = new string[]
        {
            /*版本信息*/
            "CREATE TABLE \"SystemTable\" (\r\n" +
            "            \"Major\"  INTEGER NOT NULL,\r\n" +
            "            \"Minor\"  INTEGER NOT NULL);",

            /*用户列表*/
            "CREATE TABLE \"PlaylistTable\" (\r\n" +
            "             \"ID\"  INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,\r\n" +
            "             \"Name\"  TEXT NOT NULL);",

            /*用户列表项目*/
            "CREATE TABLE \"PlaylistItemTable\" (\r\n" +
            "            \"ID\"  INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,\r\n" +
            "            \"ListID\"  INTEGER NOT NULL,\r\n" +
            "            \"FilePIN\"  TEXT NOT NULL,\r\n" +
            "            \"OrderIndex\"  INTEGER NOT NULL);",
            
            "CREATE UNIQUE INDEX unique_index_list ON PlaylistItemTable (ListID, FilePIN);",

            /*打开过的文件列表*/
            "CREATE TABLE \"MediaFilesTable\" (\r\n" +
            "            \"ID\"  INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,     \r\n" +
            "            \"FilePath\"  TEXT NOT NULL,\r\n" +
            "            \"Source\"  TEXT,\r\n" +
            "            \"Type\"  INTEGER,\r\n" +
            "            \"WebUrl\"  TEXT,\r\n" +
            "            \"VideoInfoJson\"  TEXT,\r\n" +
            "            \"FormatID\"  TEXT,\r\n" +
            "            \"Favorite\" INTEGER DEFAULT 0,\r\n" +
            "            \"Screenshot\"  BLOB,\r\n" +
            "            \"Title\"  TEXT,\r\n" +
            "            \"Album\"  TEXT,\r\n" +
            "            \"Artist\"  TEXT,\r\n" +
            "            \"PIN\"  TEXT,\r\n" +
            "            \"Duration\" INTEGER,\r\n" +
            "            \"FileSize\"  DOUBLE,\r\n" +
            "            \"OrderIndex\"  INTEGER NOT NULL);",

            "CREATE UNIQUE INDEX unique_index_file ON MediaFilesTable (PIN);",
            /*媒体流属性表*/
            "CREATE TABLE \"StreamTable\" (\r\n" +
            "            \"ID\"  INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,\r\n" +
            "            \"FilePIN\"  TEXT,\r\n" +
            "            \"StreamID\" INTEGER NOT NULL,\r\n" +
            "            \"StreamIndex\" INTEGER NOT NULL,\r\n" +
            "            \"Type\"  INTEGER,\r\n" +
            "            \"Bitrate\" INTEGER,\r\n" +
            "            \"Codec\"  TEXT,\r\n" +
            "            \"Language\"  TEXT,\r\n" +
            "            \"Description\"  TEXT,\r\n" +
            "            \"Width\"  INTEGER,\r\n" +
            "            \"Height\"  INTEGER,\r\n" +
            "            \"RateDen\"  INTEGER,\r\n" +
            "            \"RateNum\"  INTEGER,\r\n" +
            "            \"Channel\" INTEGER,\r\n" +
            "            \"Rate\" INTEGER,\r\n" +
            "            \"Encoding\"  TEXT);"
        };

        /// <summary>
        /// 唯一的接口
        /// </summary>
        private static SQLiteHelper Interface = null;

        /// <summary>
        /// Private so that GetInterface is the only way to get an instance.
        /// </summary>
        private SQLiteHelper()
        {
        }

        /// <summary>
        /// Returns false without touching disk if a connection is already open or the path is
        /// blank.
        /// </summary>
        public bool Create(string path)
        {
            if (_Connection != null)
            {
                return false;
            }

            try
            {
                if (string.IsNullOrWhiteSpace(path))
                {
                    return false;
                }

                // The file is opened first with no password, since it has none yet, and is then
                // given one before any table exists.
                SQLiteConnection.CreateFile(path);

                /*创建数据库连接*/
                _Connection = new SQLiteConnection(GetConnectionString(path, string.Empty));
                _Connection.Open();
                /*修改数据库连接密码*/
                _Connection.ChangePassword(password);
                /*创建数据表*/
                CreateTable();
                return true;
            }
            catch(Exception ex)
            {
                // Dropping the connection lets Create or Open be tried again. The file made by
                // CreateFile stays on disk.
                if (_Connection != null)
                {
                    _Connection.Close();
                    _Connection = null;
                }
                Trace.WriteLine(ex.Data);
                return false;
            }
        }

        /// <summary>
        /// Checks that the file exists before checking for an open connection, and returns false in
        /// both cases.
        /// </summary>
        public bool Open(string path)
        {
            if (!System.IO.File.Exists(path))
            {
                return false;
            }
            if (_Connection != null)
            {
                return false;
            }

            try
            {
                /*创建数据库连接*/
                _Connection = new SQLiteConnection(GetConnectionString(path, password));
                _Connection.Open();
                /*获取数据库版本*/
                SQLiteCommand command = _Connection.CreateCommand();
                command.CommandText = "select * from SystemTable";
                SQLiteDataReader rd = command.ExecuteReader();
                // Only the first SystemTable row is read. With no row, the version fields keep
                // their previous values, which are -1 on a fresh instance.
                if (rd.HasRows)
                {
                    if (rd.Read())
                    {
                        _DatabaseMajor = Convert.ToInt32(rd["Major"]);
                        _DatabaseMinor = Convert.ToInt32(rd["Minor"]);
                    }
                }
                rd.Close();
                command.Dispose();
                return true;
            }
            catch (Exception ex)
            {
                // Any failure to connect or to read SystemTable ends here: the connection is
                // dropped and false returned.
                if (_Connection != null)
                {
                    _Connection.Close();
                    _Connection = null;
                }

                Trace.WriteLine(ex.Data);

                return false;
            }
        }

        /// <summary>
        /// Does nothing when no connection is open. It leaves TX and the mutex unchanged.
        /// </summary>
        public void Close()
        {
            if (_Connection == null)
            {
                return;
            }

            _Connection.Close();
            _Connection = null;
        }

        /// <summary>
        /// Lazily creates the single instance; later calls return the same object whatever its
        /// connection state.
        /// </summary>
        public static SQLiteHelper GetInterface()
        {
            if (Interface == null)
            {
                Interface = new SQLiteHelper();
            }
            return Interface;
        }

        /// <summary>
        /// 获取数据库连接字符串
        /// </summary>
        /// <param name="path">数据库文件路径</param>
        /// <param name="password">数据库连接密码</param>
        /// <returns></returns>
        private string GetConnectionString(string path, string password)
        {
            // A blank password leaves out the Password key, which is how Create opens its new,
            // still unencrypted file.
            if (string.IsNullOrWhiteSpace(password))
            {
                return "Data Source=" + path;
            }
            else
            {
                return "Data Source=" + path + ";Password=" + password;
            }
        }

        private void CreateTable()
        {
            try
            {
                SQLiteCommand cmd = _Connection.CreateCommand();
                // All CREATE statements and the version insert commit together, so a failure
                // leaves no partial schema.
                SQLiteTransaction tx = _Connection.BeginTransaction();
                cmd.Transaction = tx;
                foreach (string text in CreateTableCommandText)
                {
                    cmd.CommandText = text;
                    cmd.ExecuteNonQuery();
                }
                /*更新数据库版本*/
                cmd.CommandText = string.Format("INSERT INTO SystemTable(Major,Minor) VALUES ({0},{1})", _InterfaceMajor, _InterfaceMinor);
                cmd.ExecuteNonQuery();
                /*提交以上所有修改*/
                tx.Commit();
            }
            catch(Exception ex)
            {
                Trace.WriteLine(ex.Data);
                // Create's catch closes the connection, which rolls the tables back.
                throw;
            }
        }

        /// <summary>
        /// True between BeginTransaction and the matching Commit or Rollback.
        /// </summary>
        public bool Transaction
        {
            get { return TX != null; }
        }

        /// <summary>
        /// Blocks until no other thread holds a transaction, then starts one on the shared
        /// connection. It needs Create or Open to have succeeded first.
        /// </summary>
        public void BeginTransaction()
        {
            mut.WaitOne();
            TX = _Connection.BeginTransaction();
        }

        public bool Commit()
        {
            // On success TX is cleared and the mutex released. If Commit throws, Rollback disposes
            // TX and releases the mutex instead, and false is returned.
            try
            {
                if (TX != null)
                {
                    TX.Commit();
                }
                TX = null;
                mut.ReleaseMutex();
                return true;
            }
            catch(Exception ex)
            {
                Trace.WriteLine(ex.Data);

                Rollback();
                return false;
            }
        }

        /// <summary>
        /// Ends the transaction without keeping its changes, on the thread that called
        /// BeginTransaction: disposing TX rolls back what is still open.
        /// </summary>
        public void Rollback()
        {
            if (TX != null)
            {
                TX.Dispose();
            }
            TX = null;
            mut.ReleaseMutex();
        }

        private SQLiteTransaction TX = null;

        /// <summary>
        /// Inside a transaction, errors are not caught, so the caller sees the exception and can
        /// call Rollback. Outside one, they are logged and false is returned.
        /// </summary>
        public bool ExecuteNonQuery(string sql)
        {
            if (Transaction)
            {
                using SQLiteCommand cmd = _Connection.CreateCommand();
                cmd.Transaction = TX;
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
                return true;
            }
            else
            {
                try
                {
                    using SQLiteCommand cmd = _Connection.CreateCommand();
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                    return true;
                }
                catch(Exception ex)
                {
                    Trace.WriteLine(ex.Data);

                    return false;
                }
            }
        }

        /// <summary>
        /// Errors propagate in both branches. A null result, as when a query returns no rows,
        /// converts to 0; a value outside the int range throws OverflowException. For example,
        /// select count(*) on a three-row table gives the long 3, returned as 3.
        /// </summary>
        public int ExecuteScalar(string sql)
        {
            if (Transaction)
            {
                using SQLiteCommand cmd = _Connection.CreateCommand();
                cmd.Transaction = TX;
                cmd.CommandText = sql;
                object res = cmd.ExecuteScalar();
                return Convert.ToInt32(res);
            }
            else
            {
                using SQLiteCommand cmd = _Connection.CreateCommand();
                cmd.CommandText = sql;
                object res = cmd.ExecuteScalar();
                return Convert.ToInt32(res);
            }
        }

        /// <summary>
        /// Meant for a single INSERT; at most one parameter, such as a Screenshot BLOB, can be
        /// bound. Like ExecuteScalar, it lets errors propagate.
        /// </summary>
        public int ExecuteQueryAndGetID(string sql, SQLiteParameter parameter = null)
        {
            if (Transaction)
            {
                using SQLiteCommand cmd = _Connection.CreateCommand();
                cmd.Transaction = TX;
                // The appended statement runs on the same connection right after the insert and
                // supplies the value read back as the new row's ID.
                cmd.CommandText = sql + ";SELECT last_insert_rowid();";
                if (parameter != null)
                {
                    cmd.Parameters.Add(parameter);
                }
                object res = cmd.ExecuteScalar();
                return Convert.ToInt32(res);
            }
            else
            {
                using SQLiteCommand cmd = _Connection.CreateCommand();
                cmd.CommandText = sql + ";SELECT last_insert_rowid();";
                if (parameter != null)
                {
                    cmd.Parameters.Add(parameter);
                }
                object res = cmd.ExecuteScalar();
                return Convert.ToInt32(res);
            }
        }

        /// <summary>
        /// The command is not given TX. The caller owns the returned reader and must close it.
        /// </summary>
        public SQLiteDataReader ExecuteReader(string sql)
        {
            SQLiteCommand cmd = _Connection.CreateCommand();
            cmd.CommandText = sql;
            return cmd.ExecuteReader();
        }

        /// <summary>
        /// Null or whitespace-only input becomes an empty string, so "  " is stored as "".
        /// Otherwise each single quote is doubled: O'Neil becomes O''Neil, ready to be placed
        /// inside '...' in SQL.
        /// </summary>
        public static string SqliteInsertEscape(string str)
        {
            if(string.IsNullOrWhiteSpace(str))
            {
                return "";
            }
            string[,] escape = new string[,]
            {
                { "'", "''" }
            };

            str = str.Replace(escape[0, 0], escape[0, 1]);

            return str;
        }

        /// <summary>
        /// Unlike SqliteInsertEscape, it keeps whitespace-only input as it is and does not handle
        /// null: Replace on a null string throws NullReferenceException.
        /// </summary>
        public static string SqliteSelectEscape(string str)
        {
            string[,] escape = new string[,]
            {
                { "'", "''" }
            };

            str = str.Replace(escape[0, 0], escape[0, 1]);

            return str;
        }
    }
}
