using System;
using System.Data.SQLite;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace NewPlaylist
{
    /// <summary>
    /// System.Data.SQLite binds its native calls to "e_sqlite3". The codec-capable SQLite, which
    /// Password= and ChangePassword need, ships as "sqlite3mc", so the name is mapped once, when
    /// this library is first used.
    /// </summary>
    internal static class SQLiteNative
    {
        [ModuleInitializer]
        internal static void Init()
        {
            NativeLibrary.SetDllImportResolver(typeof(SQLiteConnection).Assembly, Resolve);
        }

        private static IntPtr Resolve(string libraryName, Assembly assembly, DllImportSearchPath? searchPath)
        {
            if (libraryName == "e_sqlite3")
            {
                return NativeLibrary.Load("sqlite3mc", assembly, searchPath);
            }
            return IntPtr.Zero;
        }
    }
}
