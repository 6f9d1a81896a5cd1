/*
 * Shows one ErzbPerson as its own page, with ErzbPersonFetcher named in the attribute as the item
 * loader and access tied to the SchuelerLesen ACL entry. The ViewModelMode given at construction
 * decides whether the children and further-contact sections appear. Only default(ViewModelMode)
 * shows them and builds their nested models through Store. Any other mode collapses them and makes
 * Kinder and WeitereBezugspersonen return null. Ort and Ortsteil lookup models are built over the
 * same person.
 */
using System.Collections.Generic;
using System.ComponentModel;
using RenriNex.ViewModels;
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using System.Windows;
using ClosedXML.Excel;

namespace RenriNex.ValreRix.Basismodul
{
    [Workflow(typeof(AclWorkflow<>), typeof(ItemContextWorkflow<>), typeof(PageWorkflow<>), typeof(SaveWorkflow<>), typeof(SaveFooterWorkflow<>), typeof(ItemansichtWorkflow<>))]
    [AclWorkflow("SchuelerLesen")]
    [Itemansicht(Fetcher = typeof(ErzbPersonFetcher))]
    [DisplayName("Sorgeberechtigte Person")]

    public class ElternansichtViewModel : PersonViewModel
    {
        private readonly ErzbPerson erzbPerson;
        private readonly ViewModelMode mode;

        public ElternansichtViewModel(ViewModel owner, ErzbPerson erzbPerson, ViewModelMode mode) : base(owner, erzbPerson)
        {
            this.erzbPerson = erzbPerson;
            this.mode = mode;
        }

        public Visibility VisibilityNeu => Visibility.Collapsed;
        /// <summary>
        /// Must stay in step with the Kinder property below, which returns null under the same
        /// condition, so a hidden section never has a model behind it.
        /// </summary>
        public Visibility VisibilityKinder => mode != default(ViewModelMode) ? Visibility.Collapsed : Visibility.Visible;
        public Visibility VisibilityWeitereBezugspersonen => mode != default(ViewModelMode) ? Visibility.Collapsed : Visibility.Visible;

        public ViewModel Kinder => mode != default(ViewModelMode) ? null :
            Store.GetDefault<ViewModel, IEnumerable<SchülerBewegung>>(() => Kinder, () => erzbPerson.Kinder);
        public ViewModel WeitereBezugspersonen => mode != default(ViewModelMode) ? null :
            Store.GetDefault<ViewModel, IEnumerable<ErzbPerson>>(() => WeitereBezugspersonen, () => erzbPerson.WeitereBezugspersonen);

        public OrtLookupModel Ort =>
            Store.GetConst(() => Ort,
            () =>
            {
                return new OrtLookupModel(this, erzbPerson);
            });

        public OrtsteilLookupModel Ortsteil =>
            Store.GetConst(() => Ortsteil,
            () =>
            {
                return new OrtsteilLookupModel(this, erzbPerson);
            });
    }
}
