/*
 * Reads files embedded in the assistant's own assembly: libraries to load and documents to show.
 */
using System.IO;
using System.Reflection;

namespace InstallationAssistant.ResourceDll
{
    public static class ResourceAssembly
    {
        /// <summary>
        /// Loads the embedded library; null when there is no such resource.
        /// </summary>
        public static Assembly LoadDll(string resourceName)
        {
            using (Stream stream = LoadToStream(resourceName))
            {
                if (stream == null)
                    return null;

                byte[] bytes = new byte[stream.Length];
                stream.Read(bytes, 0, bytes.Length);
                return Assembly.Load(bytes);
            }
        }

        public static Stream LoadToStream(string resourceName)
        {
            return typeof(ResourceAssembly).Assembly.GetManifestResourceStream(resourceName);
        }
    }
}
