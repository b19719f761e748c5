using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Serialization;
using prirotra.Update.Interfaces;

namespace prirotra.Update.Implementations {
    [DataContract( Name = "version" )]
    public class Version_UriAndPath : IVersion {

        /// <summary>
        /// Typically something like "v1.0.0" or "stable", as desired by the user.
        /// </summary>
        [DataMember( Name = "name", Order = 0 )]
        public string Name { get; set; }

        /// <summary>
        /// A zip file to download that contains the desired files at the respective subpath, if used.
        /// </summary>
        [DataMember( Name = "source-uri", Order = 1 )]
        public Uri SourceUri { get; set; }

        /// <summary>
        /// A directory inside the source. Use '/' to navigate inside.
        /// </summary>
        /// <example>
        /// Example:
        /// source.zip :
        ///  - foo/
        ///      - bar.txt
        /// 
        /// replace current version file "bar.txt" with "foo/bar.txt" from source.zip : DirectoryInSource = "foo"
        /// </example>
        [DataMember( Name = "directory-in-source", Order = 2 )]
        public string DirectoryInSource { get; set; }

    }

}
