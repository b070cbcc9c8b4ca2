using System;
using System.Linq;
using System.Net.Http;

namespace TelbeLor.youtube
{
    public static class CheckNewVersion
    {
        /// <summary>
        /// The identity of the file at url, asked with an HTTP HEAD: its Last-Modified date, else
        /// its ETag. Upgrade saves it as the installed version and downloads again only when it
        /// changes. Returns "" when the server can't be reached or names neither.
        /// </summary>
        public static string GetNewVersion(string url)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Head, url))
                using (HttpResponseMessage response = client.Send(request))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        return "";
                    }

                    if (response.Content.Headers.LastModified.HasValue)
                    {
                        return response.Content.Headers.LastModified.Value.ToString("R");
                    }

                    if (response.Headers.ETag != null)
                    {
                        return response.Headers.ETag.Tag;
                    }

                    return "";
                }
            }
            catch (Exception ex)
            {
                LogHelperNameSpace.LogHelper.WriteLog(string.Format("Check youtube version failed, {0}", ex.Message));
                return "";
            }
        }
    }
}
