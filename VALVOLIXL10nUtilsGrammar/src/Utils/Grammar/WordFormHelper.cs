/*
 * Picks the noun form that matches a count: ChooseNoun forwards to the three-form Russian rule,
 * which looks at the last two digits, while the English and German methods share a two-form check
 * for exactly one.
 */
namespace VALVOLIX.L10n.Utils.Grammar {
    public static class WordFormHelper {
        public static string ChooseNoun(long quantity, string nounForm1, string nounForm2, string nounForm3) {
            return RussianChooseNoun(quantity, nounForm1, nounForm2, nounForm3);
        }

        public static string EnglishChooseNoun(long quantity, string nounForm1, string nounForm2) {
            return ChooseFrom2Forms(quantity, nounForm1, nounForm2);
        }

        public static string GermanChooseNoun(long quantity, string nounForm1, string nounForm2) {
            return ChooseFrom2Forms(quantity, nounForm1, nounForm2);
        }

        public static string RussianChooseNoun(long quantity, string nounForm1, string nounForm2, string nounForm3) {
            // Counts ending in 11–19 always take the third form, so 112 gives 12/10 = 1 and
            // nounForm3, while 21 falls through to nounForm1.
            if (quantity%100/10 == 1)
            {
                return nounForm3;
            }

            // Negative counts give a negative remainder, so they reach the default case.
            switch (quantity%10)
            {
                case 1:
                    return nounForm1;
                case 2:
                case 3:
                case 4:
                    return nounForm2;
                default:
                    return nounForm3;
            }
        }

        private static string ChooseFrom2Forms(long quantity, string nounForm1, string nounForm2) {
            // Only exactly 1 is singular, so 0 and negative counts take nounForm2.
            return quantity == 1 ? nounForm1 : nounForm2;
        }
    }
}
