/*
 * Builds combo box candidates from an enum type. The constructor takes the values returned by
 * GetEnumValues2, keeps those accepted by the optional predicate and wraps each one in an
 * EnumCandidate. EnumCandidate reads an EnumComboBoxDescriptionAttribute from the matching enum
 * field and falls back to the member name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RenriNex.ViewModels
{
    public class EnumComboBoxModel : ComboBoxModel
	{
		private readonly IEnumerable<ComboBoxCandidate> candidates;

		public EnumComboBoxModel(ViewModel owner, Type propertyType, Func<Enum, bool> predicateCandidate = null)
			: base(owner)
		{
			if (predicateCandidate == null)
			{
				// Without a predicate, every enum value is kept.
				predicateCandidate = e => true;
			}

			this.candidates = propertyType
				.GetEnumValues2()
				.Where(predicateCandidate)
				.Select(enumValue => new EnumCandidate(enumValue))
				.ToArray();
		}

		public override IEnumerable<ComboBoxCandidate> Candidates
		{
			get { return candidates; }
		}
	}

    public class EnumCandidate :
        ComboBoxCandidate
    {
        private readonly Enum value;
        private readonly EnumComboBoxDescriptionAttribute description;

        public EnumCandidate(Enum value)
        {
            this.value = value;
            if (value != null)
            {
                // The field is found by member name, so the attribute must sit on the enum member
                // itself.
                this.description = value.GetType().GetField(this.Name).FindAttribute<EnumComboBoxDescriptionAttribute>();
            }
        }

        public override object Value
        {
            get { return this.value; }
        }

        /// <summary>
        /// Order for the list entry is "[leer]" for null, then CandidateText, then the attribute's
        /// Text, then the bare name. A member Red without the attribute therefore lists as "Red".
        /// </summary>
        public override string DisplayStringCandidate
        {
            get
            {
                if (this.value == null)
                {
                    return "[leer]";
                }

                if ((this.description != null) && (this.description.CandidateText != null))
                {
                    return this.description.CandidateText;
                }

                if (this.description != null)
                {
                    return this.description.Text;
                }

                return this.Name;
            }
        }

        /// <summary>
        /// The chosen value uses the attribute's Text and never CandidateText. Without the
        /// attribute the name is bracketed, so Red shows as "(Red)", and null shows as empty.
        /// </summary>
        public override string DisplayStringValue
        {
            get
            {
                if (this.value == null)
                {
                    return string.Empty;
                }

                if (this.description != null)
                {
                    return this.description.Text;
                }

                return string.Format("({0})", this.Name);
            }
        }


        private string Name
        {
            get
            {
                if (this.value == null)
                {
                    return null;
                }
 
                return Enum.GetName(value.GetType(), value);
            }
        }
    }
}
