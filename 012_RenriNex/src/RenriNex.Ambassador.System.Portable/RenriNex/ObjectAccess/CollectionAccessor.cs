/*
 * Read-only accessor for an indexed segment such as "[2]", returning the element at that position
 * of an enumerable.
 */
using System;
using System.Collections;
using System.Linq;

namespace RenriNex.ObjectAccess
{
    class CollectionAccessor : IAccessor
    {
        public const string Pattern = @"\[\d+\]$";
        private int index;

        public CollectionAccessor(string s)
        {
            // Splitting "[12]" on both bracket characters with empty entries removed leaves "12",
            // which is parsed to 12.
            var ss = s.Split("[]".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            this.index = int.Parse(ss[0]);
        }

        public object GetValue(object obj)
        {
            // Walks the sequence, so the cost grows with the index. An index past the end yields
            // null.
            return ((IEnumerable)obj).Cast<object>().Skip(this.index).FirstOrDefault();
        }

        public void SetValue(object obj, object value)
        {
            throw new NotImplementedException();
        }

        public Type GetReferenceType(object obj)
        {
            throw new NotImplementedException();
        }

        public bool IsReadOnly(object obj)
        {
            return true;
        }

        public string GetName()
        {
            throw new NotImplementedException();
        }
    }
}
