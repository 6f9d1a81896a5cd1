/*
 * Holds three actions supplied by the caller, for opening, printing and exporting a DokumentInfo,
 * together with a label, and forwards each call to the matching action. Launch and Label are
 * public, while Print and Export are internal.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenriNex.ValreRix.Basismodul
{
	public class DokumentLauncher
	{
		private readonly Action<DokumentInfo> actionLaunch;
		private readonly Action<DokumentInfo> actionPrint;
		private readonly Action<DokumentInfo> actionExport;
		private readonly string label;

		public DokumentLauncher(Action<DokumentInfo> actionLaunch, Action<DokumentInfo>  actionPrint, Action<DokumentInfo>  actionExport, string label)
		{
			this.actionLaunch = actionLaunch;
			this.actionPrint = actionPrint;
			this.actionExport = actionExport;
			this.label = label;
		}

		public void Launch(DokumentInfo dokumentInfo)
		{
			this.actionLaunch(dokumentInfo);
		}

		public string Label => this.label;

		internal void Print(DokumentInfo dokumentInfo)
		{
			this.actionPrint(dokumentInfo);
		}

		internal void Export(DokumentInfo dokumentInfo)
		{
			this.actionExport(dokumentInfo);
		}
	}
}
