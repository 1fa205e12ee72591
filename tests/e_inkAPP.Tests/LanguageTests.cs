/*
 * Reads the window code-behind files and the three language dictionaries from a Sources folder
 * next to the test assembly. It collects every literal key passed to FindResource and checks that
 * each language defines a String element with that x:Key. Adding or removing a lookup also means
 * changing the expected count of 13.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace e_inkAPP.Tests
{
    public class LanguageTests
    {
        private static readonly string Sources = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sources");

        [Theory]
        [InlineData("zh-cn")]
        [InlineData("en-us")]
        [InlineData("jp")]
        public void Dictionary_DefinesEveryKeyTheWindowsLookUp(string language)
        {
            // Only literal keys made of word characters match; a key held in a variable is not
            // collected.
            string[] keys = new[] { "MainWindow.xaml.cs", "MainWindow1.xaml.cs" }
                .SelectMany(file => Regex.Matches(File.ReadAllText(Path.Combine(Sources, file)), @"FindResource\(""(\w+)""\)").Cast<Match>())
                .Select(match => match.Groups[1].Value)
                .Distinct()
                .ToArray();
            XNamespace xaml = "http://schemas.microsoft.com/winfx/2006/xaml";
            XNamespace sys = "clr-namespace:System;assembly=mscorlib";
            // Only direct children of the root in the mscorlib System namespace are counted.
            string[] defined = XDocument.Load(Path.Combine(Sources, language + ".xaml")).Root
                .Elements(sys + "String")
                .Select(element => (string)element.Attribute(xaml + "Key"))
                .ToArray();

            Assert.Equal(13, keys.Length);
            Assert.Empty(keys.Except(defined));
        }
    }
}
