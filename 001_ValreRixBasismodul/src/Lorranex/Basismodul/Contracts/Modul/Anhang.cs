/*
 * Groups Anhang objects under a creation time and title, both marked Remote. FileType and
 * FileSource are taken from the first attachment, and Delete deletes every attachment and then
 * raises Deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenriNex.Entities;
using RenriNex.Remoting.Server;
using System.Windows;

namespace RenriNex.ValreRix.Basismodul
{
    public class AnhangGruppe
	{
		private readonly List<Anhang> anhänge = new List<Anhang>();

        public AnhangGruppe( DateTime creationTime, string titel )
		{
			this.CreationTime = creationTime;
			this.Titel = titel;
		}

		[Remote]
		public DateTime CreationTime { get; private set; }

		[Remote]
		public string Titel { get; private set; }

		public string FileType
		{
			get
			{
				// Returns a type only when there is at least one attachment, its Blob is not null
				// and its FileType is set; otherwise it returns null.
				if ( 0 < anhänge.Count ) if ( !anhänge[0].Blob.IsNull ) if ( anhänge[0].FileType != null )
							return anhänge[0].FileType;

				return null;
			}
		}

        public byte[] FileSource
		{
			get
			{
				// Requires at least one added attachment, because there is no count check here.
				return this.anhänge[0].FileSource;
			}
		}


        public IEnumerable<Anhang> Anhänge
		{
			get
			{
				return this.anhänge;
			}
		}


		public event EventHandler Deleted;


		public void Add( Anhang anhang )
		{
			this.anhänge.Add( anhang );
		}

		public void Delete()
		{
			foreach ( var anhang in this.anhänge )
				anhang.Delete();

			// Deleted is raised only after all attachments have been deleted.
			if ( this.Deleted != null )
				this.Deleted( this, EventArgs.Empty );
		}
	}
}
