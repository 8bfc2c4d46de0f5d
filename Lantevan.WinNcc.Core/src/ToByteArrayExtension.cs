/*
 * Copies a stream's contents into a byte array.
 */
using System.IO;

namespace Lantevan.WinNcc.Core
{
	public static class ToByteArrayExtension
	{
		/// <summary>
		/// Конвертирование потока в массив байт.
		/// </summary>
		public static byte[] ToByteArray(this Stream stream)
		{
			var memoryStream = stream as MemoryStream;
			if (memoryStream != null)
			{
				return memoryStream.ToArray();
			} 
			// Any stream other than a MemoryStream must support Length and is disposed here; a
			// MemoryStream is copied whole regardless of Position and left open.
			using (stream)
			{
				var result = new byte[stream.Length];
				stream.Read(result, 0, result.Length); 
				return result;
			}
		}
	}
}
