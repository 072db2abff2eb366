/*
 * Finds the solution folder and gathers every resource key the sources read as text. That means
 * App.Resource or FindResource calls in the .cs files under BelraLix/src, and Dynamic or Static
 * Resource markup in the .xaml files directly in src. Keys that other XAML defines with x:Key are
 * dropped. Each language dictionary must then define every remaining key with non-blank text, and
 * the two dictionaries must hold the same set of keys.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace BelraLix.Tests
{
    /// <summary>
    /// The two language dictionaries against each other and against every text key BelraLix reads.
    /// </summary>
    public class LanguageTests
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        [Fact]
        public void EachDictionaryDefinesEveryKeyTheCodeReadsAsText()
        {
            var root = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs one parent directory at a time from the test output folder until one holds
            // BelraLix.sln.
            while (!File.Exists(Path.Combine(root, "BelraLix.sln")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            var src = Path.Combine(root, "BelraLix", "src");
            var languageDir = Path.Combine(src, "Language");

            // Keys that some other XAML of the project defines (storyboards, styles, doubles) are not texts.
            var otherXaml = Directory.GetFiles(root, "*.xaml", SearchOption.AllDirectories)
                .Where(f => Path.GetDirectoryName(f) != languageDir);
            var defined = otherXaml.SelectMany(f => XDocument.Load(f).Descendants().Attributes(X + "Key")).Select(a => a.Value);

            var code = Directory.GetFiles(src, "*.cs", SearchOption.AllDirectories).Select(File.ReadAllText);
            // Unlike the code search above, markup is read only from src itself, not its
            // subfolders.
            var markup = Directory.GetFiles(src, "*.xaml").Select(File.ReadAllText);
            // Group 1 is the key, so App.Resource("MessageDic1") yields MessageDic1.
            var read = code.SelectMany(t => Regex.Matches(t, @"(?:App\.Resource|FindResource)\(""([^""]+)""\)").Cast<Match>())
                .Concat(markup.SelectMany(t => Regex.Matches(t, @"\{(?:Dynamic|Static)Resource\s+([^}\s]+)\s*\}").Cast<Match>()))
                .Select(m => m.Groups[1].Value).Except(defined).ToList();
            // Proves the scan matched at least one known key, so the emptiness checks below cannot
            // pass because nothing was read.
            Assert.Contains("MessageDic1", read);

            // ToDictionary throws if a dictionary repeats an x:Key.
            var dictionaries = new[] { "ChineseLanguage.xaml", "EnglishLanguage.xaml" }
                .Select(n => XDocument.Load(Path.Combine(languageDir, n)).Root.Elements()
                    .ToDictionary(e => (string)e.Attribute(X + "Key"), e => e.Value)).ToList();
            foreach (var texts in dictionaries)
            {
                Assert.Empty(read.Where(k => !texts.ContainsKey(k)).Distinct());
                Assert.Empty(texts.Where(p => p.Value.Trim().Length == 0).Select(p => p.Key));
            }
            Assert.Equal(dictionaries[0].Keys.OrderBy(k => k), dictionaries[1].Keys.OrderBy(k => k));
        }
    }
}
