using System;

namespace InstallationAssistant.Tool
{
    class FileEx
    {
        public static string GetUrlFileName(string url)
        {
            int pos = url.LastIndexOf('/');
            if (pos != -1 && url.Length > pos+1)
                return url.Substring(pos + 1);

            pos = url.LastIndexOf('\\');
            if (pos != -1 && url.Length > pos + 1)
                return url.Substring(pos + 1);

            return "";
        }
    }
}
