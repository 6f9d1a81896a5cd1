/*
 * Runs a caller-supplied action on a background thread while a dialog shows its title,
 * description, progress and cancel state. The action talks to the dialog only through
 * IProgressInfo, and every change to a bound property is posted to the SynchronizationContext
 * captured at construction. The dialog closes when DialogResult is set on that context: true when
 * the action finishes and false when it was cancelled. Cancelling is cooperative: OnCancel only
 * raises a flag under syncRoot, and the action must poll IsCancelled or throw CancelException to
 * stop.
 */
using System;
using System.Threading;
using RenriNex.ViewModels;
using System.Reflection;
using RenriNex.Remoting.Server;
using RenriNex.Remoting;

namespace RenriNex.ValreRix.Platform
{
	public class BackgroundWorkerDialogModel : DialogModel, IProgressInfo
	{
		private readonly object syncRoot = new object();
		private readonly Thread thread;
		private readonly SynchronizationContext currentSynchronizationContext;

		private bool canCancel;
		private bool isCancelled;
		private int progress;

		public BackgroundWorkerDialogModel(ViewModel owner, string title, Action<IProgressInfo> action, bool canCancel = false)
			: base(owner)
		{
			// Must be read here on the creating thread, because the worker thread does not inherit
			// this context.
			currentSynchronizationContext = SynchronizationContext.Current;

			thread = new Thread(new ThreadStart(() =>
			{
				try
				{
					action((IProgressInfo)this);

					Completed();
				}
				catch (CancelException)
				{
					// A CancelException ends the work like a normal finish, and Completed then
					// reports false if a cancel was requested.
					Completed();
				}
				catch (System.Exception exc)
				{
					// Any other failure is sent to the captured context, and no DialogResult is
					// set on this path.
					Error(exc);
				}
			}));

			// A background thread does not keep the process alive when the foreground threads end.
			thread.IsBackground = true;
			thread.Start();

			this.Title = title;

			// The field is the worker-side value read under syncRoot, and the property below is
			// the bound copy shown to the view.
			this.canCancel = canCancel;
			this.CanCancel = canCancel;
		}

		public string Title
		{
			get { return Store.Get(() => this.Title); }
			set { Store.Set(() => this.Title, value); }
		}

		public string Description
		{
			get { return Store.Get(() => this.Description); }
			set { Store.Set(() => this.Description, value); }
		}

		public int Progress
		{
			get { return Store.Get(() => this.Progress); }
			set { Store.Set(() => this.Progress, value); }
		}

		public bool CanCancel
		{
			get { return Store.Get(() => this.CanCancel); }
			set { Store.Set(() => this.CanCancel, value); }
		}

		protected override void OnCancel()
		{
			lock (syncRoot)
			{
				// A cancel press while cancelling is disabled is ignored, and turning CanCancel
				// off hides the button after the first accepted press.
				if (canCancel)
				{
					isCancelled = true;
					CanCancel = false;
				}
			}
		}

		void Error(Exception ex)
		{
			// Throwing inside the posted delegate raises the failure on the captured context's
			// thread, wrapped so the original exception stays the inner one.
			currentSynchronizationContext.BeginInvoke(delegate()
			{
				// Schmeiß den Expception mal auf den Mainthread
				throw new TargetInvocationException(ex);
			});
		}

		private void Completed()
		{
			currentSynchronizationContext.BeginInvoke(delegate()
            {
                // The flag is read under the lock on the context's thread, so a cancel that
                // arrives after the action returned still gives false.
                bool? dr = null;
                lock (syncRoot)
                {
                    if (isCancelled)
                    {
                        dr = false;
                    }
                    else
                    {
                        dr = true;
                    }
                }

                this.DialogResult = dr;
            });
		}

		#region IProgressInfo Members

		void IProgressInfo.SetDescription(string description)
		{
			currentSynchronizationContext.BeginInvoke(delegate()
			{
				Description = description;
			});
		}

		void IProgressInfo.ReportProgress(int progress)
		{
			// Only changed values are posted: reporting 40, 40, 41 posts two updates. The field is
			// written only from the worker, so it takes no lock.
			if (progress != this.progress)
			{
				this.progress = progress;

				currentSynchronizationContext.BeginInvoke(delegate()
				{
					Progress = progress;
				});
			}
		}

		void IProgressInfo.SetCanCancel(bool canCancel)
		{
			lock (syncRoot)
			{
				this.canCancel = canCancel;

				// Turning cancellation off also drops any pending request, so IsCancelled reads
				// false until cancel is enabled and pressed again.
				if (!canCancel)
				{
					isCancelled = false;
				}

				currentSynchronizationContext.BeginInvoke(delegate()
				{
					CanCancel = canCancel;
				});
			}
		}

		bool IProgressInfo.IsCancelled
		{
			get
			{
				lock (syncRoot)
				{
					return isCancelled;
				}
			}
		}

		/// <summary>
		/// Both helpers wrap this dialog's IProgressInfo, one with a step count and one with a
		/// progress range and description.
		/// </summary>
		public ProgressStepInfo CreateSteps(int stepCount)
		{
			return new ProgressStepInfo((IProgressInfo)this, stepCount);
		}

		public IProgressInfo CreateSubProgress(int progressFrom, int progressTo, string description)
		{
			return new SubProgressInfo((IProgressInfo)this, progressFrom, progressTo, description);
		}


		#endregion
	}
}
