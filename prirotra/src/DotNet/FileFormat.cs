using System.Collections.Generic;

namespace prirotra.DotNet
{
	/// <summary>
	/// A file type: its extension (without the dot) and a readable name.
	/// </summary>
	public class FileFormat
	{
		public FileFormat(string extension, string name)
		{
			Extension = extension;
			Name = name;
		}

		public string Extension { get; }
		public string Name { get; }
		public IEnumerable<string> Extensions { get { yield return Extension; } }
	}
}
