using System;
using System.Data;
using System.Linq;
using RenriNex.Entities;
using RenriNex.Remoting.Server;
using RenriNex.ValreRix.Basismodul;

namespace ValreRix.ServerCore {
    /// <summary>
    /// Der angemeldete Benutzer (Tabelle User der Datenbank): Anmeldung, Anzeigename, Passwort ändern.
    /// Ohne Benutzer (erster Start der Administration) kein Anzeigename und kein Passwort zu ändern.
    /// </summary>
    public class UserService : IUserService {
        readonly IConfigurationService configurationService;
        readonly string userName;

        public UserService(IConfigurationService configurationService, User user) {
            this.configurationService = configurationService;
            userName = user?.UserName;
            DisplayName = string.IsNullOrEmpty(user?.DisplayName) ? userName : user.DisplayName;
        }

        public string DisplayName { get; }

        public bool CanChangePassword => userName != null;

        public void ChangePassword(string newPassword) {
            using (var context = CreateContext()) {
                Find(context, userName).Password = newPassword;
                context.Save(IsolationLevel.ReadCommitted);
            }
        }

        public bool IsValid(string password) {
            using (var context = CreateContext()) {
                return Find(context, userName)?.IsValid(password) ?? false;
            }
        }

        BasisItemContext CreateContext() => configurationService.CreatePersistenceServiceFactory().CreatePersistenceService(null).CreateContext(null);

        /// <summary>Benutzer mit diesem Namen (ohne Unterschied der Groß-/Kleinschreibung) und gültigem Passwort, sonst null und der Grund</summary>
        public static User Authenticate(IConfigurationService configurationService, string userName, string password, out string authError) {
            using (var context = configurationService.CreatePersistenceServiceFactory().CreatePersistenceService(null).CreateContext(null)) {
                var user = Find(context, userName);

                authError = user == null || !user.IsValid(password ?? "") ? "Benutzername oder Passwort ist falsch." : null;

                return authError == null ? user : null;
            }
        }

        /// <summary>Gibt es schon Benutzer? (Die Administration legt beim ersten Start den ersten an.)</summary>
        public static bool AnyUser(IConfigurationService configurationService) {
            using (var context = configurationService.CreatePersistenceServiceFactory().CreatePersistenceService(null).CreateContext(null))
            using (var transaction = context.BeginTransaction(IsolationLevel.ReadCommitted)) {
                return transaction.Query<User>().Any();
            }
        }

        static User Find(BasisItemContext context, string userName) {
            using (var transaction = context.BeginTransaction(IsolationLevel.ReadCommitted)) {
                return transaction.Query<User>().ToList().FirstOrDefault(u => string.Equals(u.UserName, userName, StringComparison.CurrentCultureIgnoreCase));
            }
        }
    }
}
