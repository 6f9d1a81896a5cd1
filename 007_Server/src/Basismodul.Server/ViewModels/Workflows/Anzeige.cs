/*
 * Generic wrappers that the Workflow attribute places around a view model type T. AclWorkflow
 * checks the permissions named by AclWorkflowAttribute before resolving T. ItemansichtWorkflow
 * loads the referenced record and registers it so T can be built for it. The two footer workflows
 * pair T with a print or save footer. When AclWorkflow or ItemansichtWorkflow cannot continue,
 * they show a message and navigate back instead of resolving T.
 */
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using System;
using System.Data;
using System.Linq;
using System.Windows;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Acl names the permission needed to open the page. Aendern, when set, names the permission
    /// needed to edit; without it, the page opens with updates disabled.
    /// </summary>
    public class AclWorkflowAttribute : Attribute
    {
        private readonly string acl;

        public AclWorkflowAttribute(string acl = null)
        {
            this.acl = acl;
        }

        public string Acl
        {
            get
            {
                return this.acl;
            }
        }

        public string Aendern { get; set; }
    }

    [GenericWorkflowDefinition]
    public class AclWorkflow<T> : ContentViewModel where T : ViewModel
    {
        public AclWorkflow(ViewModel owner, UserSessionState state)
            : base(owner)
        {
            // A wait placeholder is shown until the permission check decides the content.
            this.Content = new WaitControlModel(this);

            var workflowType = typeof(T);
            var attr = AttributeHelper.FindAttribute<AclWorkflowAttribute>(workflowType);
            // Searches T first. While no attribute is found, it moves to the first generic
            // argument of the current type; for T = PageWorkflow<X> without the attribute, the
            // search moves on to X.
            while (attr == null)
            {
                workflowType = workflowType.GetGenericArguments()[0];
                attr = AttributeHelper.FindAttribute<AclWorkflowAttribute>(workflowType);
            }

            if (this.Resolve<UserSessionState>().User.GetAcl(attr.Acl))
            {
                // Registered before T is resolved, so the registration already exists when T is
                // built.
                if (attr.Aendern != null && !this.Resolve<UserSessionState>().User.GetAcl(attr.Aendern))
                {
                    this.RegisterInstance(new ViewModelProperties() { Access = ViewModelAccess.UpdateDisabled });
                }

                this.Content = this.Resolve<T>();
            }
            else
            {
                this.Resolve<IDialogService>().ShowMessageBox("Sie haben keine Berechtigung für diesen Bereich.", "Hinweis", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                this.Resolve<INavigationService>().BrowseBack();
            }
        }

        protected override void OnDisposing()
        {
            // Releases the content when the wrapper is disposed.
            this.Content = null;
        }
    }
    /// <summary>
    /// Zeigt einen Datensatz in einer ItemansichtViewModel an.
    /// </summary>
    [GenericWorkflowDefinition]
    public class ItemansichtWorkflow<T> : ContentViewModel where T : ViewModel
    {
        public ItemansichtWorkflow(ViewModel owner, ItemReferenceArgs args, BasisItemContext context) : base(owner)
        {
            var reference = args.GetReference();

            if (reference != null)
            {
                // By default, the item type is the type of the second parameter of T's first
                // constructor; for a constructor taking (ViewModel owner, Schüler schüler) it is
                // Schüler. ItemansichtAttribute.TypeItem overrides this.
                var itemType = typeof(T).GetConstructors().First().GetParameters().Skip(1).First().ParameterType;

                var itemansichtAttribute = AttributeHelper.FindAttribute<ItemansichtAttribute>(typeof(T));
                if (itemansichtAttribute?.TypeItem != null)
                {
                    itemType = itemansichtAttribute.TypeItem;
                }

                ItemBase item;
                // A configured fetcher loads the item itself; otherwise the transaction loads it
                // by type and reference. Either way, the transaction ends before T is built.
                if (itemansichtAttribute?.Fetcher != null)
                {
                    using (var transaction = context.BeginTransaction(IsolationLevel.ReadCommitted))
                    {
                        item = ((IItemFetcher)Activator.CreateInstance(itemansichtAttribute.Fetcher)).Fetch(transaction, reference);
                    }
                }
                else
                {
                    using (var transaction = context.BeginTransaction(IsolationLevel.ReadCommitted))
                    {
                        item = transaction.GetItem(itemType, reference);
                    }
                }

                if (item != null)
                {
                    // Registered on the owner rather than on this wrapper, together with Ansicht
                    // mode, before T is resolved. The item is registered under itemType even when
                    // a fetcher loaded it.
                    owner.RegisterInstance(itemType, item);
                    owner.RegisterInstance(ViewModelMode.Ansicht);

                    this.Content = this.Resolve<T>();
                }
                else
                {
                    this.Resolve<IDialogService>().ShowMessageBox("Der angeforderte Datensatz wurde nicht gefunden.", "Hinweis", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    this.Resolve<INavigationService>().BrowseBack();
                }
            }
            else
            {
                this.Resolve<IDialogService>().ShowMessageBox("Es wurde kein Datensatz angefordert.", "Hinweis", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                this.Resolve<INavigationService>().BrowseBack();
            }
        }
    }

    [GenericWorkflowDefinition]
    public class PrintFooterWorkflow<T> : FooterLayoutViewModel where T : ViewModel
    {
        public PrintFooterWorkflow(ViewModel owner) : base(owner)
        {
            // Shows T as content above the print footer.
            this.Content = this.Resolve<T>();
            this.Footer = this.Resolve<PrintViewSourceFooterViewModel>();
        }
    }

    /// <summary>
    /// Bietet Befehle zum Speichern und Löschen für das Content-ViewModel wobei die Selektion des Content-ViewModels überwacht wird und die entsprechenden Befehle nur dann zur Verfügung stehen, wenn das Content-ViewModel einen gültigen Datensatz enthält.
    /// </summary>
    [GenericWorkflowDefinition]
    public class SaveFooterWorkflow<T> : SaveFooterViewModel where T : ViewModel
    {
        /// <summary>
        /// T is resolved through the owner, because this instance cannot be used before its base
        /// constructor has run.
        /// </summary>
        public SaveFooterWorkflow(ViewModel owner)
            : base(owner, owner.Resolve<T>())
        {
        }
    }
}
