// Namespaces that using lines of 021 name and of which nothing is used: they exist, empty.
namespace RenriNex.Schema { }
namespace RenriNex.Entities.Queryable { }
namespace RenriNex.ValreRix.Basismodul.Server.ViewModels { }
