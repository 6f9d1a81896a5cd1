/*
 * Upload receiver: first announce the total length and file name, then push the chunks.
 */
namespace RenriNex.ValreRix.Platform
{
	public interface IUpload
	{
		void BeginUpload(long length, string fileName);
		void UploadChunk(byte[] chunk);
	}
}
