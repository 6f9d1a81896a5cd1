/*
 * Represents one data grid row as a fixed set of values. Each factory is called once in the
 * constructor with the new row itself as its argument, and its result is kept unchanged.
 */
using System;
using System.ComponentModel;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
    public class GridRowViewModel : ViewModel, INotifyPropertyChanged
    {
        private readonly Object value;
        private readonly ViewModel editor;
        private readonly Object foreground;
        private readonly ViewModel detail;

        #region Construction

        public GridRowViewModel(ViewModel owner,
                                Func<ViewModel, Object> funcValue,
                                Func<ViewModel, ViewModel> funcEditor = null,
                                Func<ViewModel, Object> funcForeground = null,
                                Func<ViewModel, ViewModel> funcDetail = null)
            : base(owner, null, false)
        {
            this.value = funcValue(this);
            // Each optional factory falls back to x => null, so a missing editor, foreground or
            // detail is null.
            this.editor = funcEditor.WithDefault(x => null)(this);
            this.foreground = funcForeground.WithDefault(x => null)(this);
            this.detail = funcDetail.WithDefault(x => null)(this);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Only Value and Background are marked for remote fetch; Editor, Foreground and Detail are
        /// not.
        /// </summary>
        [Remote(Fetch = true)]
        public Object Value
        {
            get { return this.value; }
        }

        public ViewModel Editor
        {
            get { return this.editor; }
        }

        public Object Foreground
        {
            get { return this.foreground; }
        }

        [Remote(Fetch = true)]
        public String Background { get; set; }

        public ViewModel Detail
        {
            get { return this.detail; }
        }

        #endregion

        #region INotifyPropertyChanged

        /// <summary>
        /// The empty accessors discard every handler, so no change notification is ever sent, not
        /// even when Background is set.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { }
            remove { }
        }

        #endregion
    }
}
