/*
 * Checks StringFilter's static filters and TrackData.FilterTrackData against fixed inputs and
 * expected strings. The cases cover removing delimited parts, what an unclosed delimiter gives,
 * case-insensitive masking and replacing, and that replacing ends when the new text contains the
 * old or the old is empty.
 */
using System.Threading.Tasks;
using Xunit;
using Filter = StringFilter.StringFilter;

namespace LyricsEngine.Tests
{
    public class FilterTests
    {
        [Fact]
        public void DelimitedPartsAreRemoved()
        {
            Assert.Equal("a bold word", Filter.FilterMarkupTags(true, "a <b>bold</b> word"));
            Assert.Equal("Song ", Filter.FilterBraces(true, "Song [Remix]"));
            Assert.Equal("Song ", Filter.FilterBrackets(true, "Song {Edit}"));
            Assert.Equal("Song ", Filter.FilterParentheses(true, "Song (Live)"));
            Assert.Equal("x = 1; y = 2;  z", Filter.FilterComments(true, "x = 1; // note\ny = 2; /* c */ z"));
            // Each of "(b)", "[c]", "{d}" and "<e>" goes, and the four spaces between them stay.
            Assert.Equal("a    f", Filter.ExplicitFilter(true, "a (b) [c] {d} <e>f", "(", "[", "{", "<"));
            // The removed span runs from "<b" past the nested "<i>" to the ">" that closes it, so
            // nesting is counted rather than stopping at the first ">".
            Assert.Equal("hello  z  w", Filter.FilterMarkupTags(true, "hello <b <i> y> z <u> w"));
        }

        [Fact]
        public void AnUnclosedDelimiterGivesTheOriginalOrNothing()
        {
            // With true as the first argument an unclosed "(" returns the input unchanged; with
            // false, an empty string.
            Assert.Equal("Song (Live", Filter.FilterParentheses(true, "Song (Live"));
            Assert.Equal("", Filter.FilterParentheses(false, "Song (Live"));
        }

        [Fact]
        public void MaskingHidesEveryOccurrenceInAnyCase()
        {
            string masked = Filter.ExplicitFilter(true, "Cat and cat and CAT", "cat");

            // Length 19 and unchanged " and " at offsets 3 and 11 show that each three-letter
            // match is swapped for three other characters.
            Assert.Equal(19, masked.Length);
            Assert.DoesNotContain("cat", masked.ToLower());
            Assert.Equal(" and ", masked.Substring(3, 5));
            Assert.Equal(" and ", masked.Substring(11, 5));
        }

        [Fact]
        public void ReplaceIgnoreCaseReplacesEveryOccurrence()
        {
            Assert.Equal("dog and dog and dog", Filter.ReplaceIgnoreCase("Cat and cat and CAT", "cat", "dog"));
        }

        [Fact]
        public void ReplacingEndsWhenTheNewTextHoldsTheOldOrTheOldIsEmpty()
        {
            // The calls run on a task with a five-second wait, so an endless replace loop fails
            // the test instead of hanging it.
            Task<string[]> replaced = Task.Run(() => new[] {
                Filter.ReplaceIgnoreCase("Cat and cat", "cat", "cats"),
                Filter.ReplaceIgnoreCase("cat", "", "x"),
                Filter.ExplicitFilter(true, "cat", "") });

            Assert.True(replaced.Wait(5000));
            // "cats" holds "cat" yet is not replaced again, and an empty search text leaves the
            // input as it is.
            Assert.Equal(new[] { "cats and cats", "cat", "cat" }, replaced.Result);
        }

        [Fact]
        public void FilterTrackDataStripsTheNamedParts()
        {
            TrackData filtered = new TrackData("Band (US)", "Song (Live) [Remix] {Edit}", "Album [2001] {Disc 1} (Deluxe)").FilterTrackData();

            // Each field loses its parenthesised, bracketed and braced parts; the spaces around
            // them remain.
            Assert.Equal("Band ", filtered.artist);
            Assert.Equal("Song   ", filtered.track);
            Assert.Equal("Album   ", filtered.album);
        }
    }
}
