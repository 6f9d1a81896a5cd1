/*
 * Dialog model that receives an upload into a given stream. BeginUpload records the expected
 * length and file name. Each chunk is written, Progress is updated, and the dialog closes with
 * true once the received byte count equals the expected length.
 */
using System.IO;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Platform
{
	internal class UploadDialogModel : DialogModel, IUpload
	{
		private readonly Stream stream;
		private long length;
		private string fileName;
		private long uploadedLength;

		internal UploadDialogModel(ViewModel owner, Stream stream)
			: base(owner)
		{
			this.stream = stream;
		}

		public string FileName => fileName;
		public int Progress
		{
			get => Store.Get(() => Progress);
			set => Store.Set(() => Progress, value);
		}

		public bool IsCancelled
		{
			get => Store.Get(() => IsCancelled);
			set => Store.Set(() => IsCancelled, value);
		}

		public bool IsUploading
		{
			get => Store.Get(() => IsUploading);
			set => Store.Set(() => IsUploading, value);
		}

		public void BeginUpload(long length, string fileName)
		{
			this.length = length;
			this.fileName = fileName;
			IsUploading = true;
		}

		public void UploadChunk(byte[] chunk)
		{
			if (!IsCancelled)
			{
				stream.Write(chunk, 0, chunk.Length);
				uploadedLength += chunk.Length;
				// Example: length 4000, after 1000 bytes Progress is 1000*100/4000 = 25. A zero
				// length shows 100 and avoids dividing by zero.
				Progress = length == 0 ? 100 : (int)(uploadedLength * 100L / length);
				if (uploadedLength == length) DialogResult = true;
			}
		}

		protected override void OnCancel()
		{
			// Cancel only takes effect while no result is set, so a completed upload stays true;
			// cancelling stops any further writes.
			if (!DialogResult.HasValue)
			{
				IsCancelled = true;
				DialogResult = false;
			}
		}
	}
}
