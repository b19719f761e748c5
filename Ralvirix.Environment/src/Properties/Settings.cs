using System;

namespace Ralvirix.Environment.Properties
{
    public sealed partial class Settings
    {
        /// <summary>
        /// The absolute address of a path on one of the servers these settings name.
        /// </summary>
        public static Uri ServerAddress(string server, string path) => new Uri(new Uri(server), path);
    }
}
