using System;

namespace RenriNex.Entities
{
    static class MemberDescriptionExtensions
    {
        /// <summary>
        /// Calls the action if the member description is a T; returns the member description for the next test.
        /// </summary>
        public static MemberDescription As<T>(this MemberDescription memberDescription, Action<T> action)
            where T : MemberDescription
        {
            if (memberDescription is T)
            {
                action((T)memberDescription);
            }
            return memberDescription;
        }
    }
}
