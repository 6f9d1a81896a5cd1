/*
 * Lets a signed-in user pick the school (Schule) to work in as mandant. Mandanten queries every
 * school with its letterhead bitmap and users. It then keeps, in memory, the schools where some
 * user matches the browser session's user name and password. Each item's Choose command stores the
 * choice in the user session state, tags log output with the school name and navigates to the
 * redirect target. Its Briefkopf property renders a small letterhead preview.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using log4net;
using RenriNex.Entities;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using RenriNex.ValreRix.Platform;

namespace RenriNex.ValreRix.Basismodul
{
	[Workflow]
    public class MandantChooserViewModel : ViewViewModel
    {
		/// <summary>
		/// One static logger is shared by the outer and the nested class.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(typeof(MandantChooserViewModel));

		public class MandantChooserItemViewModel : ModelViewModel
        {
			private readonly Schule mandant;

			public MandantChooserItemViewModel(ViewModel owner, Schule mandant) : base(owner, mandant)
            {
				this.mandant = mandant;
            }

			public ICommand Choose
			{
				// A school that fails IsMandantenfaehigValid is still accepted when it is the only
				// school in the database. Otherwise the user sees only a notice and no navigation
				// happens.
				get { return Store.GetCommand(() => Choose, () => 
                {
                    var userSessionState = Resolve<UserSessionState>();
					if (mandant.IsMandantenfaehigValid)
					{
						log.Info("Choosen mandant: " + mandant.Schulname + ", " + mandant.Schulname2);
						// This sets a log4net thread context property, so later log lines on this
						// thread carry the chosen school's names.
						ThreadContext.Properties["Mandant"] = mandant.Schulname + ", " + mandant.Schulname2;
						userSessionState.HasChosenMandant = true;
						userSessionState.MandantId = mandant.Id;
						Resolve<INavigationService>().BrowseTo(Resolve<RedirectionArgs>().Target);
				    }
					else
					{
						// The item holds no context, so this branch opens its own context and
						// transaction just to count the schools.
						using (var context = Resolve<IConfigurationService>().CreatePersistenceServiceFactory().CreatePersistenceService().CreateContext())
                        using (var transaction = context.BeginTransaction())
						{
							if (transaction.Query<Schule>().Count() == 1)
							{
								log.Info("Choosen mandant: " + mandant.Schulname + ", " + mandant.Schulname2);
								ThreadContext.Properties["Mandant"] = mandant.Schulname + ", " + mandant.Schulname2;
								userSessionState.HasChosenMandant = true;
								userSessionState.MandantId = mandant.Id;
								Resolve<INavigationService>().BrowseTo(Resolve<RedirectionArgs>().Target);
							}
							else
							{
							    Resolve<IDialogService>().ShowMessageBox(
							        "Die Schule ist nicht mandantenfähig und kann daher nicht ausgewählt werden.",
							        "Hinweis",
							        MessageBoxButton.OK,
							        MessageBoxImage.Information,
							        MessageBoxResult.None,
							        MessageBoxOptions.None);
							}
						}
                    }
			    });}
			}

			public virtual Picture Briefkopf
			{
                get
                {
                    if (mandant.Briefkopf != null)
					{
						try
						{
							var src = mandant.Briefkopf.GetAsBitmapSource();
							// Each axis is scaled by 48 divided by its DPI. For example, an image
							// at 96 DPI is scaled by 0.5 and one at 300 DPI by 0.16.
							const double h = 48;
							return new Picture(new TransformedBitmap(src, 
								new ScaleTransform
							{
								ScaleX = h/src.DpiX,
								ScaleY = h/src.DpiY
							}));
                    	}
						catch (Exception exception)
						{
							// Any failure to decode or scale the letterhead is logged as a warning
							// and yields no picture instead of an exception.
							log.Warn(exception.Message, exception);
							return null;
						}
					}
					return null;
				}
			}
        }


		private readonly RedirectionArgs redirectionArgs;
        public MandantChooserViewModel(ViewModel owner, RedirectionArgs redirectionArgs) 
			: base(owner)
		{
            this.redirectionArgs = redirectionArgs;
        }

	    public System.Collections.Generic.IEnumerable<MandantChooserItemViewModel> Mandanten
		{
			get { return Store.GetConst(() => Mandanten, 
                () =>
			    {
			        using (var context = Resolve<IConfigurationService>().CreatePersistenceServiceFactory().CreatePersistenceService().CreateContext())
			        using (var transaction = context.BeginTransaction())
			        {
			            var browserSessionState = Resolve<BrowserSessionState>();
			            // ToList runs the query before Where, so the user name and password check
			            // happens in memory over the fetched Users. User names compare
			            // case-insensitively under the current culture.
			            return transaction.Query<Schule>().Fetch(x => x.BriefkopfBitmap).FetchMany(x => x.Users).OrderBy(s => s.Schulname).ToList().Where(
			                schule => schule.Users.Any(u => string.Equals(u.UserName, browserSessionState.UserName, StringComparison.CurrentCultureIgnoreCase) 
									&& u.IsValid(browserSessionState.Password))).Select(schule => new MandantChooserItemViewModel(this, schule)).ToList();
			        }
			    });}
		}

        public bool ExistsMandant
        {
			// True when at least one school passes the user check in Mandanten.
			get { return Mandanten.Count() > 0; }
        }
    }
}
