/*
 * Holds the popup state for choosing one item from a candidate list. Opening raises Showing, whose
 * handler may set candidates and cancel, and the outcome decides IsOpen. Each new candidate list
 * builds a fresh DirectSelectorModel, and a commit from it closes the popup and raises Committed
 * when an item is selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using RenriNex.Remoting.Server;

namespace RenriNex.ViewModels
{
    public class LookupPopupModel<T> : ViewViewModel
    {
        public LookupPopupModel(ViewModel owner)
            : base(owner)
        {
        }

        public event EventHandler IsOpenChanged;

        [Remote(Fetch = true)]
        public bool IsOpen
        {
            get { return this.Store.Get(() => this.IsOpen); }
            // Setting true goes through Open(true), the show-all path, so Showing still runs. Only
            // closing writes the store here and raises IsOpenChanged, which Open itself does not
            // raise.
            set
            {
                if (this.IsOpen != value)
                {
                    if (value)
                    {
                        this.Open(true);
                    }
                    else
                    {
                        this.Store.Set(() => this.IsOpen, value);
                        this.IsOpenChanged?.Invoke(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// IsOpen ends up as the negation of Cancel. Cancel starts false, so with no Showing
        /// handler the popup opens.
        /// </summary>
        public void Open(bool showAll = false)
        {
            ShowingEventArgs e = new ShowingEventArgs(showAll);
            this.Showing?.Invoke(this, e);
            if (!e.Cancel)
            {
                this.Store.Set(() => this.IsOpen, true);
            }
            else
            {
                this.Store.Set(() => this.IsOpen, false);
            }
        }

        [Remote(Fetch = true)]
        public DirectSelectorModel<T> DirectSelector
        {
            get { return this.Store.Get(() => this.DirectSelector); }
            private set { this.Store.Set(() => this.DirectSelector, value); }
        }

        /// <summary>
        /// Write-only. Each assignment builds a new selector over the sequence and moves the
        /// Committed subscription off the old selector, so a replaced selector can no longer
        /// commit.
        /// </summary>
        public IEnumerable<T> Candidates
        {
            set
            {
                if (this.DirectSelector != null)
                {
                    this.DirectSelector.Committed -= this.directSelector_Committed;
                }

                this.DirectSelector = new DirectSelectorModel<T>(value);

                if (this.DirectSelector != null)
                {
                    this.DirectSelector.Committed += this.directSelector_Committed;
                }
            }
        }

        private void directSelector_Committed(object sender, EventArgs e)
        {
            this.Commit();
        }

        /// <summary>
        /// Does nothing while closed. The popup is closed before Committed is raised unless
        /// leaveOpen is set, and Committed is skipped when nothing is selected.
        /// </summary>
        public void Commit(bool leaveOpen = false)
        {
            if (this.IsOpen)
            {
                if (!leaveOpen)
                {
                    this.IsOpen = false;
                }

                if (this.DirectSelector.SelectedItem != null)
                {
                    this.Committed?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler<ShowingEventArgs> Showing;

        public event EventHandler Committed;
    }

    /// <summary>
    /// CancelEventArgs plus the ShowAll flag passed to Open, which handlers read to choose between
    /// all and filtered candidates.
    /// </summary>
    public class ShowingEventArgs : CancelEventArgs
    {
        public ShowingEventArgs(bool showAll)
        {
            this.ShowAll = showAll;
        }

        public bool ShowAll { get; private set; }
    }
}
