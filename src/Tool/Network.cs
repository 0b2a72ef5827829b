/*
 * Network helpers: whether a server answers an HTTP request, and byte count conversion.
 */
using System;
using System.Net;

namespace InstallationAssistant.Tool
{
    public static class Network
    {
        public enum Unit
        {
            Byte,
            KiloByte,
            MegaByte,
            GigaByte
        }

        /// <summary>
        /// Any HTTP answer, an error status included, counts as alive; no answer is false.
        /// </summary>
        public static bool IsServerAlive(string url)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "HEAD";
                request.Timeout = 10000;
                using (request.GetResponse())
                {
                    return true;
                }
            }
            catch (WebException ex)
            {
                if (ex.Response != null)
                {
                    ex.Response.Close();
                    return true;
                }

                Logging.Log.WriteWarning("The server '{0}' does not answer: {1}", url, ex.Message);
                return false;
            }
            catch (Exception ex)
            {
                Logging.Log.WriteWarning("The server '{0}' does not answer: {1}", url, ex.Message);
                return false;
            }
        }

        public static double ConvertByteTo(double bytes, Unit unit)
        {
            return bytes / Math.Pow(1024, (int)unit);
        }
    }
}
