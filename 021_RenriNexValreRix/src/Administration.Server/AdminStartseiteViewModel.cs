/*
 * Builds the admin start page from the admin server state and the item database. The constructor
 * reads the schools and the user count once inside a read-committed transaction, then binds to the
 * session collection and the user-server status so that SessionCount and IsOffline raise change
 * notifications when those sources change. School counts are derived from the cached list, the
 * last backup date is computed once and cached, and the commands request a shutdown or navigate to
 * other admin pages through the navigation service.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Input;
using RenriNex.Ambassador.Platform;
using RenriNex.Bind;
using RenriNex.Entities;
using RenriNex.ValreRix.Basismodul;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.Schema;
using RenriNex.ViewModels;
using ValreRix;

namespace RenriNex.ValreRix.Administration;

[Workflow()]
public class AdminStartseiteViewModel : ViewViewModel
{
    private readonly IAdminServerState serverState;
    private readonly BrowserSessionCollection userSessions;
    private readonly BasisItemContext context;
    private readonly IEnumerable<Schule> schulen;
    private readonly int userCount;

    public AdminStartseiteViewModel(ViewModel owner) : base(owner)
    {
        // Every later property reads through serverState, so this must resolve before the bindings
        // below are set up.
        serverState = Resolve<IAdminServerState>()!;
        this.userSessions = serverState.BrowserSessions;

        context = Resolve<ItemPersistenceService<BasisItemContext>>()!.CreateContext(this);
        // This is a snapshot: schools or users added later are not counted until a new page view
        // model is created.
        using (var t = context.BeginTransaction(IsolationLevel.ReadCommitted))
        {
            // ToList materialises the schools while the transaction is still open, so SchuleCount
            // and SchuleAktiviertCount can read them after the transaction is disposed.
            this.schulen = t.Query<Schule>().ToList();
            this.userCount = t.Query<User>().Count();
        }

        // When ActiveSessionCount changes on the session collection, the action raises
        // SessionCount, which reads the same value.
        Bind.ValueBindingHelper.ToSource(Bind.ValueBindingHelper.BindAction(this, delegate
        {
            RaisePropertyChanged(() => this.SessionCount);
        }), userSessions, x => x.ActiveSessionCount);

        Bind.ValueBindingHelper.ToSource(Bind.ValueBindingHelper.BindAction(this, delegate
        {
            RaisePropertyChanged(() => this.IsOffline);
        }), serverState, x => x.UserServerStatus);
    }

    #region Live view model

    public int SchuleCount
    {
        get
        {
            return schulen.Count();
        }
    }
    public int SchuleAktiviertCount
    {
        get
        {
            // This filters the cached list on every read and counts only schools whose licence
            // status is Active, so for example 5 schools with 3 active give 3.
            return schulen.Where(schule => schule.LizenzStatus == LizenzStatus.Active).Count();
        }
    }
    public int UserCount
    {
        get
        {
            return this.userCount;
        }
    }

    public string DatumLetzteSicherung
    {
        get
        {
            // GetConst keeps the first computed string, so the backup files are read only once per
            // view model and later backups do not show until it is recreated.
            return Store.GetConst(() => DatumLetzteSicherung, delegate
            {
                try
                {
                    // The backups are ordered by last write time, newest first; the newest file's
                    // time is formatted with the short "g" pattern, and "keine" is passed as the
                    // alternative value.
                    return serverState.GetAutoBackups().OrderByDescending(file => File.GetLastWriteTime(file)).FirstOrDefault().Safe(file => File.GetLastWriteTime(file).ToString("g"), "keine");
                }
                catch (IOException ex)
                {
                    // File access errors are turned into display text instead of being thrown, so
                    // the page still renders when the backup folder cannot be read.
                    return "konnte nicht ermittelt werden: " + ex.Message;
                }
                catch (UnauthorizedAccessException ex)
                {
                    return "konnte nicht ermittelt werden: " + ex.Message;
                }
            });
        }
    }
    #endregion

    public int SessionCount => this.userSessions.ActiveSessionCount;

    public bool IsOffline => serverState.UserServerStatus == UserServerStatus.NotRunning;

    /// <summary>
    /// The update view model is created once on first read and then reused.
    /// </summary>
    public UpdateViewModel Update => Store.GetConst(() => Update, () => new UpdateViewModel(this, serverState.Update));
    public ICommand? CommandShutdown => Store.GetCommand(() => CommandShutdown, delegate()
    {
        serverState.RequestShutdown();
    });

    public ICommand? CommandBackupRestore => Store.GetCommandBrowseTo(() => CommandBackupRestore, Resolve<INavigationService>()!, typeof(AdminBackupRestoreViewModel));

    #region Navigation

    public ICommand? GoToBenutzerübersicht => Store.GetCommandBrowseTo(() => GoToBenutzerübersicht, Resolve<INavigationService>()!, typeof(BenutzerübersichtViewModel));

    public ICommand? GoToMandantenübersicht => Store.GetCommandBrowseTo(() => GoToMandantenübersicht, Resolve<INavigationService>()!, typeof(MandantenübersichtViewModel));
    public ICommand? GoToSessionÜbersicht => Store.GetCommandBrowseTo(() => GoToSessionÜbersicht, Resolve<INavigationService>()!, typeof(SessionÜbersichtViewModel));
    #endregion

    /// <summary>
    /// This runs the same RequestShutdown call as CommandShutdown.
    /// </summary>
    public ICommand? CommandRestart => Store.GetCommand(() => CommandRestart, delegate()
    {
        this.serverState.RequestShutdown();
    });
}
