/*
 * Wraps a delegate and calls it on each GetTempFile, returning whatever string it yields. Nothing
 * is cached.
 */
using System;

namespace RenriNex.ValreRix.Basismodul
{
	public class FileSource
	{
		#region Fields

		private readonly Func<string> func;

		#endregion Fields


		#region Public Constructors

		public FileSource( Func<string> func )
		{
			this.func = func;
		}

		#endregion Public Constructors


		#region Public Methods

		public string GetTempFile()
		{
			return this.func();
		}

		#endregion Public Methods
	}
}
