/*
 * Small shared helpers for files, serialization, streams, processes and Assimp export, plus a few
 * classes with their own state. AgreeableText remembers that a text was agreed to by writing it to
 * a file, then compares later texts against that file. ArgumentsIpc carries command-line arguments
 * from one process to another over a named pipe: Pass writes them as lines, and
 * StartWaitingForPassed listens in a loop and raises Passed for each connection. The static
 * members share only two cached values, the process main module and the flag of
 * EnableHandleAllExceptions.
 */
using Assimp;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using static prirotra.DotNet.Values;

namespace prirotra.DotNet
{
	public static class Abbreviations
	{
		static public byte[] HashFileMD5(string path)
		{
			using var stream = System.IO.File.OpenRead(path);
			using var md5 = System.Security.Cryptography.MD5.Create();
			return md5.ComputeHash(stream);
		}

		static public System.Threading.Tasks.ParallelLoopResult
			ParallelForRangePartitioned(int fromInclusive, int toExclusive, Action<Tuple<int, int>> actionsInRange)
		{
			// Partitioner.Create splits the range into chunks, each a tuple of start (inclusive)
			// and end (exclusive), and the action runs once per chunk, possibly in parallel.
			return System.Threading.Tasks.Parallel.ForEach(System.Collections.Concurrent.Partitioner.Create(fromInclusive, toExclusive), actionsInRange);
		}

		static public IEnumerable<string>
			OldFiles(this IEnumerable<string> potential, double maxAgeDays = 30)
		{
			// The iterator body starts on the first MoveNext, so the reference time is taken then,
			// not when OldFiles is called. A file is yielded only when strictly older, so with the
			// default of 30 a file 30.5 days old is yielded and one exactly 30 days old is not.
			var currentTime = DateTime.UtcNow;
			foreach (var file in potential)
			{
				var age = currentTime - new System.IO.FileInfo(file).LastWriteTimeUtc;
				if (age.TotalDays > maxAgeDays)
				{
					yield return file;
				}
			}
		}

		static public IEnumerable<string>
			UnusedFiles(IEnumerable<string> potential, double maxLastAccessedDays = 30)
		{
			var currentTime = DateTime.UtcNow;
			foreach (var file in potential)
			{
				// Same test as OldFiles but on the last access time; this one is not an extension
				// method.
				var age = currentTime - new System.IO.FileInfo(file).LastAccessTimeUtc;
				if (age.TotalDays > maxLastAccessedDays)
				{
					yield return file;
				}
			}
		}

		static public void SetCurrentCultures(CultureInfo to)
		{
			CultureInfo.CurrentCulture = to;
			CultureInfo.CurrentUICulture = to;
		}

		static public string ProductPathPart(string company = null, string product = null)
		{
			// Gives a relative path of the form company\product. An argument left null is filled
			// from the main module's version info.
			return System.IO.Path.Combine(
				company ?? MainModule.FileVersionInfo.CompanyName,
				product ?? MainModule.FileVersionInfo.ProductName);
		}

		[Obsolete]
		static public string ApplicationDataPath(Environment.SpecialFolder inSpecialFolder)
		{
			var specialPath = Environment.GetFolderPath(inSpecialFolder);
			var dataPath = System.IO.Path.Combine(specialPath, ProductPathPart());
			return dataPath;
		}

		static public System.Xml.Serialization.XmlSerializer
			NewXmlSerializer<T>()
		{
			var serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
			// Unknown attributes and unreferenced objects do not stop deserialization; they are
			// only traced as warnings.
			serializer.UnknownAttribute +=
				(s, e) => System.Diagnostics.Trace.TraceWarning(
					$"XML event: Unknown attribute {e.Attr?.Name} at {e.LineNumber}, expected {e.ExpectedAttributes}. In\n{e.Attr?.OuterXml}");
			serializer.UnreferencedObject +=
				(s, e) => System.Diagnostics.Trace.TraceWarning(
					$"XML event: Unreferenced object {e.UnreferencedObject} with ID {e.UnreferencedId}.");
			return serializer;
		}

		static public string
			SerializeXml<T>(T p, System.Xml.Serialization.XmlSerializer serializer = null)
		{
			// Pass a serializer to reuse it across calls; otherwise a new one is built for each
			// call.
			if (serializer == null) serializer = NewXmlSerializer<T>();
			using var sw = new System.IO.StringWriter();
			serializer.Serialize(sw, p);
			return sw.ToString();
		}

		static public T
			DeserializeXml<T>(this string p, System.Xml.Serialization.XmlSerializer serializer = null)
		{
			// The string must hold one whole XML element of T, such as the result slice cut out by
			// PerformCommonSoapRequestAsync; a wrong root element makes XmlSerializer throw.
			if (serializer == null) serializer = NewXmlSerializer<T>();
			using var sr = new System.IO.StringReader(p);
			return (T)serializer.Deserialize(sr);
		}

		static private bool _IsHandleAllExceptionsEnabled = false;
		static public void EnableHandleAllExceptions()
		{
			// The flag is checked here and set only after subscribing, so a second call meets the
			// precondition instead of adding a second handler.
			Preconditions.Require(!_IsHandleAllExceptionsEnabled, "not already enabled");

			AppDomain.CurrentDomain.UnhandledException += (object s, UnhandledExceptionEventArgs e) =>
			{
				// An unhandled object need not derive from Exception; in that case only its text
				// is traced.
				if (e.ExceptionObject is Exception exception)
					exception.TraceErrorException(false);
				else
					System.Diagnostics.Trace.TraceError($"Unhandled exception with unknown {nameof(e.ExceptionObject)} {e.ExceptionObject}");
			};
			_IsHandleAllExceptionsEnabled = true;
		}

		/// <summary>
		/// PreserveObjectReferences writes shared or cyclic objects once, with ids.
		/// </summary>
		static public readonly System.Runtime.Serialization.DataContractSerializerSettings
			SerializationSettings = new System.Runtime.Serialization.DataContractSerializerSettings { PreserveObjectReferences = true };

		[Obsolete("use System.Xml.Serialization.XmlSerializer")]
		static public T ReadSerialized<T>(System.IO.Stream fromStream)
		{
			var t = typeof(T);
			// Uses default settings, not SerializationSettings above.
			var kSer = new System.Runtime.Serialization.DataContractSerializer(t);
			return (T)kSer.ReadObject(fromStream);
		}

		[Obsolete("use System.Xml.Serialization.XmlSerializer")]
		static public void WriteSerialized<T>(T instance, System.IO.Stream toStream)
		{
			var t = typeof(T);
			var kSer = new System.Runtime.Serialization.DataContractSerializer(t);
			kSer.WriteObject(toStream, instance);
		}

		static public Uri PackUri(string assemblyName, string pathToFile)
		{
			return new Uri("pack://application:,,,/" + assemblyName + ";component/" + pathToFile, UriKind.Absolute);
		}

		static public Uri PackUri(string pathToFile)
		{
			// The assembly is taken from the method that called this overload.
			return PackUri(System.Reflection.Assembly.GetCallingAssembly().GetName().Name, pathToFile);
		}

		static public System.Diagnostics.Process OpenInExplorer(this string path, bool askHow = false)
		{
			// Quotes are removed from the path before it is wrapped in quotes, so it reaches the
			// program as one argument; askHow starts openwith.exe instead of explorer.exe.
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				return System.Diagnostics.Process.Start(askHow ? "openwith.exe" : "explorer.exe", $"\"{path?.Replace("\"", "")}\"");
			else
				throw new NotSupportedException();
		}

		static public void ShowInExplorer(string path)
		{
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				System.Diagnostics.Process.Start("explorer.exe", $"/select, \"{path?.Replace("\"", "")}\"");
			else
				throw new NotSupportedException();
		}

		static public byte[] ReadAllBytes(this System.IO.Stream fromStream)
		{
			// Fast path reads the bytes from the current position to Length, repeating Read until
			// the end. If it throws, the error is traced and the copy path below runs from the
			// starting position.
			if (fromStream.CanSeek)
			{
				var start = fromStream.Position;
				try
				{
					var buffer = new byte[fromStream.Length - start];
					int total = 0, read;
					while (total < buffer.Length && (read = fromStream.Read(buffer, total, buffer.Length - total)) > 0) total += read;
					// For example, Position 40 of Length 100 gives a 60-byte buffer; if Read
					// reaches the end after 50 bytes, the array is cut to 50.
					if (total < buffer.Length) Array.Resize(ref buffer, total);
					return buffer;
				}
				catch (Exception exc) { exc.TraceErrorException(false); fromStream.Position = start; }
			}
			// Non-seekable streams, and seekable ones whose fast path failed, copy everything from
			// the current position into memory.
			using var longWay = new System.IO.MemoryStream();
			fromStream.CopyTo(longWay);
			return longWay.ToArray();
		}

		static public async System.Threading.Tasks.Task<byte[]> ReadAllBytesAsync(this System.IO.Stream fromStream, CancellationToken cancellationToken = default)
		{
			if (fromStream.CanSeek)
			{
				var start = fromStream.Position;
				try
				{
					var result = new byte[fromStream.Length - start];
					int total = 0, read;
					while (total < result.Length && (read = await fromStream.ReadAsync(result, total, result.Length - total, cancellationToken)) > 0) total += read;
					if (total < result.Length) Array.Resize(ref result, total);
					return result;
				}
				catch (Exception exc) { exc.TraceErrorException(false); fromStream.Position = start; }
			}
			using var target = new System.IO.MemoryStream();
			await fromStream.CopyToAsync(target, cancellationToken);
			return target.ToArray();
		}

		static private System.Diagnostics.ProcessModule _MainModule = null;
		static public System.Diagnostics.ProcessModule MainModule
		{
			get
			{
				// The main module is looked up once and then served from the field.
				if (_MainModule == null)
				{
					_MainModule = System.Diagnostics.Process.GetCurrentProcess().MainModule;
				}
				return _MainModule;
			}
		}

		[Obsolete]
		static public System.Diagnostics.FileVersionInfo ApplicationInfo => MainModule.FileVersionInfo;
		[Obsolete]
		static public System.Diagnostics.ProcessModule ExeInfo => MainModule;

		static public CancellationTokenSource CancelReuse(ref CancellationTokenSource tokenSource)
		{
			// The previous source may be null on first use. It is cancelled before being disposed,
			// so work still holding its token sees the cancellation. The caller's field then
			// refers to the fresh source.
			tokenSource?.Cancel();
			tokenSource?.Dispose();
			tokenSource = new CancellationTokenSource();
			return tokenSource;
		}
	}

	public class AgreeableText
	{
		static public readonly System.Text.Encoding ENCODING_DEFAULT = System.Text.Encoding.UTF8;

		private readonly string _CurrentContent;
		private readonly string _AgreedFilePath;
		private readonly System.Text.Encoding _Encoding;

		public void AgreeToCurrent()
		{
			System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(_AgreedFilePath));
			System.IO.File.WriteAllText(_AgreedFilePath, _CurrentContent, _Encoding);
		}

		public bool IsAlreadyAgreed
		{
			get
			{
				if (!System.IO.File.Exists(_AgreedFilePath)) return false;
				// Whitespace is dropped from both sides, so changed line endings or indentation
				// still count as agreed; for example, "a b\r\n" matches "ab".
				var agreed =
					System.IO.File.ReadAllText(_AgreedFilePath, _Encoding).Where(t => !char.IsWhiteSpace(t));
				var current = _CurrentContent.Where(t => !char.IsWhiteSpace(t));
				return agreed.SequenceEqual(current);
			}
		}

		public AgreeableText(string currentContent, string agreedFilePath, System.Text.Encoding encoding = null)
		{
			_CurrentContent = currentContent;
			_AgreedFilePath = agreedFilePath;
			_Encoding = encoding ?? ENCODING_DEFAULT;
		}
	}

	public class ArgumentsIpc
	{
		public event Action<string[]> Passed;

		private readonly string _PipeName;

		public ArgumentsIpc(string pipeName)
		{
			_PipeName = pipeName;
		}

		public void Pass(string[] args, int timeoutMs)
		{
			using var pipe = new System.IO.Pipes.NamedPipeClientStream(
				".",
				_PipeName,
				System.IO.Pipes.PipeDirection.Out);
			// Throws if no listener accepts within timeoutMs. Each argument is written as one
			// line, so an argument containing a newline arrives as two.
			pipe.Connect(timeoutMs);
			using var wr = new System.IO.StreamWriter(pipe);
			foreach (var arg in args)
				wr.WriteLine(arg);
		}

		/// <summary>
		/// Being async void, it returns at the first await, and its errors cannot reach the caller,
		/// so both kinds are caught and traced here.
		/// </summary>
		public async void StartWaitingForPassed(CancellationToken shutdownCancellationToken)
		{
			try
			{
				while (true)
				{
					var args = new List<string>();
					// One server instance at a time; reading goes line by line until the client
					// closes its end.
					using (var pipe = new System.IO.Pipes.NamedPipeServerStream(_PipeName, System.IO.Pipes.PipeDirection.In, 1, System.IO.Pipes.PipeTransmissionMode.Byte, System.IO.Pipes.PipeOptions.Asynchronous))
					{
						await pipe.WaitForConnectionAsync(shutdownCancellationToken);
						shutdownCancellationToken.ThrowIfCancellationRequested();
						using (var sr = new System.IO.StreamReader(pipe))
						{
							string temp;
							while ((temp = sr.ReadLine()) != null)
								args.Add(temp);
						}
					}
					// Handlers run after the pipe is disposed, and no instance listens until they
					// return, so a Pass made meanwhile waits up to its own timeout.
					Passed?.Invoke(args.ToArray());
				}
			}
			catch (OperationCanceledException exc) { exc.TraceInfoException(); }
			catch (Exception exc) { exc.TraceErrorException(false); }
		}
	}

	public static class ArrayExtensions
	{
		public static T[,]
			ResizedNearestClamped<T>(this T[,] p, System.Drawing.Size targetSize)
		{
			// Width is the second array dimension (columns) and height the first (rows).
			var inputSize = new System.Drawing.Size(p.GetLength(1), p.GetLength(0));
			var toNormalized = new System.Numerics.Vector2(1f / targetSize.Width, 1f / targetSize.Height);
			var result = new T[targetSize.Height, targetSize.Width];
			// Each target cell is scaled into 0..1 before sampling; a target width of 4 gives x
			// values 0, 0.25, 0.5 and 0.75.
			targetSize.ForEachParallel((x, y) =>
			{
				var sampled = inputSize.SampleDiscreteClamped(
					new System.Numerics.Vector2(x, y) * toNormalized);
				result[y, x] = p[sampled.Y, sampled.X];
			});
			return result;
		}

		public static T[]
			Create<T>(params T[] items)
		{
			// Returns the params array itself, not a copy.
			return items;
		}
	}

	static public class AssimpExportDataBlobExtensions
	{
		static public IEnumerable<(string, byte[])>
			GeneralizedGltf(this ExportDataBlob blob, string fileNamePrefix)
		{
			// The first blob is the glTF JSON. Each later blob becomes a buffer entry named
			// prefix, counter, dot and the blob's name; prefix "m" and a blob named "bin" give
			// "m0.bin". Parsing and the missing-buffers error happen at the first MoveNext, not at
			// the call.
			var document = JObject.Parse(System.Text.Encoding.UTF8.GetString(blob.Data));
			if (!(document["buffers"] is JArray buffers))
				throw new System.IO.InvalidDataException($"no buffers array found");
			buffers.Clear();
			blob = blob.NextBlob;
			int blobCounter = 0;
			while (blob != null)
			{
				var name = $"{fileNamePrefix}{blobCounter}.{blob.Name}";
				buffers.Add(JToken.FromObject(new { byteLength = blob.Data.Length, uri = name }));
				yield return (name, blob.Data);
				blob = blob.NextBlob;
				++blobCounter;
			}
			// The JSON is yielded last, because its buffer list is complete only after the loop.
			yield return (
				fileNamePrefix + "." + FILE_FORMAT_GLTF.Extension,
				System.Text.Encoding.UTF8.GetBytes(document.ToString()));
		}
	}

	static public class AssimpSceneExtensions
	{
		static public void Initialize(this Scene scene)
		{
			scene.Materials.Add(new Material());
			// Add with no target node needs the RootNode set here.
			scene.RootNode = new Node();
		}

		static public Node Add(this Scene scene, Assimp.Mesh p, System.Numerics.Matrix4x4? transform = null, Node targetNode = null)
		{
			targetNode = targetNode ?? scene.RootNode;
			scene.Meshes.Add(p);
			var meshIndex = scene.Meshes.Count - 1;
			Node ownerNode;
			// A transform gets its own child node, so it applies to this mesh alone; without one,
			// the mesh index goes straight onto the target node, which is the node returned.
			if (transform.HasValue)
			{
				ownerNode = new Node();
				ownerNode.Transform = transform.Value;
				targetNode.Children.Add(ownerNode);
			}
			else
				ownerNode = targetNode;
			ownerNode.MeshIndices.Add(meshIndex);
			return ownerNode;
		}
	}

	static public class Base64Extensions
	{
		[Obsolete]
		static public string
			Encode(ReadOnlySpan<byte> bytes)
		{
			var result = new byte[System.Buffers.Text.Base64.GetMaxEncodedToUtf8Length(bytes.Length)];

			var status = System.Buffers.Text.Base64.EncodeToUtf8(bytes, result, out _, out int resultCount);

			if (status != System.Buffers.OperationStatus.Done)
				throw new Exception($"Invalid encoding status: {status}");

			// Base64 output is ASCII, so decoding the written bytes as UTF-8 gives the text.
			return System.Text.Encoding.UTF8.GetString(result, 0, resultCount);
		}

		[Obsolete]
		static public ReadOnlySpan<byte>
			Decode(string p)
		{
			// Each char becomes one byte, which holds for Base64 text since it is ASCII. The
			// returned span covers only the decoded bytes of the larger buffer.
			var a = p.Select(t => (byte)t).ToArray();
			var target = new byte[System.Buffers.Text.Base64.GetMaxDecodedFromUtf8Length(a.Length)];

			var status = System.Buffers.Text.Base64.DecodeFromUtf8(a, target, out _, out int resultCount);
			if (status != System.Buffers.OperationStatus.Done)
				throw new Exception($"Invalid decoding status: {status}");

			return new ReadOnlySpan<byte>(target, 0, resultCount);
		}
	}

	static public class BoundingBoxExtensionsExtensions
	{
		static public IEnumerable<float>
			Flatten(this SharpDX.BoundingBox p)
		{
			// The minimum corner's values come first, then the maximum's.
			return p.Minimum.Flatten().Concat(p.Maximum.Flatten());
		}
	}
}
