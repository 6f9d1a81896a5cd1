using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
    public class PictureMemberAttributeAttribute : ConvertedColumnMemberAttribute
    {
        public PictureMemberAttributeAttribute() : base(typeof(PictureFieldConverter)) { }
    }
}
