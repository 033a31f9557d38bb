using System;
using Logger;
using System.Net;

namespace CalvaTro.Services
{
    /// <summary>
    /// Allows remote calls to the server to retrieve the build data for the registered product codes and languages.
    /// </summary>
    public class CheckForUpdatesService
    {
        /// <summary>
        /// A buildNumber of 0 always comes with a non-null error.
        /// </summary>
        public delegate void BuildDataDelegate(int buildNumber, Exception error);

        public event BuildDataDelegate BuildData;

        string productId;

        /// <summary>
        /// Calls the registered remote URL to retrieve the build data for the product and language referenced.
        /// Note that result is delivered asynchronously as the <see cref="BuildData"/> event.
        /// </summary>
        /// <param name="productId">The product identifier.</param>
        /// <param name="langId">The language ID.</param>
        /// <param name="isEvaluation"></param>
        public void GetBuildNumberAsync(string productId, string langId, bool isEvaluation)
        {
            this.productId = productId;
            string requestUrl = string.Format("http://software.updates.example/build/latestbuild.php?prodcode={0}&langid={1}&eval={2}", productId, langId, isEvaluation ? "1" : "0");
            LANDETROLog.LogInfo("Sending request to " + requestUrl);
            // A new client is created per call. When called on the UI thread, the completion event
            // is raised back on that thread.
            var wc = new WebClient();
            wc.DownloadStringCompleted += webClient_DownloadStringCompleted;
            wc.DownloadStringAsync(new Uri(requestUrl));
        }

        void webClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            int buildNo = 0;
            try
            {
                // Reading Result throws when the request failed. The catch leaves buildNo at 0,
                // and the e.Error branch reports the failure.
                LANDETROLog.LogInfo("String received " + e.Result);
                if (!string.IsNullOrEmpty(e.Result))
                {
                    buildNo = Convert.ToInt32(e.Result);
                }
            }
            catch
            {

            }

            if (BuildData != null)
            {
                if (e.Error != null)
                {
                    this.BuildData(0, e.Error);
                }
                else
                {
                    // An empty, non-numeric or "0" reply is reported as an exception whose message
                    // is the raw reply text.
                    this.BuildData(buildNo, buildNo == 0 ? new Exception(e.Result) : null);
                }
            }
        }
    }
}
