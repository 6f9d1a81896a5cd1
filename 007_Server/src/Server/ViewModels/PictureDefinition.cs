using RenriNex.Entities;
using RenriNex.Remoting;
using System;
#if !NETSTANDARD
using System.Windows;
#endif

namespace RenriNex.ValreRix.Basismodul
{
	[JsonSerializable]
	public class PictureDefinition : IValueDefinition
	{
		public string Base64Image { get; set; }

		public byte[] Buffer
		{
			set
			{
				this.Base64Image = Convert.ToBase64String(value);
			}
		}

		public object GetValue() => Convert.FromBase64String(Base64Image);

		public static PictureDefinition CreateDefinition(object value, Type type)
		{
			if (type == typeof(object) && typeof(Picture) == value?.GetType() || type != typeof(object) && typeof(Picture) == type)
			{
				if (value != null)
				{
					return new PictureDefinition { Buffer = (value as Picture).Bytes };
				}
				else
				{
					return null;
				}
			}
			else
			{
				return null;
			}
		}
	}

}
