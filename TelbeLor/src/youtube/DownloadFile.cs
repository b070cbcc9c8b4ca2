/*
 * Downloads one HTTP resource into a local file. StartDownloadFile runs the static Download
 * routine on a new thread, and StartDownloadFileSync runs it on the caller's thread; both pass
 * this instance as the argument. Download creates the target file and requests the URL. It copies
 * the body in 10 KB chunks, updating DownloadSize and raising the progress event after each chunk.
 * Between chunks it checks UserStopFlag, which lets Stop end the loop and then Join the thread.
 * The outcome is reported through DownloadFinishEvent or DownloadErrorEvent, raised on whichever
 * thread ran Download; the synchronous path hooks its own handlers to those events to turn them
 * into its returned bool.
 */
using System;
using System.Linq;
using System.Net;
using System.IO;
using System.Threading;
namespace TelbeLor.youtube
{
    /// <summary>
    /// 下载文件类，可以下载任何类型的文件，带进度条
    /// 调用StartDownloadFile函数进行下载，调用Stop停止下载
    /// 下载进度使用注册事件，DownloadProgressEvent，下载任何通知不通知到同步上下文
    /// 因此界面使用需要处理跨线程的情况，状态使用DownloadFinishEvent通知，UI线程使用
    /// Dispatcher转调接收函数；下载出错DownloadErrorEvent，不显示模式对话框提示
    /// </summary>
    public class DownloadFile
    {
        //是否需要停止下载
        private bool UserStopFlag;
        //下载文件大小
        private long FileSize;
        //已经下载数量
        private long DownloadSize;
        //需要下载文件的名称全路径
        private string FileName;
        //下载对应连接
        private string URL;

        /// <summary>
        /// 增加或者取消注册下载进度事件.
        /// </summary>
        public event DownloadProgressEventHandler DownloadProgressEvent;
        /// <summary>
        /// 下载进度事件参数类
        /// </summary>
        public class DownloadProgressEventArgs : EventArgs
        {
            /// <summary>
            /// 构造事件参数对象
            /// </summary>
            /// <param name="filesize">文件大小</param>
            /// <param name="downloadsize">已经下载的部分</param>
            public DownloadProgressEventArgs(long filesize, long downloadsize)
            {
                this.FileSize=filesize;
                this.DownloadSize=downloadsize;
            }
            /// <summary>
            /// 待下载的文件大小
            /// </summary>
            public readonly long FileSize;
            /// <summary>
            /// 已经下载完成的部分
            /// </summary>
            public readonly long DownloadSize;
        }
        /// <summary>
        /// 下载进度事件处理函数
        /// </summary>
        /// <param name="sender">事件源对象</param>
        /// <param name="e">事件类型</param>
        public delegate void DownloadProgressEventHandler(object sender, DownloadProgressEventArgs e);

        /// <summary>
        /// 增加或者取消下载完成事件
        /// </summary>
        public event EventHandler DownloadFinishEvent;
        /// <summary>
        /// 增加或者取消下载出错事件
        /// </summary>
        public event EventHandler DownloadErrorEvent;
        //下线程处理过程
        private static void Download(object ParObject)
        {
            //下载功能线程处理函数
            DownloadFile thisDownloadFile=ParObject as DownloadFile;
            // An empty or null URL ends the run here with the error event, before any file is
            // opened or created.
            if(null==thisDownloadFile
                ||string.IsNullOrEmpty(thisDownloadFile.URL))
            {
                if(null!=thisDownloadFile.DownloadErrorEvent)
                    thisDownloadFile.DownloadErrorEvent(ParObject, new EventArgs() );
                return;
            }
            FileStream fs = null;
            try
            {
                // FileMode.Create truncates any existing file at this path, so a failed or stopped
                // run leaves a partial or empty file instead of the earlier contents.
                fs = new FileStream(thisDownloadFile.FileName, FileMode.Create);
                HttpWebRequest netrequest = (HttpWebRequest)WebRequest.Create(thisDownloadFile.URL);
                HttpWebResponse netresponse = (HttpWebResponse)netrequest.GetResponse();
                // GetResponse throws for error statuses, and the catch below turns that into the
                // error event; this branch reports any other status that is not 200 the same way.
                if((HttpStatusCode.OK==netresponse.StatusCode))
                {
                    thisDownloadFile.FileSize = netresponse.ContentLength;
                }
                else
                {
                    fs.Close();
                    if(null!=thisDownloadFile.DownloadErrorEvent)
                    {
                        thisDownloadFile.DownloadErrorEvent(ParObject, new EventArgs() );
                    }
                    return;
                }
               

                Stream respStream = netresponse.GetResponseStream();
                byte[] databuffer = new byte[1024*10];
                int readlen = 0;
                // The first read happens before the loop so that the loop condition can test the
                // byte count; a count of zero means the stream has ended.
                readlen = respStream.Read(databuffer, 0, 1024 * 10);
                thisDownloadFile.DownloadSize = 0;
                while (readlen > 0)
                {
                    // Stopping exits without writing the chunk just read, then still closes both
                    // streams and raises DownloadFinishEvent rather than the error event.
                    if(thisDownloadFile.GetUserStopFlag())
                    {
                        break;
                    }
                    fs.Write(databuffer, 0, readlen);
                    thisDownloadFile.DownloadSize += readlen;
                    if(null != thisDownloadFile.DownloadProgressEvent)
                    {
                        DownloadProgressEventArgs newArgs = new DownloadProgressEventArgs(thisDownloadFile.FileSize, thisDownloadFile.DownloadSize);
                        // Raised synchronously on the downloading thread after each write, so a
                        // slow handler slows the download itself.
                        thisDownloadFile.DownloadProgressEvent(thisDownloadFile, newArgs);
                    }
                    readlen = respStream.Read(databuffer, 0, 1024 * 10);
                }
                fs.Close();
                respStream.Close();
                if(null!=thisDownloadFile.DownloadFinishEvent)
                    thisDownloadFile.DownloadFinishEvent(thisDownloadFile, new EventArgs());
            }
            catch (Exception)
            {
                // fs is still null here if the FileStream constructor was what threw.
                if(null!=fs)
                    fs.Close();
                if(null!=thisDownloadFile.DownloadErrorEvent)
                    thisDownloadFile.DownloadErrorEvent(thisDownloadFile, new EventArgs());
            }
        }
        /// <summary>
        /// 关闭正在下载的文件，并且等待下载线程结束
        /// </summary>
        public void Stop()
        {
            // Does nothing when no thread was started or it has already ended. Otherwise it blocks
            // the caller until the current Read returns and the loop sees the flag.
            if(null!=myThread)
            {
                if(myThread.IsAlive)
                {
                    UserStopFlag=true;
                    myThread.Join();
                    myThread=null;
                }
            }
        }
        /// <summary>
        /// 得到待要下载文件的连接
        /// </summary>
        /// <returns></returns>
        public string GetUrl()
        {
            return this.URL;
        }
        /// <summary>
        /// 得到待要下载文件的名称，包含文件路径
        /// </summary>
        /// <returns></returns>
        public string GetFileName()
        {
            return this.FileName;
        }
        /// <summary>
        /// 内部使用，得到是否需要中断线程
        /// </summary>
        /// <returns></returns>
        public bool GetUserStopFlag()
        {
            return this.UserStopFlag;
        }
        private Thread myThread;
        /// <summary>
        /// 开始下载文件，开辟专门的线程下载，调用后立刻返回
        /// </summary>
        /// <param name="strFileName">保存文件的名称</param>
        /// <param name="url">要下载文件的连接</param>
        public void StartDownloadFile(string strFileName, string url)
        {
            // The worker reads FileName and URL from this instance, so both must be set before the
            // thread starts.
            FileName=strFileName;
            URL=url;
            UserStopFlag=false;
            //使用线程实现
            ParameterizedThreadStart pts = new ParameterizedThreadStart(Download);
            myThread = new Thread(pts);
            // The thread argument is this instance, which Download casts back to DownloadFile.
            myThread.Start(this);
        }

        /// <summary>
        /// Runs Download on the calling thread and returns finish as left by whichever event it
        /// raised. Each call adds both private handlers again; every copy writes the same value, so
        /// repeated calls still return the latest outcome. A stopped run counts as success because
        /// it raises the finish event.
        /// </summary>
        public bool StartDownloadFileSync(string strFileName, string url)
        {
            FileName=strFileName;
            URL=url;
            DownloadErrorEvent +=this.DownloadFile_DownloadErrorEvent;
            DownloadFinishEvent+=this.DownloadFile_DownloadFinishEvent;
            Download(this);
            return this.finish;
        }

        private void DownloadFile_DownloadFinishEvent(object sender, EventArgs e)
        {
            finish = true;
        }

        private void DownloadFile_DownloadErrorEvent(object sender, EventArgs e)
        {
            finish = false;
        }
        /// <summary>
        /// Holds only the outcome of the most recent synchronous run, because each later run
        /// overwrites it.
        /// </summary>
        private volatile bool finish = false;
    }
}
