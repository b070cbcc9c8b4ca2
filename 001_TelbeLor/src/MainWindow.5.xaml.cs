namespace TelbeLor {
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
