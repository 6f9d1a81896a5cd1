/*
 * Folder reads the .pdf files of a directory once, at construction, and wraps each in a PdfFile. A
 * PdfFile derives its display name from its path. Files added to the directory later are not
 * picked up.
 */
namespace RenriNex.ValreRix.Basismodul
{
	//kein Contract, weil remote transferliert wird
	public class Folder
	{
		public Folder( string dir )
		{
			this.Directory = FilePathConverter.ConvertStringToValidPath( dir );

			var files = new System.Collections.Generic.List<IFile>();

			foreach ( var file in System.IO.Directory.GetFiles( Directory, "*.pdf" ) )
				files.Add( new PdfFile( System.IO.Path.Combine( Directory, file ) ) );

			Files = files.ToArray();
		}

		public string Directory { get; private set; }

		public IFile[] Files { get; private set; }
	}

	public class PdfFile : IFile
	{
		public PdfFile( string path )
		{
			this.Path = path;
		}

		public string Path { get; private set; }

		public string Name
		{
			get
			{
				// Strips the extension and reverses the path conversion. For example,
				// ...\Bericht.pdf gives "Bericht" when the converter leaves it unchanged.
				return FilePathConverter.ConvertValidPathToString( System.IO.Path.GetFileNameWithoutExtension( this.Path ) );
			}
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
