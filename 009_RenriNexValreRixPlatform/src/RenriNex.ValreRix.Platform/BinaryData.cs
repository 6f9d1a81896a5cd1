/*
 * Holds a byte buffer in memory together with its content type, optional file name and owning
 * object. The path constructor reads the whole file at construction time.
 */
using System;
using System.IO;

namespace RenriNex.ValreRix.Platform
{
	public class BinaryData
	{
		private readonly byte[] data;
		private readonly int length;

		public BinaryData(DisposableObject owner, string path, string contentType, string fileName = null)
			: this(owner, File.ReadAllBytes(path), contentType, fileName)
		{
		}

		public BinaryData(DisposableObject owner, byte[] data, string contentType, string fileName = null)
		{
			Owner = owner;
			this.data = data;
			FileName = fileName;
			ContentType = contentType;
			// Length is taken from the array once and never changes afterwards.
			length = data.Length;
		}

		internal DisposableObject Owner { get; }

		public string ContentType { get; }
		public string FileName { get; }
		public int? Length => length;

		public Stream GetStream()
		{
			// Each call wraps the same buffer in a new MemoryStream, so every reader gets its own
			// position.
			return new MemoryStream(data);
		}
	}
}
