/*
 * Copies IArray data element by element into a new managed array, and can dispose the source
 * afterwards.
 */
using System.Runtime.ConstrainedExecution;
using System.Security;
using prirotra.DotNet;

namespace prirotra.Mesh.Sharp
{
	#region array extension
	public static class ObsoleteArrayExtensions
	{
		public static unsafe T[] ToSafe<T>(this IArray<T> p) where T : unmanaged
		{
			var unsafePointer = p.Data;
			var size = p.Length;
			var safeArray = new T[size];
			
			for (int i = 0; i < size; i++)
			{
				safeArray[i] = unsafePointer[i];
			}
			return safeArray;
		}

		/// <summary>
		/// Dispose runs in finally, so the source is disposed even when copying throws.
		/// </summary>
		public static T[] ToSafeAndDispose<T>(this IArray<T> p) where T : unmanaged
		{
			try
			{
				return p.ToSafe();
			}
			finally
			{
				p.Dispose();
			}
		}
	}
	#endregion
}
