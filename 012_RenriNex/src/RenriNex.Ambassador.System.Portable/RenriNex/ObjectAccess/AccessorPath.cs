/*
 * Resolves a property path against an object by splitting off its last segment. The prefix is
 * resolved recursively to a head object, and an accessor for the last segment reads, writes or
 * inspects that head. The head is computed once in the constructor, so later changes along the
 * path are not seen.
 */
using System;
using System.Text.RegularExpressions;

namespace RenriNex.ObjectAccess
{
    class AccessorPath
    {
        private readonly object headValue;
        private readonly IAccessor accessor;

        public AccessorPath(object obj, string path)
        {
	        if (String.IsNullOrEmpty(path))
	        {
				accessor = new RootAccessor();
				headValue = obj;
				return;
	        }

			// For "A[2].C" the segment ".C" matches the property pattern and the head path is
			// "A[2]". That in turn matches "[2]" with head "A". A last segment such as "[]" or
			// ".*" matches neither pattern and throws.
			var match = new Regex(PropertyAccessor.Pattern).Match(path);
			if (match.Success)
				accessor = new PropertyAccessor(match.Value);
			else
			{
				match = new Regex(CollectionAccessor.Pattern).Match(path);
				if (match.Success)
					accessor = new CollectionAccessor(match.Value);
				else
					throw new ArgumentException(path);
			}

            var p = path.Substring(0, path.Length - match.Value.Length);

            this.headValue = new AccessorPath(obj, p).GetValue();
        }

        public object GetValue()
        {
            if (this.headValue == null)
                return null;

            return this.accessor.GetValue(this.headValue);
        }

        public void SetValue(object value)
        {
            if (this.headValue != null)
                this.accessor.SetValue(this.headValue, value);
        }

        public Type GetReferenceType()
        {
            if (this.headValue == null)
                return typeof(Object);

            return this.accessor.GetReferenceType(this.headValue);
        }

        public bool IsReadOnly()
        {
            if (this.headValue == null)
                return true;

            return this.accessor.IsReadOnly(this.headValue);
        }

        public object GetHeadValue()
        {
            return this.headValue;
        }

        public string GetTailPropertyName()
        {
            return this.accessor.GetName();
        }
     }
}
