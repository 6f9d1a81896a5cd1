/*
 * Contract for writing a save target from bytes, text or lines, optionally with an encoding, or by
 * copying an existing file.
 */
using System.Text;

namespace RenriNex.ValreRix.Platform
{
	public interface ISaveFileContent
	{
		void WriteAllBytes(byte[] bytes);
		void WriteAllText(string text);
		void WriteAllText(string text, Encoding encoding);
		void WriteAllLines(string[] lines);
		void WriteAllLines(string[] lines, Encoding encoding);
		void CopyFromFile(string path);
	}
}
