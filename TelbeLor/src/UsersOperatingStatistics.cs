/*
 * Reports app usage events to a Google tracker, using a tracking ID, user ID and app name that
 * Init stores in fields. Init should run before any event method, because Install and Open build a
 * new GoogleTracker from those fields on each call. Blank values are only logged and never
 * rejected, so events can still be sent with empty fields. Install and Open catch any exception
 * raised while tracking and log its message instead of passing it to the caller.
 */
using LogHelperNameSpace;
using System;

namespace TelbeLor
{
    /// <summary>
    /// 系统使用统计类
    /// </summary>
    public class UsersOperatingStatistics
    {

        string UserID = string.Empty;//用户ID

        string TrackingID = string.Empty;//tracking ID

        string AppName = string.Empty;//APP名称


        public void Init(string tid, string appName, string userID)
        {
            // When any value is null or whitespace, all three are logged together, but the method
            // does not stop and stores them anyway.
            if (tid == null || string.IsNullOrWhiteSpace(tid) || appName == null || string.IsNullOrWhiteSpace(appName) || userID == null || string.IsNullOrWhiteSpace(userID))
            {
                LogHelper.WriteLog(String.Format("tid = {0}  appName = {1}  userID = {2}", tid, appName, userID));
            }

            UserID = userID;
            TrackingID = tid;
            AppName = appName;
        }

        /// <summary>
        /// Checks only the stored fields and logs them if any is blank; it never throws, so the
        /// event that called it still goes ahead.
        /// </summary>
        private void Inited()
        {
            if (String.IsNullOrWhiteSpace(TrackingID ) || String.IsNullOrWhiteSpace(UserID) || String.IsNullOrWhiteSpace(AppName))
            {
                LogHelper.WriteLog(String.Format("TrackingID = {0}  UserID = {1}  AppName = {2}", TrackingID, UserID, AppName));
            }
        }

        /// <summary>
        /// 新安装APP
        /// </summary>
        /// <param name="version"> 版本 </param>
        public void Install(string version)
        {
            try
            {
                Inited();
                GoogleTracker tracker = new GoogleTracker(TrackingID, UserID);
                tracker.trackEvent(AppName, EventType.Install.ToString(), version, "0");
            }
            catch( Exception ex ) { LogHelper.WriteLog(string.Format("Google tracker install failed, {0}", ex.Message)); }
        }

        public void Upgrade(string version)
        {
        }

        public void YouTubeAnalyze( )
        {
        }

        public void AirPlay(AirPlayType type)
        {
        }

        public void LibraryClicked( )
        {
        }
        
        public void ConvertLocal( ConverterType type )
        {
        }

        public void ConvertYouTube( ConverterType type )
        {
        }

        public void DAU( )
        {
        }
        
        public void Play(PlayType type)
        {
        }

        /// <summary>
        /// open:文件形式统计
        /// </summary>
        /// <param name = "type"> 打开方式 </param>
        public void Open(OpenType type)
        {
            try
            {
                Inited();
                GoogleTracker tracker = new GoogleTracker(TrackingID, UserID);
                // The OpenType name from ToString fills the argument position where Install passes
                // its version.
                tracker.trackEvent(AppName, EventType.Open.ToString(), type.ToString(), "0");
            }
            catch (Exception ex) { LogHelper.WriteLog(string.Format("Google tracker open failed, {0}", ex.Message)); }
        }

        public void PlaybackFailed(string version )
        {
        }
    }
}
