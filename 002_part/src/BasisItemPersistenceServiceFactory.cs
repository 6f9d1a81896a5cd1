/*
 * Configures the generic item persistence factory for BasisItemContext with the Firebird schema
 * updater, a BasisItemContextFactory built from the given parameter, and an NhDataAccessFactory.
 */
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
    public class BasisItemPersistenceServiceFactory : ItemPersistenceServiceFactory<BasisItemContext>
    {
        public BasisItemPersistenceServiceFactory(IConnectionDescription connectionDescription, BasisItemContextParam param)
            : base(connectionDescription, new FbBasismodulDatenbankanpassung(), new BasisItemContextFactory(param), new NhDataAccessFactory())
        {
        }
    }
}
