/*
 * Base for generated dictionary files. A subclass fills this in-memory stream through Generate or
 * GenerateForAllNodes, writing each record or string in the shared dictionary encoding followed by
 * CRLF. Content passed to SetContent takes precedence over the written bytes in GetContent and
 * GetImito.
 */
using System;
using System.IO;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Directories.Data;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Directories
{
	public abstract class AafRecord : MemoryStream
	{
		private byte[] dictionaryContent;

		protected AafRecord()
		{
			OrderAAF = OrderDirectoriesFiles.None;
		}

		public abstract DictionaryType DictionaryType { get; }

		protected static readonly System.Text.Encoding Encoding = EncodingHelper.GetDictionaryEncoding();

		public string FileName { get; set; }

		public OrderDirectoriesFiles OrderAAF { get; set; }

		/// <summary>
		/// Both generate methods throw InvalidOperationException unless overridden, so a caller
		/// must use the one the subclass implements.
		/// </summary>
		public virtual void Generate(NetworkNode node)
		{
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Заполняет словарь для всех абонентов одинаково
		/// </summary>
		public virtual void GenerateForAllNodes()
		{
			throw new InvalidOperationException();
		}

		public byte[] GetContent()
		{
			if (dictionaryContent != null)
			{
				return dictionaryContent;
			}
			return ToArray();
		}

		public int GetImito()
		{
			if (dictionaryContent != null)
			{
				return GetImito(dictionaryContent, (uint)dictionaryContent.Length);
			}

			// GetBuffer can be longer than the data written, so only the first Length bytes go to
			// the imito calculation.
			byte[] buffer = GetBuffer();
			return GetImito(buffer, (uint)Length);
		}

		/// <summary>
		/// Writes only the stream's own bytes; content given through SetContent is not written
		/// here.
		/// </summary>
		public void Save(Stream stream)
		{
			WriteTo(stream);
		}

		public void SetContent(byte[] content)
		{
			dictionaryContent = content;
		}

		protected void Write(AbstractRecord record)
		{
			byte[] bytes = record.GetBytes(Encoding);
			Write(bytes, 0, bytes.Length);
			WriteNewLine();
		}

		protected void Write(string data)
		{
			byte[] bytes = Encoding.GetBytes(data);
			Write(bytes, 0, bytes.Length);
			WriteNewLine();
		}

		private int GetImito(byte[] content, uint length)
		{
			byte[] imito = HashProvider.CalculateImito(content, length);
			return BitConverter.ToInt32(imito, 0);
		}

		private void WriteNewLine()
		{
			byte[] bytes = Encoding.GetBytes("\r\n");
			Write(bytes, 0, bytes.Length);
		}
	}
}
