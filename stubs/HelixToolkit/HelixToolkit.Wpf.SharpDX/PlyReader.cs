/*
 * Stand-in for the PLY reader of HelixToolkit.Wpf, written from its caller (PolyhedronExchange).
 * Real work: reads the header and the body of ASCII, binary_little_endian and binary_big_endian
 * PLY files into Body (one PlyElement per element, one PlyProperty[] per instance, values in their
 * declared type, lists as object[]); CreateMeshGeometry3D makes a WPF mesh of the vertex x/y/z
 * and the faces (polygons split as fans). DefaultMaterial is kept but not used.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf {
  public class PlyReader {
    public enum PlyDataTypes { Int8, Uint8, Int16, Uint16, Int32, Uint32, Float32, Float64, Double64, Unknown }

    public class PlyProperty {
      public string Name { get; set; }
      public PlyDataTypes Type { get; set; }
      public bool IsList { get; set; }
      public PlyDataTypes ListCountType { get; set; }
      /// <summary>The value in its declared type; a list holds object[].</summary>
      public object Value { get; set; }
    }

    public class PlyElement {
      public string Name { get; set; }
      public int Count { get; set; }
      /// <summary>The properties as the header declares them (no values).</summary>
      public List<PlyProperty> Properties { get; } = new List<PlyProperty>();
      public List<PlyProperty[]> Instances { get; } = new List<PlyProperty[]>();
    }

    /// <summary>
    /// Stored only in this stub; the library's reader applies it to the models it builds.
    /// </summary>
    public Material DefaultMaterial { get; set; }
    public List<PlyElement> Body { get; } = new List<PlyElement>();

    public void Load(Stream stream) {
      Body.Clear();
      if (ReadLine(stream)?.Trim() != "ply") throw new InvalidDataException("not a PLY file");
      string format = null;
      for (var line = ReadLine(stream); line?.Trim() != "end_header"; line = ReadLine(stream)) {
        if (line == null) throw new InvalidDataException("PLY header without end_header");
        var parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) continue;
        if (parts[0] == "format") format = parts[1];
        else if (parts[0] == "element") Body.Add(new PlyElement { Name = parts[1], Count = int.Parse(parts[2], CultureInfo.InvariantCulture) });
        else if (parts[0] == "property" && parts[1] == "list")
          Body[^1].Properties.Add(new PlyProperty { Name = parts[4], IsList = true, ListCountType = ParseType(parts[2]), Type = ParseType(parts[3]) });
        else if (parts[0] == "property") Body[^1].Properties.Add(new PlyProperty { Name = parts[2], Type = ParseType(parts[1]) });
      }
      Func<PlyDataTypes, object> read;
      if (format == "ascii") {
        var tokens = Tokens(new StreamReader(stream, Encoding.ASCII)).GetEnumerator();
        read = t => tokens.MoveNext() ? ToType(double.Parse(tokens.Current, CultureInfo.InvariantCulture), t) : throw new EndOfStreamException();
      } else if (format == "binary_little_endian" || format == "binary_big_endian") {
        var buffered = new BufferedStream(stream);
        var big = format == "binary_big_endian";
        read = t => ReadBinary(buffered, t, big);
      } else throw new InvalidDataException("unknown PLY format " + format);
      foreach (var element in Body) {
        for (var i = 0; i < element.Count; i++) {
          var instance = new PlyProperty[element.Properties.Count];
          for (var k = 0; k < instance.Length; k++) {
            var p = element.Properties[k];
            object value;
            if (p.IsList) {
              var items = new object[Convert.ToInt32(read(p.ListCountType))];
              for (var j = 0; j < items.Length; j++) items[j] = read(p.Type);
              value = items;
            } else value = read(p.Type);
            instance[k] = new PlyProperty { Name = p.Name, Type = p.Type, IsList = p.IsList, ListCountType = p.ListCountType, Value = value };
          }
          element.Instances.Add(instance);
        }
      }
    }

    /// <summary>Positions from vertex x/y/z; triangle indices from the face lists, polygons as fans.</summary>
    public MeshGeometry3D CreateMeshGeometry3D() {
      var positions = new Point3DCollection();
      var indices = new Int32Collection();
      var vertex = Body.Find(e => e.Name == "vertex");
      if (vertex != null) {
        int x = vertex.Properties.FindIndex(p => p.Name == "x"), y = vertex.Properties.FindIndex(p => p.Name == "y"), z = vertex.Properties.FindIndex(p => p.Name == "z");
        foreach (var v in vertex.Instances)
          positions.Add(new Point3D(Convert.ToDouble(v[x].Value), Convert.ToDouble(v[y].Value), Convert.ToDouble(v[z].Value)));
      }
      var face = Body.Find(e => e.Name == "face");
      var list = face?.Properties.FindIndex(p => p.IsList && (p.Name == "vertex_indices" || p.Name == "vertex_index")) ?? -1;
      if (list >= 0) {
        foreach (var f in face.Instances) {
          var corners = (object[])f[list].Value;
          for (var k = 1; k + 1 < corners.Length; k++) {
            indices.Add(Convert.ToInt32(corners[0]));
            indices.Add(Convert.ToInt32(corners[k]));
            indices.Add(Convert.ToInt32(corners[k + 1]));
          }
        }
      }
      return new MeshGeometry3D { Positions = positions, TriangleIndices = indices };
    }

    private static PlyDataTypes ParseType(string name) => name switch {
      "char" or "int8" => PlyDataTypes.Int8,
      "uchar" or "uint8" => PlyDataTypes.Uint8,
      "short" or "int16" => PlyDataTypes.Int16,
      "ushort" or "uint16" => PlyDataTypes.Uint16,
      "int" or "int32" => PlyDataTypes.Int32,
      "uint" or "uint32" => PlyDataTypes.Uint32,
      "float" or "float32" => PlyDataTypes.Float32,
      "float64" => PlyDataTypes.Float64,
      "double" => PlyDataTypes.Double64,
      _ => throw new InvalidDataException("unknown PLY type " + name)
    };

    private static object ToType(double v, PlyDataTypes t) => t switch {
      PlyDataTypes.Int8 => (object)(sbyte)v,
      PlyDataTypes.Uint8 => (byte)v,
      PlyDataTypes.Int16 => (short)v,
      PlyDataTypes.Uint16 => (ushort)v,
      PlyDataTypes.Int32 => (int)v,
      PlyDataTypes.Uint32 => (uint)v,
      PlyDataTypes.Float32 => (float)v,
      _ => v
    };

    private static object ReadBinary(Stream s, PlyDataTypes t, bool big) {
      Span<byte> b = stackalloc byte[8];
      switch (t) {
        case PlyDataTypes.Int8: return (sbyte)Byte(s);
        case PlyDataTypes.Uint8: return Byte(s);
        case PlyDataTypes.Int16: s.ReadExactly(b[..2]); return big ? BinaryPrimitives.ReadInt16BigEndian(b) : BinaryPrimitives.ReadInt16LittleEndian(b);
        case PlyDataTypes.Uint16: s.ReadExactly(b[..2]); return big ? BinaryPrimitives.ReadUInt16BigEndian(b) : BinaryPrimitives.ReadUInt16LittleEndian(b);
        case PlyDataTypes.Int32: s.ReadExactly(b[..4]); return big ? BinaryPrimitives.ReadInt32BigEndian(b) : BinaryPrimitives.ReadInt32LittleEndian(b);
        case PlyDataTypes.Uint32: s.ReadExactly(b[..4]); return big ? BinaryPrimitives.ReadUInt32BigEndian(b) : BinaryPrimitives.ReadUInt32LittleEndian(b);
        case PlyDataTypes.Float32: s.ReadExactly(b[..4]); return big ? BinaryPrimitives.ReadSingleBigEndian(b) : BinaryPrimitives.ReadSingleLittleEndian(b);
        default: s.ReadExactly(b); return big ? BinaryPrimitives.ReadDoubleBigEndian(b) : BinaryPrimitives.ReadDoubleLittleEndian(b);
      }
    }

    private static byte Byte(Stream s) {
      var b = s.ReadByte();
      return b < 0 ? throw new EndOfStreamException() : (byte)b;
    }

    /// <summary>One header line, read byte by byte so that a binary body starts right after it.</summary>
    private static string ReadLine(Stream s) {
      var sb = new StringBuilder();
      for (var b = s.ReadByte(); b != '\n'; b = s.ReadByte()) {
        if (b < 0) return sb.Length > 0 ? sb.ToString() : null;
        if (b != '\r') sb.Append((char)b);
      }
      return sb.ToString();
    }

    private static IEnumerable<string> Tokens(TextReader reader) {
      for (var line = reader.ReadLine(); line != null; line = reader.ReadLine())
        foreach (var token in line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)) yield return token;
    }
  }
}
