using System.IO;

namespace Ralvirix.EasyModel.Services
{
    /// <summary>
    /// Writes objects as JSON and takes or restores the per-customer snapshot through the snapshot
    /// events; reading a single file is the static SerializationService.FileToObject.
    /// </summary>
    public interface ISerializationService
    {
        void CreateSnapshot(string folder);
        void RestoreFromSnapshot(string folder);
        void ObjectToFile(object obj, string folder, string fileName);
        /// <summary>
        /// Leaves the stream open and positioned after the written text.
        /// </summary>
        void ObjectToStream(object obj, Stream stream);
    }
}
