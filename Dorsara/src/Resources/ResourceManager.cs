using System;
using System.IO;
using System.Reflection;

namespace Dorsara.Resources
{
    /// <summary>
    /// Gives access to the files embedded in the library.
    /// </summary>
    public static class ResourceManager
    {
        /// <summary>
        /// Opens the embedded resource with the logical name given, e.g. "Gps.kml.xslt". The
        /// caller disposes the stream. A name that is not embedded gives null.
        /// </summary>
        /// <param name="name">The logical name of the resource.</param>
        public static Stream GetEmbeddedResource(string name)
        {
            return Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
        }
    }
}
