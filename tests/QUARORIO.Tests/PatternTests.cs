/*
 * Tests the pattern generator, which takes sets of sample file names and proposes a naming rule
 * that separates a job title, a colour channel and an extension. Each set is fed through
 * AddCombination, and Generate is called before Pattern, Examples, GetData or GetXml are read.
 * GetData turns one example into PatternData: title properties plus one part per channel, each
 * part with its own file pattern and "color" property. The last test drives PatternOne directly
 * through AddFileSet and FinishPattern.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using CPTools.Patterns;
using QUARORIO.CP;
using QUARORIO.CP.CPCheckSoftProofing.ChainManager.MngItem;
using QUARORIO.CP.Patterns;
using QUARORIO.CPTypes.Pool;
using Xunit;

namespace QUARORIO.Tests
{
    public class PatternTests
    {
        private static readonly string[] Cmyk = { "cyan", "magenta", "yellow", "black" };

        /// <summary>
        /// Builds sample names by joining title, colour and extension, for example "jobA_" + "cyan"
        /// + ".tif" gives "jobA_cyan.tif".
        /// </summary>
        private static string[] Names(string title, string ext, params string[] colours)
        {
            return colours.Select(c => title + c + ext).ToArray();
        }

        /// <summary>
        /// UseFixedLength is set before any set is added. Each set goes in as a separate
        /// combination, so the generator has to merge them.
        /// </summary>
        private static IPatternGenerator Generator(bool fixedLength, params string[][] sets)
        {
            IPatternGenerator generator = new PatternGenerator();
            generator.UseFixedLength = fixedLength;
            foreach (string[] set in sets)
            {
                generator.AddCombination(new List<string>(set));
            }
            return generator;
        }

        private static string Colour(PatternPartData part)
        {
            // Single throws when a part has no "color" property or more than one, which makes that
            // a test failure as well.
            return part.Properties.Single(p => p.Name == "color").Value;
        }

        [Fact]
        public void Generate_SuggestsRulesFromSampleSets()
        {
            IPatternGenerator generator = Generator(false, Names("jobA_", ".tif", Cmyk), Names("jobB_", ".tif", Cmyk));

            Assert.True(generator.Generate().Succeeded);
            // The two titles differ in one character, which becomes "?" inside the fixed text
            // "<job|?|_>". The four colours become alternatives between colons, and the shared
            // extension becomes "<.tif>".
            Assert.Equal("<job|?|_>:cyan|magenta|yellow|black:<.tif>", generator.Pattern);
            Assert.NotEmpty(generator.Examples);
            // Every example keeps the colour alternatives between the underscore and the extension
            // dot.
            Assert.All(generator.Examples, e => Assert.Contains("_cyan|magenta|yellow|black.", e));

            // A combination with no names makes Generate report an error rather than success.
            Assert.True(Generator(false, new string[0]).Generate().IsError);
        }

        [Fact]
        public void Generate_KeepsEachColourWithItsKind()
        {
            // The letter pass follows a failed word pass in the first set; the second set adds
            // words and a Pantone name.
            IPatternGenerator generator = Generator(false, Names("job_", ".tif", "c", "m", "y", "pantone"),
                Names("job_", ".tif", "cyan", "magenta", "pantone"));

            Assert.True(generator.Generate().Succeeded);
            List<PatternPartData> parts = generator.GetData(generator.Examples[0]).Parts;
            // A letter code in one set and a full word in the other still give a single Cyan part,
            // typed as all channels. The Pantone name gives a bitonal part whose colour carries
            // the "/L1/" placeholder.
            Assert.Equal(PartTypes.ALLCHANNELS, parts.Single(p => Colour(p) == "Cyan").Type);
            Assert.Equal(PartTypes.BITONAL, parts.Single(p => Colour(p) == "PANTONE/L1/").Type);

            generator = Generator(false, Names("job_", ".tif", "cyan", "magenta", "pantone"),
                Names("job_", ".tif", "hks", "cyan", "magenta"));
            Assert.True(generator.Generate().Succeeded);
            parts = generator.GetData(generator.Examples[0]).Parts;
            // With HKS first in the second set, the HKS part's file pattern is "|G1|_HKS/L1/.tif",
            // where "|G1|" stands in for the title. The example string itself does not contain
            // "HKS".
            Assert.Contains(parts, p => p.Pattern == "|G1|_HKS/L1/.tif");
            Assert.DoesNotContain("HKS", generator.Examples[0]);
        }

        [Fact]
        public void Generate_WithCmykColorStrings_KeepsThemCustom()
        {
            IPatternGenerator generator = Generator(false, Names("job_", ".tif", "c", "m", "y", "k"));
            // Maps each colour name to the letter used in the file names, "name|letter". The
            // wizard data then marks the colours as custom, and the "*|*" wildcard entry is
            // absent.
            generator.AddCmykColorStrings(new List<string> { "Cyan|c", "Magenta|m", "Yellow|y", "Black|k" });

            Assert.True(generator.Generate().Succeeded);
            PatternData data = generator.GetData(generator.Examples[0]);
            Assert.True(data.Wizard.CustomColor);
            Assert.DoesNotContain("*|*", data.Wizard.Colors);
        }

        [Fact]
        public void GetXml_WritesTitleAndOnePartPerChannel()
        {
            IPatternGenerator generator = Generator(false, Names("job_", ".tif", Cmyk));
            Assert.True(generator.Generate().Succeeded);
            // Picks the example whose title is the wildcard "<*>", so that GetData's title becomes
            // the "|G1|" group.
            string example = generator.Examples.First(e => e.StartsWith("<*>_"));

            PatternData data = generator.GetData(example);
            Assert.Equal("|G1|", data.Properties.Single(p => p.Name == "title").Value);
            // Four CMYK parts are followed by one more part whose colour is only "/L1/".
            Assert.Equal(new[] { "Cyan", "Magenta", "Yellow", "Black", "/L1/" }, data.Parts.Select(Colour));
            // Each part's pattern is the title group, the separator, the colour and the extension;
            // part 1 is magenta.
            Assert.Equal("|G1|_magenta.tif", data.Parts[1].Pattern);

            string xml = generator.GetXml(example);
            // Round trip: the XML from GetXml deserializes to PatternData with the same part
            // patterns and serializes back to identical text.
            PatternData read = (PatternData)new XmlSerializer(typeof(PatternData)).Deserialize(new StringReader(xml));
            Assert.Equal(data.Parts.Select(p => p.Pattern), read.Parts.Select(p => p.Pattern));
            Assert.Equal(xml, SerialisableData<PatternData>.GetXml(read));
        }

        [Fact]
        public void Generate_FixedLength_RuleIsAsWideAsTheNames()
        {
            string[] names = Names("AB12", ".tif", "C", "M", "Y", "K");
            // UseFixedLength is on, and the titles "AB12" and "AB34" have the same length, so the
            // rule may give the title a fixed width.
            IPatternGenerator generator = Generator(true, names, Names("AB34", ".tif", "C", "M", "Y", "K"));

            Assert.True(generator.Generate().Succeeded);
            Assert.NotEmpty(generator.Examples);
            foreach (string example in generator.Examples)
            {
                string rule = generator.GetData(example).Parts.Single().Pattern;
                // A fixed-width group "|G1:n|" is expanded to n question marks. For example
                // "|G1:4|" becomes "????", and the next line turns each "?" into a regex dot.
                rule = Regex.Replace(rule, @"\|G1:(\d+)\|", m => new string('?', int.Parse(m.Groups[1].Value)));
                // Each name of the first set has to match the rule completely, which shows the
                // rule is exactly as wide as the names. The "." in ".tif" acts as a regex wildcard
                // here.
                Assert.All(names, n => Assert.Matches("^" + rule.Replace('?', '.') + "$", n));
            }
        }

        [Fact]
        public void Merge_HandlesNamesWithoutCommonTailsAndSetsInEitherOrder()
        {
            IPatternGenerator generator = Generator(false, Names("job_", "", "Cyan", "Magenta", "Yellow", "Black"));
            Assert.True(generator.Generate().Succeeded);
            // With no extension the pattern ends with an empty tail after the closing colon.
            Assert.Equal("<job_>:Cyan|Magenta|Yellow|Black:", generator.Pattern);

            string[] other = Names("job_", ".tif", "ab", "cd");
            string[] colours = Names("job_", ".tif", "cyan", "magenta", "yellow");
            generator = Generator(false, other, colours);
            Assert.True(generator.Generate().Succeeded);
            // One set that is not colours makes the middle a plain wildcard, and the result is the
            // same whichever set is added first.
            Assert.Equal("<job_>*<.tif>", generator.Pattern);
            generator = Generator(false, colours, other);
            Assert.True(generator.Generate().Succeeded);
            Assert.Equal("<job_>*<.tif>", generator.Pattern);

            // A name with a piece in front of the common part the first name starts with.
            PatternBase engine = new PatternOne();
            Assert.True(engine.AddFileSet(new List<string> { "a_cyan.tif", "xa_magenta.tif" }));
            List<string> desc;
            // FinishPattern is given empty lists and returns descriptions through the out
            // parameter; only its success and the pattern are checked.
            Assert.True(engine.FinishPattern(out desc, new List<string>(), new List<int>()));
            // The leading "x" of the second name becomes a wildcard before the common "a_".
            Assert.Equal("*<a_>:cyan|magenta:<.tif>", engine.GetPattern());
        }
    }
}
