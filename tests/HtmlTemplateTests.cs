/*
 * Reads every entry of the executable's compiled WPF resource bundle into a dictionary keyed by
 * resource path. It then checks that each of the four HTML templates holds the placeholders the
 * renderer fills in.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using Xunit;

namespace Theodorus.Tests
{
    public class HtmlTemplateTests
    {
        /// <summary>
        /// HtmlResultsRenderer reads these four from the executable's WPF resources when the main
        /// window is created.
        /// </summary>
        [Fact]
        public void ExecutableHoldsTheTemplatesWithTheirPlaceholders()
        {
            var templates = new Dictionary<string, string>();
            // typeof(TheodorusModel) only serves to find the executable's assembly.
            using (var stream = typeof(TheodorusModel).Assembly.GetManifestResourceStream("Theodorus.g.resources"))
            using (var reader = new ResourceReader(stream))
            {
                foreach (DictionaryEntry entry in reader)
                {
                    // Each resource value is a stream and is read whole as text.
                    templates[(string)entry.Key] = new StreamReader((Stream)entry.Value).ReadToEnd();
                }
            }

            // A missing template path throws KeyNotFoundException, which also fails the test.
            Assert.Contains("{{tables}}", templates["web/pagetemplate.html"]);
            foreach (var placeholder in new[] { "{{query}}", "<tr>{{coldefs}}</tr>", "{{data}}" })
            {
                // The coldefs placeholder must sit inside its own table row.
                Assert.Contains(placeholder, templates["web/tabletemplate.html"]);
            }
            foreach (var name in new[] { "web/errortemplate.html", "web/responsetemplate.html" })
            {
                Assert.Contains("{{query}}", templates[name]);
                Assert.Contains("{{result}}", templates[name]);
            }
        }
    }
}
