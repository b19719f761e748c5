/*
 * String helpers for file paths. They check an extension against a FileFormat, rewrite a file name
 * while keeping its folder and extension, and compare or nest full paths.
 */
using System;
using System.IO;
using System.Linq;

namespace prirotra.DotNet
{
    public static class PathExtensions
    {
        public static bool Is(this string path, FileFormat format)
        {
            if (path == null) throw new ArgumentNullException(nameof(path));

            var providedExtension = Path.GetExtension(path);

            // FileFormat entries are compared without a leading dot and ignoring case, so
            // "model.FBX" matches an entry "fbx".
            bool found = format.Extensions.Any(
                t => providedExtension
                    .Equals("." + t, StringComparison.InvariantCultureIgnoreCase));
            return found;
        }

        /// <summary>
        /// Apply a transformation function to the file name without extension.
        /// Used e.g. to access the "1" component of "file.a1.fbx" via "file.a2.fbx" and keep the same extension.
        /// </summary>
        public static string ChangeFileNameWithoutExtension(this string path, Func<string, string> fileNameChange)
        {
            // For "dir/file.a2.fbx", the function receives "file.a2". If it returns "file.a1", the
            // result is "dir/file.a1.fbx". A bare file name has an empty directory, so the result
            // is just the new name.
            var dir = Path.GetDirectoryName(path);
            var fileName = Path.GetFileNameWithoutExtension(path);
            var extension = Path.GetExtension(path);

            return Path.Combine(dir, fileNameChange(fileName) + extension);
        }

        /// <summary>
        /// Path.GetExtension returns null only for null input, and the null-conditional passes that
        /// null on.
        /// </summary>
        public static string GetExtensionWithoutDot(string path) => Path.GetExtension(path)?.TrimStart('.');

        [Obsolete("needs fixing")]
        public static bool IsSame(string a, string b) =>
            Path.GetFullPath(a) == Path.GetFullPath(b);

        [Obsolete("needs fixing")]
        public static bool IsInsideOrSame(this string test, string container) => 
            (Path.GetFullPath(test) + Path.DirectorySeparatorChar).StartsWith(
                Path.GetFullPath(container).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar);
    }
}
