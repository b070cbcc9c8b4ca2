namespace NChardet
{
    /// <summary>
    /// Interface of CharsetDetector
    /// </summary>
    public interface ICharsetDetector
    {
        /// <summary>
        /// To initialize CharsetDetector. Call once before calling this service.
        /// </summary>
        /// <param name="observer"></param>
        void Init(ICharsetDetectionObserver observer);

        /// <summary>
        /// Call this method repeatedly until either it returns PR_FALSE or
        /// observer reports back a detected charset
        /// <returns>if oDontFeedMe == PR_FALSE, always returns PR_True</returns>
        /// </summary>
        bool DoIt(byte[] aBuf, int aLen, bool oDontFeedMe);
        /// <summary>
        /// Tell CharsetDetector that the document has ended and observer is
        /// expected to report the final result. It is required to call this method.
        /// </summary>
        void Done();
    }
}
