using VALVOLIX.L10n.Utils.Grammar;
using Xunit;

namespace VALVOLIX.Tests
{
    public class WordFormHelperTests
    {
        /// <summary>
        /// Teens take the third form whatever their last digit, so 111 gives правил. Negative
        /// quantities also give правил.
        /// </summary>
        [Theory]
        [InlineData(1, "правило")]
        [InlineData(21, "правило")]
        [InlineData(3, "правила")]
        [InlineData(5, "правил")]
        [InlineData(12, "правил")]
        [InlineData(111, "правил")]
        [InlineData(-1, "правил")]
        public void RussianNounFormFollowsLastDigitsAndTeens(long quantity, string expected)
        {
            Assert.Equal(expected, WordFormHelper.ChooseNoun(quantity, "правило", "правила", "правил"));
        }

        [Fact]
        public void EnglishAndGermanTakeSingularOnlyForOne()
        {
            Assert.Equal("rule", WordFormHelper.EnglishChooseNoun(1, "rule", "rules"));
            // Zero takes the plural.
            Assert.Equal("Regeln", WordFormHelper.GermanChooseNoun(0, "Regel", "Regeln"));
        }
    }
}
