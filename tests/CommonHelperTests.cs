using QuaroDor;
using Xunit;

namespace NorvoZa.Tests
{
    public class CommonHelperTests
    {
        /// <summary>
        /// The phone check that registering, resetting the password and changing the phone make
        /// before sending an SMS code, and the English-word check.
        /// </summary>
        [Fact]
        public void CommonHelperValidatesMobilePhonesAndEnglishWords()
        {
            Assert.True(CommonHelper.ValidateMobilePhone("13800138000"));
            Assert.True("19912345678".ValidateMobilePhone());
            Assert.False(CommonHelper.ValidateMobilePhone("12800138000"));
            Assert.False(CommonHelper.ValidateMobilePhone("1380013800"));
            Assert.False(CommonHelper.ValidateMobilePhone(null));

            Assert.True(CommonHelper.ValidateEnglishLetter("Hello"));
            Assert.True(CommonHelper.ValidateEnglishLetter("don't"));
            Assert.False(CommonHelper.ValidateEnglishLetter(","));
            Assert.False(CommonHelper.ValidateEnglishLetter("你好"));
        }
    }
}
