/*
 * Firebird dialect whose native identifier generator is CustomSequenceGenerator.
 */
using System;
using NHibernate.Dialect;

namespace RenriNex.Entities
{
    internal class CustomFirebirdDialect:FirebirdDialect
    {
        public override Type NativeIdentifierGeneratorClass => typeof(CustomSequenceGenerator);
    }
}
