/*
 * Describes a file by its path and derives the file name, extension, name without extension and
 * absolute path whenever Path changes. Copy copies the file on disk and returns a clone that
 * points at the new location. On failure it logs the error and returns null. Equality and hashing
 * use only the absolute path.
 */
using System;
using System.IO;
using prirotra.DotNet;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Ralvirix.Environment;

namespace Ralvirix.Models
{
	[DataContract, Obsolete("horrible")]
    public class FileMeta : ModelValidatableBase
    {
        #region Constructors

        /// <summary>
        /// Copies no state. Copy fills the clone's path fields afterwards by assigning Path.
        /// </summary>
        protected FileMeta(FileMeta pOrig) { }

        public FileMeta() { }

        public FileMeta(string pPath)
        {
            Path = pPath;
        }

        #endregion

        #region Properties

        [DataMember(Name = "is-virtual-only")]
        public bool IsVirtualOnly
		{
			get => _IsVirtualOnly;
			set { SetProperty(ref _IsVirtualOnly, value); }
		}
        private bool _IsVirtualOnly;

		/// <summary>
		/// The DataMember sits on the property rather than the field, so deserialization goes
		/// through the setter and recomputes the derived properties.
		/// </summary>
		[DataMember(Name = "path")]
		public string Path
        {
            get => _Path;
            set
            {
                // The derived values are recomputed only when SetProperty reports a change. For
                // example, "scans/jaw.stl" gives FileName "jaw.stl", Extension "stl" and
                // FileNameWithoutExtension "jaw", with PathAbsolute resolved against the current
                // directory. An empty path gives a null PathAbsolute.
                if (SetProperty(ref _Path, value))
                {
                    FileName = System.IO.Path.GetFileName(_Path);
                    PathAbsolute = string.IsNullOrEmpty(_Path) ? null : System.IO.Path.GetFullPath(_Path);
                    Extension = System.IO.Path.GetExtension(_Path).TrimStart('.');
                    FileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(_Path);
                }
            }
        }
        private string _Path = "";

        public string PathAbsolute
        {
            get => _PathAbsolute;
            protected set { SetProperty(ref _PathAbsolute, value); }
        }
        private string _PathAbsolute;

        public string FileName
        {
            get => _FileName;
            protected set { SetProperty(ref _FileName, value); }
        }
        private string _FileName;

        public string Extension
        {
            get => _Extension;
            protected set { SetProperty(ref _Extension, value); }
        }
        private string _Extension;

        public string FileNameWithoutExtension
        {
            get => _FileNameWithoutExtension;
            protected set { SetProperty(ref _FileNameWithoutExtension, value); }
        }
        private string _FileNameWithoutExtension;

        #endregion

        #region Public Methods

        public FileMeta? Copy(string pTargetPath, bool pOverwrite)
        {
            try
            {
                ErrorHandling.MessageInfo($"trying to copy file \"{Path}\" from \"{PathAbsolute}\" to \"{pTargetPath}\"");
                File.Copy(PathAbsolute, pTargetPath, pOverwrite);
                // Subclasses override Clone, so the result keeps their type.
                var result = Clone();
                result.Path = pTargetPath;
                return result;
            }
            catch (Exception e)
            {
                e.DealMessageError(1);
            }
            return null;
        }

        #endregion

        #region Protected Methods

        protected virtual FileMeta Clone() => new FileMeta(this);

        #endregion

        public override bool Equals(object obj)
        {
            // Two instances whose different relative paths resolve to the same absolute path are
            // equal. GetHashCode hashes the same value to stay consistent with this.
            return obj is FileMeta other && other.PathAbsolute == PathAbsolute;
        }

        public override int GetHashCode()
        {
            return PathAbsolute?.GetHashCode() ?? 0;
        }

        public override string ToString() => Path;
    }
}
