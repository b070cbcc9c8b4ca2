namespace TelbeLor {
    /// <summary>
    /// What an AirPlay session carries; the name is reported to the statistics.
    /// </summary>
    public enum AirPlayType {
        video,
        audio,
        audiosender,
        videosender
    }

    /// <summary>
    /// Audio conversion targets. The names are parsed, ignoring case, from the strings "mp3"
    /// and "aac" passed by the convert menu.
    /// </summary>
    public enum ConverterType {
        mp3,
        aac
    }

    /// <summary>
    /// Interface languages; the values are SettingConfigXml.LanguageIndex.
    /// </summary>
    public enum Language {
        English = 0,
        Japanese = 1
    }

    /// <summary>
    /// Unset fields default to video, the zero member.
    /// </summary>
    public enum PlayType {
        video,
        audio
    }

    /// <summary>
    /// Unset fields default to auto, the zero member.
    /// </summary>
    public enum OpenType {
        auto,
        user
    }
}
