/*
 * Keeps forms as .fsdoc zip archives in one directory, with names run through FilePathConverter in
 * both directions. The constructor lists the existing archives as names in an observable list,
 * which Delete updates and Exists reads. LoadFromBytes takes the definition from Document.xaml and
 * the data from Document.docx, or Document.doc when the former is missing, and converts them
 * through LegacyFormularConverter. SaveToBytes writes the same two entries back but accepts only
 * .docx data. IsSystem returns true, which marks this as the store for built-in forms.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Markup;
using Ionic.Zip;
using log4net;

namespace RenriNex.ValreRix.Basismodul
{
    public class FormularFileStorage : IDokumentStorage<Formular>
    {
        private readonly String ordnerId;
        private readonly String dir;

        private readonly ObservableCollection<DokumentInfo> dokumentInfos;

        public FormularFileStorage( String dir )
        {
            // OrdnerId comes from the unconverted path, while Ordner comes from the converted one,
            // so the two can differ if the conversion changes the last segment.
            this.ordnerId = Path.GetFileName( dir );

            this.dir = FilePathConverter.ConvertStringToValidPath( dir );

            this.dokumentInfos = new ObservableCollection<DokumentInfo>();

            // Only names are listed here; the content is read when GetContent is called.
            foreach ( var file in Directory.GetFiles( this.dir, "*.fsdoc" ) )
                this.dokumentInfos.Add(
                    new FormularInfo(
                        this,
                        FilePathConverter.ConvertValidPathToString( Path.GetFileNameWithoutExtension( file ) )
                    )
                );
        }

        public bool IsLastWriteAccessSupported
        {
            get { return false; }
        }

        public string OrdnerId
        {
            get { return ordnerId; }
        }

        public string Ordner
        {
            get { return Path.GetFileName( dir ); }
        }

        public DateTime GetLastWriteAccess( string name )
        {
            try
            {
                // The name is converted and ".fsdoc" is appended. For example, "Brief" maps to
                // <dir>\Brief.fsdoc when the converter leaves it unchanged.
                return new FileInfo( Path.Combine( dir, FilePathConverter.ConvertStringToValidPath( name ) + ".fsdoc" ) ).LastWriteTime;
            }
            catch ( VersionException )
            {
                return new DateTime( 1, 1, 1 );
            }
        }

        public void Delete( string name )
        {
            File.Delete( Path.Combine( dir, FilePathConverter.ConvertStringToValidPath( name ) + ".fsdoc" ) );
            // The file is deleted first. First throws when no list entry has the name, after the
            // file is already gone.
            this.dokumentInfos.Remove( this.dokumentInfos.First( info => info.Name == name ) );
        }

        public IEnumerable<DokumentInfo> DokumentInfos
        {
            get { return this.dokumentInfos; }
        }

        public Formular GetContent( String name )
        {
            return LoadFromBytes( File.ReadAllBytes( Path.Combine( dir, FilePathConverter.ConvertStringToValidPath( name ) + ".fsdoc" ) ) );
        }


        public static Formular LoadFromBytes( Byte[] bytes )
        {
            //extract data
            string formularDefinition;
            byte[] formularData;
            string dateityp;

            using ( var bis = new MemoryStream( bytes ) )
            using ( ZipFile z = ZipFile.Read( bis ) )
            {
                //definition
                using ( Stream mis = new MemoryStream() )
                {
                    // The stream is rewound after Extract so the reader starts at the first byte.
                    z[ "Document.xaml" ].Extract( mis );
                    mis.Position = 0;

                    using ( TextReader tr = new StreamReader( mis ) )
                        formularDefinition = tr.ReadToEnd();
                }

                //data (word file)
                using ( Stream mis = new MemoryStream() )
                {
                    ZipEntry zipEntry;

                    // When both entries exist, .docx wins over .doc.
                    if ( z.ContainsEntry( "Document.docx" ) )
                    {
                        zipEntry = z[ "Document.docx" ];
                        dateityp = ".docx";
                    }
                    else
                    {
                        zipEntry = z[ "Document.doc" ];
                        dateityp = ".doc";
                    }

                    zipEntry.Extract( mis );
                    mis.Position = 0;

                    // The buffer has the full length of the extracted entry, and one Read from a
                    // MemoryStream fills it.
                    formularData = new byte[ mis.Length ];
                    mis.Read( formularData, 0, formularData.Length );
                }
            }

            return LegacyFormularConverter.Convert( formularData, formularDefinition, dateityp );
        }

        public void SetContent( String name, Formular formular )
        {
            File.WriteAllBytes( Path.Combine( dir, FilePathConverter.ConvertStringToValidPath( name ) + ".fsdoc" ), SaveToBytes( formular ) );
        }

        public static Byte[] SaveToBytes( Formular formular )
        {
            // Only .docx data is accepted, so a form with the ".doc" default type throws
            // NotSupportedException here.
            if ( formular.Dateityp != ".docx" )
                throw new NotSupportedException();

            using ( var z = new ZipFile() )
            using ( var sis = new MemoryStream() )
            using ( var sw = new StreamWriter( sis ) )
            using ( var daten = new MemoryStream() )
            using ( var final = new MemoryStream() )
            {
                // .xaml
                sw.Write( LegacyFormularConverter.CreateSteuerdaten( formular ) );
                // Flushing moves the written text into sis before it is rewound for AddEntry.
                sw.Flush();
                sis.Position = 0;
                z.AddEntry( "Document.xaml", sis );

                // Daten .docx
                daten.Write( formular.Daten, 0, formular.Daten.Length );
                daten.Flush();
                daten.Position = 0;
                z.AddEntry( "Document.docx", daten );

                // The archive reads its entry streams when saving, so they stay open in the using
                // block until this point.
                z.Save( final );
                return final.ToArray();
            }
        }

        public bool Exists( string name )
        {
            return this.dokumentInfos.Any( di => di.Name == name );
        }



        public bool IsSystem
        {
            get
            {
                return true;
            }
        }


        public IDokumentContentInfo GetContentInfo( DokumentInfo dokumentInfo )
        {
            return null;
        }
    }
}
