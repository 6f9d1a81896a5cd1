using System;
using System.IO;
using RenriNex.Interop.Gender;
using Xunit;

namespace ValreRix.Tests.Gender
{
    public class GenderTests
    {
        [Fact]
        public void VornamenAusDerNamensdateiWerdenErkanntUnbekannteNicht()
        {
            // NamesFile is static, so it is set only if it is still unset.
            if (GenderHelper.NamesFile == null)
                GenderHelper.NamesFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "names.txt");
            var helper = GenderHelper.GenderInstance;

            Assert.Equal(GenderResult.Male, helper.GetGender("Jürgen"));
            // Upper-case input still matches, so the lookup ignores case.
            Assert.Equal(GenderResult.Female, helper.GetGender("BÄRBEL"));
            Assert.Equal(GenderResult.Unisex, helper.GetGender("Kim"));
            Assert.Equal(GenderResult.NameUnknown, helper.GetGender("Xqzwrt"));
        }
    }
}
