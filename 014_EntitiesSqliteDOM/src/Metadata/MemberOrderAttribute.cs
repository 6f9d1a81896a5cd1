/*
 * Class-level attribute that stores member names in the order they are given. MemberNames returns
 * the same array instance that was passed to the constructor.
 */
using System;

namespace RenriNex.Entities
{
    [ AttributeUsage( AttributeTargets.Class ) ]
    public class MemberOrderAttribute : Attribute
    {
        private readonly string[] memberNames;

        public MemberOrderAttribute( params string[] memberNames )
		{
			this.memberNames = memberNames;
		}
		
		public string[] MemberNames
		{
			get { return memberNames; }
		}
	}
}
