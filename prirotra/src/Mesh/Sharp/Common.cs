/*
 * Defines the exception types and the Result struct returned by the native imports, plus the
 * identity matrix used as the default placement.
 */
using System;
using System.Runtime.InteropServices;
using prirotra.DotNet;
using Newtonsoft.Json;

namespace prirotra.Mesh.Sharp
{
	public class At2MeshException : Exception
	{
		public
			At2MeshException(string message) :
			base(message)
		{
		}
	}

	public class At2MeshArgumentException : ArgumentException
	{
		public
			At2MeshArgumentException(string message) :
			base(message)
		{
		}
	}

	/// <summary>
	/// Mirrors the native result layout, with message marshalled inline as a fixed 60-character
	/// buffer. ThrowIfError maps code 0 to success, 2 to At2MeshArgumentException and any other
	/// code to At2MeshException; for example, code 5 with message "bad" gives "bad, code 5".
	/// </summary>
	public struct Result
	{
		public int code;

		private const
			int
			MESSAGE_LENGTH
				= 60;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = MESSAGE_LENGTH)]
		public string message;

		public void ThrowIfError()
		{
			switch (code)
			{
				case 0:
					break;
				case 2:
					throw new At2MeshArgumentException(message);
				default:
					throw new At2MeshException($"{message}, code {code}");
			}
		}
		public static readonly Result OK = new Result { code = 0, message = "" };
	}
	
	internal class Constants
	{
		public const string LIBRARY_NAME = "at2meshdll.dll";
		
		public static readonly double[] IDENTITY_MATRIX = ConstantsPublic.IDENTITY_MATRIX;
		public Constants(){}
	}

	public class ConstantsPublic
	{
		public
			static readonly
			double[] IDENTITY_MATRIX =
				{
					1, 0, 0, 0,
					0, 1, 0, 0,
					0, 0, 1, 0,
					0, 0, 0, 1
				};
		
		public ConstantsPublic()
		{
			
		}
	}
}
