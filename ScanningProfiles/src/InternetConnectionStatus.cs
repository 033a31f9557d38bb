/*
 * Checks internet reachability by sending an HTTP request to a given URL and caching the outcome
 * in the framework's shared object "hasNetConnection". IsConnected reads that cached flag first.
 * If the flag is absent or true, it runs a fresh probe through IsConnectedToInternet, which
 * overwrites the flag. While the stored flag is false, it returns false without sending any
 * request. Any failure is logged and reported as false.
 */
using System;
using System.Net;
using System.Windows.Forms;
using CalvaTro;
using Logger;
public class InternetConnectionStatus
{
    private IFramework framework;

    public InternetConnectionStatus(IFramework framework)
    {
        this.framework = framework;
    }

    private Boolean IsConnectedToInternet(string url)
    {
        Boolean hasConnection = false;

        try
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                // The timeout is in milliseconds, so GetResponse blocks for at most about two
                // seconds before throwing WebException.
                request.Timeout = 2000;

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();

                // Only status 200 counts as connected; any other status leaves the result false.
                if (HttpStatusCode.OK == response.StatusCode)
                {
                    response.Close();
                    hasConnection = true;
                }
                else
                {
                    hasConnection = false;
                }
            }
            catch (WebException)
            {
                hasConnection = false;
            }

            // The flag is stored even when false, so later IsConnected calls stop probing until
            // something sets it back to true.
            framework.SetSharedObject("hasNetConnection", hasConnection);
        }
        catch (Exception ex)
        {
            LANDETROLog.LogError("Exception: {0}", ex.Message);
        }

        return hasConnection;
    }

    public Boolean IsConnected(string url)
    {
        Boolean hasConnection = false;
        try
        {
            Object obj = framework.GetSharedObject("hasNetConnection");
            // Null means no probe has stored a result yet, so the first call always probes.
            if (obj == null || (Boolean)obj)
            {
                if (IsConnectedToInternet(url))
                { hasConnection = true; }
            }
            else
            {
                hasConnection = false;
            }
        }
        catch (Exception ex)
        {
            LANDETROLog.LogError("Exception: {0}", ex.Message);
        }
        return hasConnection;
    }
}
