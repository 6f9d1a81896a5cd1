/*
 * Marks a member as a column whose values pass through PictureFieldConverter.
 */
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
    public class PictureMemberAttribute : ConvertedColumnMemberAttribute
    {
        public PictureMemberAttribute() : base(typeof(PictureFieldConverter)) { }
    }
}
