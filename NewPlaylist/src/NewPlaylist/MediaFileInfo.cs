/*
 * Maps one library media file between memory and the SQLite database. Load builds an object from a
 * MediaFilesTable reader row plus that file's StreamTable rows, and Insert writes an object and
 * its streams out. Both go through SQLiteHelper's shared connection, mostly by way of the private
 * ExecuteScalar helper. Load asks PlaylistManager's cache by PIN first and registers each object
 * it builds there with AppendMediaFile, so later loads of that PIN return the same object.
 * Favorite and Index write through to the database only once ID is positive, which Insert sets
 * from last_insert_rowid; before then their values live in fields and go out with the insert.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace NewPlaylist
{
    /// <summary>
    /// One media file of the library: a MediaFilesTable row and its StreamTable rows. Objects are
    /// compared by reference, so one object per PIN is kept in PlaylistManager's cache.
    /// </summary>
    public class MediaFileInfo
    {
        /// <summary>
        /// Backing field of Path. Load fills it directly from the FilePath column, so a loaded
        /// object's PIN is the stored one rather than a fresh hash.
        /// </summary>
        private string _Path;
        /// <summary>
        /// The key that ties this file's rows together: MediaFilesTable.PIN, StreamTable.FilePIN
        /// and PlaylistItemTable.FilePIN all hold it, and every UPDATE and DELETE here selects by
        /// it rather than by ID.
        /// </summary>
        private string _PIN;
        /// <summary>
        /// Backing field of Favorite. Load writes it directly so that reading a row issues no
        /// UPDATE, and Insert stores it as the Favorite column.
        /// </summary>
        private int _Favorite;
        /// <summary>
        /// Backing field of Index, stored as the OrderIndex column. Load and InitOrderIndex set it
        /// without any SQL.
        /// </summary>
        private uint _Index;
        /// <summary>
        /// Held while Insert encodes Screenshot. ObjectLock returns this same object, so a caller
        /// that locks it keeps Insert from saving the image at the same time.
        /// </summary>
        private object _ObjectLock = new object();

        /// <summary>
        /// The MediaFilesTable row id; 0 while the row does not exist.
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// Setting the path also sets PIN, the MD5 of the lower-cased path, as FindMediaFile
        /// looks files up.
        /// </summary>
        public string Path
        {
            get { return _Path; }
            set
            {
                _Path = value;
                // Lower-casing makes paths that differ only in case share one PIN, so
                // "C:\Video\A.mp4" and "c:\video\a.mp4" find the same row. A null value throws
                // from ToLower.
                _PIN = General.GetMd5Hash(value.ToLower());
            }
        }

        public string PIN
        {
            get { return _PIN; }
        }

        /// <summary>
        /// "local", "mirror" or the name of the site the file was downloaded from.
        /// </summary>
        public string Source { get; set; }
        /// <summary>
        /// Load overwrites this default with the stored Type column cast to MediaFileType; a number
        /// with no named member is kept as it is.
        /// </summary>
        public MediaFileType Type { get; set; } = MediaFileType.Unknown;
        public string Url { get; set; }
        public string JsonInfo { get; set; }
        public string FormatID { get; set; }
        /// <summary>
        /// Insert stores it re-encoded as JPEG in the Screenshot column, or NULL when unset; Load
        /// decodes that blob back into an Image.
        /// </summary>
        public Image Screenshot { get; set; }
        public string Title { get; set; } = "";
        public string Album { get; set; } = "";
        public string Artist { get; set; } = "";
        /// <summary>
        /// Milliseconds.
        /// </summary>
        public long Duration { get; set; }
        public double FileSize { get; set; }
        /// <summary>
        /// Get-only lists that are filled by Add. Load appends in StreamIndex order, and Insert
        /// writes video streams, then audio, then subtitle.
        /// </summary>
        public List<VideoStream> VideoStreams { get; } = new List<VideoStream>();
        public List<AudioStream> AudioStreams { get; } = new List<AudioStream>();
        public List<SubtitleStream> SubtitleStreams { get; } = new List<SubtitleStream>();

        /// <summary>
        /// The element that shows this file; not stored.
        /// </summary>
        public object Viewer { get; set; }

        public object ObjectLock
        {
            get { return _ObjectLock; }
        }

        /// <summary>
        /// Once the row exists, setting it stores the Favorite column and adds (above zero) or
        /// deletes the favourites link row, ListID -1, that the favourites lists select.
        /// </summary>
        public int Favorite
        {
            get { return _Favorite; }
            set
            {
                _Favorite = value;
                // No row yet: the value stays in _Favorite and is written later by Insert's
                // @Favorite parameter.
                if (ID <= 0)
                {
                    return;
                }

                // ExecuteScalar is used only for its side effect here; the UPDATE yields no result
                // row, and the return value is not used.
                ExecuteScalar("UPDATE MediaFilesTable SET [Favorite] = @Favorite WHERE [PIN] = @PIN",
                    new SQLiteParameter("@Favorite", value), new SQLiteParameter("@PIN", _PIN));
                if (value > 0)
                {
                    // OR IGNORE lets SQLite skip the row instead of failing where the insert would
                    // break a uniqueness constraint. The OrderIndex is
                    // PlaylistManager.PlaylistItemTableMaxIndex as read at this moment.
                    ExecuteScalar("INSERT OR IGNORE INTO PlaylistItemTable(ListID, FilePIN, OrderIndex) VALUES (-1, @PIN, @OrderIndex)",
                        new SQLiteParameter("@PIN", _PIN), new SQLiteParameter("@OrderIndex", PlaylistManager.PlaylistItemTableMaxIndex));
                }
                else
                {
                    // Zero or any negative value removes the favourites link; rows of other lists
                    // that hold the same PIN are untouched.
                    ExecuteScalar("DELETE FROM PlaylistItemTable WHERE [ListID] = -1 AND [FilePIN] = @PIN",
                        new SQLiteParameter("@PIN", _PIN));
                }
            }
        }

        /// <summary>
        /// The OrderIndex. Once the row exists, setting it stores the column.
        /// </summary>
        public uint Index
        {
            get { return _Index; }
            set
            {
                _Index = value;
                // Same rule as Favorite: without a row, Insert's @OrderIndex carries the value
                // later.
                if (ID <= 0)
                {
                    return;
                }

                ExecuteScalar("UPDATE MediaFilesTable SET [OrderIndex] = @OrderIndex WHERE [PIN] = @PIN",
                    new SQLiteParameter("@OrderIndex", value), new SQLiteParameter("@PIN", _PIN));
            }
        }

        /// <summary>
        /// Sets the OrderIndex without writing it, before the row exists.
        /// </summary>
        public void InitOrderIndex(uint index)
        {
            // Writes no SQL even when ID is positive, so the stored OrderIndex keeps its old value
            // until Index is set or the object is inserted.
            _Index = index;
        }

        private static object ExecuteScalar(string sql, params SQLiteParameter[] parameters)
        {
            // Each call builds a new command on SQLiteHelper's single connection. ExecuteScalar
            // returns the first column of the first result row, or null when the statement yields
            // none.
            SQLiteCommand cmd = SQLiteHelper.GetInterface().Connection.CreateCommand();
            cmd.CommandText = sql;
            cmd.Parameters.AddRange(parameters);
            return cmd.ExecuteScalar();
        }

        /// <summary>
        /// Reads the MediaFilesTable row under the reader, by MediaFilesTableFieldIndex ordinals,
        /// and its StreamTable rows. The object already cached for that PIN is handed back
        /// instead, so each file stays one object; a new one is added to the cache.
        /// </summary>
        public static MediaFileInfo Load(SQLiteDataReader reader)
        {
            // The PIN is read first so the cache can be checked before any other column is
            // converted.
            string pin = GetString(reader, SQLiteHelper.MediaFilesTableFieldIndex.PIN);
            MediaFileInfo mediaFile = PlaylistManager.FindMediaFileByPIN(pin, false);
            if (mediaFile != null)
            {
                // A cached object is returned as it is. This row's columns are not applied to it,
                // so its in-memory values win over what the database holds.
                return mediaFile;
            }

            mediaFile = new MediaFileInfo();
            // ID is set before the fields below, so those are written to backing fields rather
            // than through the Favorite and Index setters, which would otherwise issue UPDATEs
            // while the row is being read.
            mediaFile.ID = (int)GetNumber(reader, SQLiteHelper.MediaFilesTableFieldIndex.ID);
            // _Path and _PIN are set directly, because going through Path would re-hash the stored
            // path and could replace the stored PIN.
            mediaFile._Path = GetString(reader, SQLiteHelper.MediaFilesTableFieldIndex.FilePath);
            mediaFile._PIN = pin;
            mediaFile.Source = GetString(reader, SQLiteHelper.MediaFilesTableFieldIndex.Source);
            mediaFile.Type = (MediaFileType)GetNumber(reader, SQLiteHelper.MediaFilesTableFieldIndex.Type);
            mediaFile.Url = GetString(reader, SQLiteHelper.MediaFilesTableFieldIndex.WebUrl);
            mediaFile.JsonInfo = GetString(reader, SQLiteHelper.MediaFilesTableFieldIndex.VideoInfoJson);
            mediaFile.FormatID = GetString(reader, SQLiteHelper.MediaFilesTableFieldIndex.FormatID);
            mediaFile._Favorite = (int)GetNumber(reader, SQLiteHelper.MediaFilesTableFieldIndex.Favorite);
            // The NULL check is needed because GetValue returns DBNull for an empty column, and
            // DBNull cannot be cast to byte[].
            int screenshot = (int)SQLiteHelper.MediaFilesTableFieldIndex.Screenshot;
            if (!reader.IsDBNull(screenshot))
            {
                // The MemoryStream is not disposed, because GDI+ needs the stream behind an Image
                // made by FromStream to stay open while the Image is in use.
                mediaFile.Screenshot = Image.FromStream(new MemoryStream((byte[])reader.GetValue(screenshot)));
            }
            mediaFile.Title = GetString(reader, SQLiteHelper.MediaFilesTableFieldIndex.Title);
            mediaFile.Album = GetString(reader, SQLiteHelper.MediaFilesTableFieldIndex.Album);
            mediaFile.Artist = GetString(reader, SQLiteHelper.MediaFilesTableFieldIndex.Artist);
            mediaFile.Duration = GetNumber(reader, SQLiteHelper.MediaFilesTableFieldIndex.Duration);
            int fileSize = (int)SQLiteHelper.MediaFilesTableFieldIndex.FileSize;
            // GetNumber is not used here because it would round the value to a long; a stored
            // 1048576.5 stays 1048576.5.
            mediaFile.FileSize = reader.IsDBNull(fileSize) ? 0 : Convert.ToDouble(reader.GetValue(fileSize));
            // OrderIndex arrives as a long from GetNumber and is narrowed to uint.
            mediaFile._Index = (uint)GetNumber(reader, SQLiteHelper.MediaFilesTableFieldIndex.OrderIndex);

            SQLiteCommand cmd = SQLiteHelper.GetInterface().Connection.CreateCommand();
            // Ordering by StreamIndex keeps each of the three lists in the file's stream order,
            // whatever order the rows were inserted in.
            cmd.CommandText = "SELECT * FROM StreamTable WHERE FilePIN = @PIN ORDER BY StreamIndex";
            cmd.Parameters.AddWithValue("@PIN", pin);
            SQLiteDataReader streamReader = cmd.ExecuteReader();
            while (streamReader.Read())
            {
                MediaStream stream;
                // The stored Type picks the subclass. Any value other than Video or Audio,
                // including unknown numbers, is read as a subtitle stream.
                MediaStreamType type = (MediaStreamType)GetNumber(streamReader, SQLiteHelper.StreamTableFieldIndex.Type);
                if (type == MediaStreamType.Video)
                {
                    VideoStream videoStream = new VideoStream();
                    videoStream.Width = (uint)GetNumber(streamReader, SQLiteHelper.StreamTableFieldIndex.Width);
                    videoStream.Height = (uint)GetNumber(streamReader, SQLiteHelper.StreamTableFieldIndex.Height);
                    // The stored RateDen and RateNum columns map to Frame_rate_den and
                    // Frame_rate_num, the same pairing Insert writes.
                    videoStream.Frame_rate_den = (uint)GetNumber(streamReader, SQLiteHelper.StreamTableFieldIndex.RateDen);
                    videoStream.Frame_rate_num = (uint)GetNumber(streamReader, SQLiteHelper.StreamTableFieldIndex.RateNum);
                    mediaFile.VideoStreams.Add(videoStream);
                    stream = videoStream;
                }
                else if (type == MediaStreamType.Audio)
                {
                    AudioStream audioStream = new AudioStream();
                    audioStream.Channel = (uint)GetNumber(streamReader, SQLiteHelper.StreamTableFieldIndex.Channel);
                    audioStream.Rate = (uint)GetNumber(streamReader, SQLiteHelper.StreamTableFieldIndex.Rate);
                    mediaFile.AudioStreams.Add(audioStream);
                    stream = audioStream;
                }
                else
                {
                    SubtitleStream subtitleStream = new SubtitleStream();
                    subtitleStream.Encoding = GetString(streamReader, SQLiteHelper.StreamTableFieldIndex.Encoding);
                    mediaFile.SubtitleStreams.Add(subtitleStream);
                    stream = subtitleStream;
                }
                // The columns common to all stream types are set last, through the base reference,
                // whichever subclass was made.
                stream.ID = (int)GetNumber(streamReader, SQLiteHelper.StreamTableFieldIndex.StreamID);
                stream.Index = (uint)GetNumber(streamReader, SQLiteHelper.StreamTableFieldIndex.StreamIndex);
                stream.Bitrate = (uint)GetNumber(streamReader, SQLiteHelper.StreamTableFieldIndex.Bitrate);
                stream.Codec = GetString(streamReader, SQLiteHelper.StreamTableFieldIndex.Codec);
                stream.Language = GetString(streamReader, SQLiteHelper.StreamTableFieldIndex.Language);
                stream.Description = GetString(streamReader, SQLiteHelper.StreamTableFieldIndex.Description);
            }
            // Closes only the stream reader; the reader passed in by the caller is left open.
            streamReader.Close();

            // Registering the new object makes a later Load of the same PIN take the cached branch
            // above.
            PlaylistManager.AppendMediaFile(mediaFile);
            return mediaFile;
        }

        /// <summary>
        /// NULL reads as "".
        /// </summary>
        private static string GetString(SQLiteDataReader reader, Enum field)
        {
            // The enum member's numeric value is used as the column ordinal. The
            // MediaFilesTableFieldIndex and StreamTableFieldIndex members must therefore follow
            // the column order of the rows read here.
            return Convert.ToString(reader.GetValue(Convert.ToInt32(field)));
        }

        /// <summary>
        /// NULL reads as 0.
        /// </summary>
        private static long GetNumber(SQLiteDataReader reader, Enum field)
        {
            int ordinal = Convert.ToInt32(field);
            // Example: a NULL Duration column gives 0, and a whole number that SQLite returns as
            // Int64 passes through Convert.ToInt64 unchanged.
            return reader.IsDBNull(ordinal) ? 0 : Convert.ToInt64(reader.GetValue(ordinal));
        }

        /// <summary>
        /// Writes the row, with the screenshot, and its streams. A PIN that is already stored is
        /// left as it is. With transaction true it runs in a transaction of its own; otherwise
        /// inside the caller's.
        /// </summary>
        public bool Insert(bool transaction)
        {
            // Used only to begin and commit the optional transaction; the statements themselves go
            // through ExecuteScalar.
            SQLiteHelper sql = SQLiteHelper.GetInterface();
            bool success = true;

            if (transaction)
            {
                sql.BeginTransaction();
            }

            try
            {
                // If the PIN is already stored, the call returns false without writing anything,
                // and ID is not filled in from the existing row.
                if (Convert.ToInt32(ExecuteScalar("SELECT COUNT(*) FROM MediaFilesTable WHERE PIN = @PIN", new SQLiteParameter("@PIN", _PIN))) > 0)
                {
                    success = false;
                }
                else
                {
                    // DBNull.Value makes the Screenshot column NULL when there is no image, which
                    // Load's IsDBNull check expects.
                    object screenshot = DBNull.Value;
                    if (Screenshot != null)
                    {
                        // Saving reads the Image, so it runs under ObjectLock to exclude other
                        // holders of that lock while the image is encoded.
                        lock (_ObjectLock)
                        {
                            MemoryStream stream = new MemoryStream();
                            // Whatever format the image came in, it is stored as JPEG; Load reads
                            // it back with Image.FromStream.
                            Screenshot.Save(stream, ImageFormat.Jpeg);
                            screenshot = stream.ToArray();
                        }
                    }

                    // Two statements run in one command. The only result row comes from the
                    // SELECT, so ExecuteScalar returns the new row's rowid, which becomes ID. From
                    // here on the Favorite and Index setters write through to the row.
                    ID = Convert.ToInt32(ExecuteScalar(
                        "INSERT INTO MediaFilesTable(FilePath, Source, Type, WebUrl, VideoInfoJson, FormatID, Favorite, Screenshot, Title, Album, Artist, PIN, Duration, FileSize, OrderIndex) " +
                        "VALUES (@FilePath, @Source, @Type, @WebUrl, @VideoInfoJson, @FormatID, @Favorite, @Screenshot, @Title, @Album, @Artist, @PIN, @Duration, @FileSize, @OrderIndex);" +
                        "SELECT last_insert_rowid();",
                        new SQLiteParameter("@FilePath", _Path), new SQLiteParameter("@Source", Source ?? ""), new SQLiteParameter("@Type", (int)Type),
                        new SQLiteParameter("@WebUrl", Url), new SQLiteParameter("@VideoInfoJson", JsonInfo), new SQLiteParameter("@FormatID", FormatID),
                        new SQLiteParameter("@Favorite", _Favorite), new SQLiteParameter("@Screenshot", screenshot), new SQLiteParameter("@Title", Title),
                        new SQLiteParameter("@Album", Album), new SQLiteParameter("@Artist", Artist), new SQLiteParameter("@PIN", _PIN),
                        new SQLiteParameter("@Duration", Duration), new SQLiteParameter("@FileSize", FileSize), new SQLiteParameter("@OrderIndex", _Index)));

                    // The Type column is written from stream.Type, which lets Load sort each row
                    // back into the right list.
                    List<MediaStream> streams = new List<MediaStream>();
                    streams.AddRange(VideoStreams);
                    streams.AddRange(AudioStreams);
                    streams.AddRange(SubtitleStreams);
                    foreach (MediaStream stream in streams)
                    {
                        // Exactly one of these casts succeeds for each stream. The columns of the
                        // other two kinds get 0, or NULL for Encoding.
                        VideoStream video = stream as VideoStream;
                        AudioStream audio = stream as AudioStream;
                        SubtitleStream subtitle = stream as SubtitleStream;
                        ExecuteScalar(
                            "INSERT INTO StreamTable(FilePIN, StreamID, StreamIndex, Type, Bitrate, Codec, Language, Description, Width, Height, RateDen, RateNum, Channel, Rate, Encoding) " +
                            "VALUES (@FilePIN, @StreamID, @StreamIndex, @Type, @Bitrate, @Codec, @Language, @Description, @Width, @Height, @RateDen, @RateNum, @Channel, @Rate, @Encoding)",
                            new SQLiteParameter("@FilePIN", _PIN), new SQLiteParameter("@StreamID", stream.ID), new SQLiteParameter("@StreamIndex", stream.Index),
                            new SQLiteParameter("@Type", (int)stream.Type), new SQLiteParameter("@Bitrate", stream.Bitrate), new SQLiteParameter("@Codec", stream.Codec),
                            new SQLiteParameter("@Language", stream.Language), new SQLiteParameter("@Description", stream.Description),
                            new SQLiteParameter("@Width", video == null ? 0 : video.Width), new SQLiteParameter("@Height", video == null ? 0 : video.Height),
                            new SQLiteParameter("@RateDen", video == null ? 0 : video.Frame_rate_den), new SQLiteParameter("@RateNum", video == null ? 0 : video.Frame_rate_num),
                            new SQLiteParameter("@Channel", audio == null ? 0 : audio.Channel), new SQLiteParameter("@Rate", audio == null ? 0 : audio.Rate),
                            new SQLiteParameter("@Encoding", subtitle == null ? null : subtitle.Encoding));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged through Trace and turns the result to false. Statements
                // that already ran are not undone here, and with transaction true the Commit below
                // still runs.
                Trace.WriteLine(ex.ToString(), "MediaFileInfo.Insert");
                success = false;
            }

            if (transaction)
            {
                // Commit runs on success and on failure alike, closing the transaction begun
                // above.
                sql.Commit();
            }
            return success;
        }
    }
}
