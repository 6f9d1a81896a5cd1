/*
 * Base for member descriptions whose property must be backed by a private instance field. The
 * check runs once, when the description is constructed.
 */
using System;
using System.Reflection;

namespace RenriNex.Entities
{
    public abstract class NoSetterMemberDescription : MemberDescription
    {
        public NoSetterMemberDescription( PropertyInfo propInfo, MemberAttribute attribute )
            : base( propInfo, attribute )
        {
            // The expected field name is the property name with its first letter lowercased, so
            // property Count needs a field named count. Only fields declared on the property's own
            // declaring type count.
            if ( propInfo.DeclaringType.GetField( propInfo.Name.Substring( 0, 1 ).ToLower() + propInfo.Name.Substring( 1 ), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) == null )
            {
                throw new InvalidOperationException( string.Format( "Property hat kein korrespondierendes Feld: {0} ({1})", propInfo.Name, propInfo.DeclaringType ) );
            }
        }
    }
}
