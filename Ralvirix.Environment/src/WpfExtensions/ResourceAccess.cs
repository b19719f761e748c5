/*
 * Builds WPF pack URIs for resources compiled into an assembly, and reads such resources as bytes
 * or text.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using prirotra.DotNet;
using AbbreviationsClass = prirotra.DotNet.Abbreviations;

namespace Ralvirix.Environment.WpfExtensions
{
    [Obsolete("moved to prirotra.DotNet")]
    public static class ResourceAccess
    {
        public static Uri PackUri(string assemblyName, string pathToFile)
        {
            return new Uri($"pack://application:,,,/{assemblyName};component/{pathToFile}", UriKind.Absolute);
        }

        public static Uri PackUri(string pathToFile)
        {
            // Uses the assembly that called this overload, so the same path resolves against
            // whichever assembly asks.
            return PackUri(Assembly.GetCallingAssembly().GetName().Name, pathToFile);
        }

        public static byte[] ReadAllBytes(Uri fromResourcePackUri)
        {
            // The null-conditional yields a null stream when no resource info comes back, and
            // Require then checks it. The using block disposes the stream after reading.
            using (Stream stream = Application.GetResourceStream(fromResourcePackUri)?.Stream)
            {
                ErrorHandling.Require(stream, "tStream");
                return AbbreviationsClass.ReadAllBytes(stream);
            }
        }

        public static string ReadString(Uri fromResourcePackUri, Encoding encoding = null)
        {
            if(encoding == null)
            {
                encoding = Encoding.UTF8;
            }
            return encoding.GetString(ReadAllBytes(fromResourcePackUri));
        }
    }
}
