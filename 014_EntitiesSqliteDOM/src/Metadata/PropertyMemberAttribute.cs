/*
 * Attribute whose member description is a PropertyMemberDescription built from the tagged property
 * and this attribute.
 */
using System.Reflection;

namespace RenriNex.Entities
{
public class PropertyMemberAttribute : MemberAttribute
	{
        public override MemberDescription CreateMemberDescription( PropertyInfo propInfo )
		{
			return new PropertyMemberDescription( propInfo, this );
		}
	}
}
