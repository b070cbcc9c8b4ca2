using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using UtfUnknown;

/// <summary>
/// Helpers shared by the player and the media library. In the global namespace, so both call it
/// unqualified.
/// </summary>
public static class General
{
    static General()
    {
        // Code pages such as GBK, Big5 and Shift-JIS, which CheckStringCode may decode with.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
    }

    /// <summary>
    /// The user's application-data folder plus TelbeLor, created if missing, ending with a
    /// separator.
    /// </summary>
    public static string GetConfigPath()
    {
        string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "TelbeLor") + Path.DirectorySeparatorChar;
        Directory.CreateDirectory(path);
        return path;
    }

    /// <summary>
    /// The program's folder, ending with a separator.
    /// </summary>
    public static string GetInstallPath()
    {
        string path = AppContext.BaseDirectory;
        if (!path.EndsWith(Path.DirectorySeparatorChar.ToString()))
        {
            path += Path.DirectorySeparatorChar;
        }
        return path;
    }

    /// <summary>
    /// The running program's name.
    /// </summary>
    public static string GetProductName()
    {
        return Assembly.GetEntryAssembly().GetName().Name;
    }

    /// <summary>
    /// The running program's version.
    /// </summary>
    public static Version GetVersion()
    {
        return Assembly.GetEntryAssembly().GetName().Version;
    }

    public static void GetVersion(ref int major, ref int minor, ref int build)
    {
        Version version = GetVersion();
        major = version.Major;
        minor = version.Minor;
        build = version.Build;
    }

    /// <summary>
    /// Video file extensions, lower-case, without the dot.
    /// </summary>
    public static string[] GetVideoMediaFileExtensions()
    {
        return new string[] { "mp4", "m4v", "mov", "mkv", "avi", "wmv", "asf", "flv", "f4v", "webm", "mpg", "mpeg", "vob", "ts", "m2ts", "mts", "3gp", "3g2", "rm", "rmvb", "ogv", "divx" };
    }

    /// <summary>
    /// Audio file extensions, lower-case, without the dot.
    /// </summary>
    public static string[] GetAudioMediaFileExtensions()
    {
        return new string[] { "mp3", "aac", "m4a", "wav", "wma", "flac", "ogg", "oga", "opus", "ape", "ac3", "amr", "mka", "aiff", "aif" };
    }

    /// <summary>
    /// MD5 of the UTF-8 text, as 32 lower-case hex digits.
    /// </summary>
    public static string GetMd5Hash(string input)
    {
        byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
        return Convert.ToHexStringLower(hash);
    }

    /// <summary>
    /// Null gives "". Text whose characters are all single bytes of Windows-1252 (as it reads
    /// when bytes in another charset were decoded with that code page) is turned back into its
    /// bytes and decoded again with the charset detected there. Other text comes back unchanged.
    /// </summary>
    public static string CheckStringCode(string text)
    {
        if (text == null)
        {
            return "";
        }

        Encoding ansi = Encoding.GetEncoding(1252, EncoderFallback.ExceptionFallback, DecoderFallback.ExceptionFallback);
        byte[] bytes;
        try
        {
            bytes = ansi.GetBytes(text);
        }
        catch (EncoderFallbackException)
        {
            // Characters outside the code page: the text was decoded correctly.
            return text;
        }

        DetectionDetail detected = CharsetDetector.DetectFromBytes(bytes).Detected;
        if (detected == null || detected.Encoding == null || detected.Encoding.CodePage == 1252 || detected.Encoding.CodePage == 28591 || detected.Encoding.CodePage == 20127)
        {
            return text;
        }

        return detected.Encoding.GetString(bytes);
    }
}
