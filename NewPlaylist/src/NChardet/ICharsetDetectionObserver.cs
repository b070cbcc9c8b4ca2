namespace NChardet
{
    /// <summary>
    /// Interface used by CharsetDetector to feed detected charset
    /// back to its caller.
    /// </summary>
    public interface ICharsetDetectionObserver
    {
        /// <summary>
        /// charset is the name of the encoding the detector reports back.
        /// </summary>
        void Notify(string charset);
    }
}
