/*
 * Wraps a model object in a PlatformViewModel whose property view models come from
 * BasismodulValueViewModelFactory layered over ValueViewModelFactory. The generic subclass adds a
 * typed Model for callers that know the model's type.
 */
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
    public class BasismodulValueViewModel<T> : BasismodulValueViewModel
    {
        private readonly T model;

        public BasismodulValueViewModel(ViewModel owner, T model) :
            base(owner, model)
        {
            this.model = model;
        }

        public T Model => model;
    }

    public class BasismodulValueViewModel : PlatformViewModel
    {
        public BasismodulValueViewModel(ViewModel owner, object model) :
            base(owner, model, new BasismodulValueViewModelFactory(new ValueViewModelFactory()))
        {
        }

        /// <summary>
        /// Overridden only to carry the Remote attribute with Fetch set to false; the value still
        /// comes from the base.
        /// </summary>
        [RemoteAttribute(Fetch=false)]
        public override object Model => base.Model;

        /// <summary>
        /// Displays the wrapped model's own text.
        /// </summary>
        public override string ToString()
        {
            return Model.ToString();
        }
    }
}
