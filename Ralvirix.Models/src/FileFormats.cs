/*
 * Static catalogue of known file formats. Each format is built from its field name in lowercase
 * and a display description.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.Resources;
using System.Windows;
using prirotra.DotNet;
using Ralvirix.Environment;

namespace Ralvirix.Models
{
    public static class FileFormats
    {
        public static readonly FileFormat STL = new FileFormat(nameof(STL).ToLower(), "Stereolithography");
        public static readonly FileFormat PLY = new FileFormat(nameof(PLY).ToLower(), "Stanford Polygon");
        public static readonly FileFormat OBJ = new FileFormat(nameof(OBJ).ToLower(), "Wavefront OBJ");
        public static readonly FileFormat DCM = new FileFormat(nameof(DCM).ToLower(), "Digital Imaging and Communications in Medicine");
        public static readonly FileFormat XYZ = new FileFormat(nameof(XYZ).ToLower(), "XYZ");
        public static readonly FileFormat SCANINFO = new FileFormat(nameof(SCANINFO).ToLower(), "exocad scanInfo");

        /// <summary>
        /// Static field initializers run in textual order, so this field must stay below XYZ to
        /// find it constructed. It appends XYZ.Extension after "-margin.".
        /// </summary>
        public static readonly string XYZ_MARGIN_SUFFIX = "-margin." + XYZ.Extension;
    }
}
