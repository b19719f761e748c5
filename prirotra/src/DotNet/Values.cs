namespace prirotra.DotNet
{
	#pragma warning disable format
	public static class Values
	{
		public const int HEX_BYTE_STRING_LENGTH = 2;
		/// <summary>
		/// Selection of indices. One-dimensional selection
		/// </summary>
		public const int SELECTION_DIMENSION_INDICES = 1;
		/// <summary>
		/// Selection of bits. Dimension of bytes per bit.
		/// </summary>
		public const int SELECTION_DIMENSION_BITS = -(1 /* indices first */ * 32 /* size of assumed index */);
		public static FileFormat FILE_FORMAT_GLTF = new FileFormat("gltf", "Graphics Library Transmission Format");
		public static FileFormat FILE_FORMAT_PCD = new FileFormat("pcd", "Point cloud data");
	}
	#pragma warning restore format
}
