/*
 * Gives uploads and exports one way to get a file's bytes as a Stream, with the FileMeta kept next
 * to it. Each subclass draws the content from a different source: a file on disk, a mesh exported
 * as STL, a string or a stream that is already open.
 */
using System.IO;
using prirotra.Mesh.Sharp;
using Ralvirix.Models;
using System.Text;

namespace Ralvirix.Services
{
    public abstract class TargetFile
    {
        public FileMeta Meta { get; }

        public TargetFile(FileMeta meta)
        {
            Meta = meta;
        }

        /// <summary>
        /// Each call returns the stream for the current content; whoever calls it owns the returned
        /// stream.
        /// </summary>
        public abstract Stream Open();
    }
    
    public class TargetFileFromMetaFile : TargetFile
    {
        public TargetFileFromMetaFile(FileMeta meta) : base(meta)
        { }
   
        public override Stream Open()
        {
            // Opens Meta.Path again on each call, so changes to the file show up.
            return File.OpenRead(Meta.Path);
        }
    }
   
    public class TargetFileFromMesh : TargetFile
    {
        private readonly MeshHandle _Mesh;

        public TargetFileFromMesh(FileMeta meta, MeshHandle mesh) : base(meta)
        {
            _Mesh = mesh;
        }
   
        public override Stream Open()
        {
            // Exports the mesh on each call and holds the whole STL in memory.
            var meshStlArray = Mesh.ExportStl(_Mesh, true);
            var memoryStream = new MemoryStream(meshStlArray);
            return memoryStream;
        }
    }
   
    public class TargetFileFromString : TargetFile
    {
        private readonly string _String;

        public TargetFileFromString(FileMeta meta, string p) : base(meta)
        {
            _String = p;
        }
   
        public override Stream Open()
        {
            // Encodes the text as UTF-8 into a new stream on each call.
            var o = new MemoryStream(Encoding.UTF8.GetBytes(_String));
            return o;
        }
    }
   
    public class TargetFileFromOpenStream : TargetFile
    {
        private readonly Stream _Stream;

        public TargetFileFromOpenStream(FileMeta meta, Stream stream) : base(meta)
        {
            _Stream = stream;
        }
   
        public override Stream Open()
        {
            // Returns the same instance on each call, so its position carries over and disposing
            // it also affects later calls.
            return _Stream;
        }
    }
}
