/*
 * Contract for reading an opened file's path, bytes or text, and for deleting it.
 */
using System.Text;

namespace RenriNex.ValreRix.Platform
{
	public interface IOpenFileContent
	{
		string Path { get; }
		byte[] ReadAllBytes();
		string ReadAllText();
		string ReadAllText(Encoding encoding);
		void DeleteFile();
	}


}
