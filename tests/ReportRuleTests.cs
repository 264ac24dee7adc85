/*
 * Checks drawing rules by running SVGConverter (single view) or SVGConverterCandid (multi view)
 * directly on the sample report JSON, which can be edited before conversion. The checks match
 * exact attribute strings and coordinates in the joined SVG text, so a change to layout numbers or
 * colour strings in either converter shows up here. The rules covered are stage range strings,
 * behaviour on malformed or empty input, culture independence, tooth labels per notation, IPR
 * leader thresholds, and missing-tooth icons.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using fennotia;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace tests
{
    /// <summary>
    /// The rules the report drawings rest on, read from the SVG pages both converters produce for
    /// the sample report.
    /// </summary>
    public class ReportRuleTests
    {
        /// <summary>
        /// The converter is chosen by type, and its pages are joined with newlines, so counts and
        /// matches span every page. The edit callback changes the parsed JSON, which is then
        /// serialized again with ToString before conversion.
        /// </summary>
        private static string Svg(ReportType type, Action<JObject> edit = null)
        {
            var json = JObject.Parse(File.ReadAllText(TestFiles.SampleReport));
            edit?.Invoke(json);
            var config = new ReportConfig { Type = type };
            ISVGConverter converter = type == ReportType.SingleView ? new SVGConverter(config) : new SVGConverterCandid(config);
            return string.Join("\n", converter.GenerateSVGData(json.ToString()));
        }

        /// <summary>
        /// The text is escaped, so the brackets and parentheses in strings such as rgb(...) and
        /// url(#...) match literally.
        /// </summary>
        private static int Count(string svg, string text) => Regex.Matches(svg, Regex.Escape(text)).Count;

        // The label drawn for the tooth at list position p: upper labels sit at y 170, lower at 640.
        private static string Label(string svg, int p, bool upper)
        {
            // Labels are spaced 100 apart from x 280: position 0 is at 280, position 7 at 980 and
            // position 15 at 1780. Only the first match is used, and a failed match gives an empty
            // string.
            var m = Regex.Match(svg, $"<text x=\"{280 + 100 * p}\" y=\"{(upper ? 170 : 640)}\"[^>]*>([^<]*)</text>");
            return m.Groups[1].Value;
        }

        [Fact]
        public void Stage_lists_collapse_into_ranges()
        {
            var single = new SVGConverter(new ReportConfig());
            var multi = new SVGConverterCandid(new ReportConfig());
            // Both converters must give the same string for the same list.
            foreach (var convert in new Func<List<int>, string>[] { single.ConvertArrayToStagesString, multi.ConvertArrayToStagesString })
            {
                // Consecutive runs collapse to "first-last" and single stages stay alone. A
                // repeated stage is not merged, giving "2, 2". Null and empty lists both give "Not
                // Selected".
                Assert.Equal("1-3, 5, 7-8", convert(new List<int> { 1, 2, 3, 5, 7, 8 }));
                Assert.Equal("4", convert(new List<int> { 4 }));
                Assert.Equal("2, 2", convert(new List<int> { 2, 2 }));
                Assert.Equal("Not Selected", convert(null));
                Assert.Equal("Not Selected", convert(new List<int>()));
            }
        }

        [Fact]
        public void Malformed_json_fails_every_reader_and_no_text_reuses_no_earlier_report()
        {
            // This is truncated JSON: the array and the object are never closed.
            const string bad = "{\"PatientReportInfoData\": [1, 2";
            TestFiles.CaptureConsole(() =>
            {
                Assert.ThrowsAny<JsonException>(() => ReportUtil.ReadPatientReportDataJson(bad));
                Assert.ThrowsAny<JsonException>(() => ReportUtil.ReadPatientReportInfoDataJson(bad));
                Assert.ThrowsAny<JsonException>(() => ReportUtil.ReadIprDataJson(bad));
                Assert.ThrowsAny<JsonException>(() => ReportUtil.ReadMovementDataJson(bad));
            });

            // The sample gives pages, but a fresh converter given empty text returns an empty
            // list, even right after the sample was converted.
            foreach (var type in new[] { ReportType.SingleView, ReportType.MultiView })
            {
                Assert.NotEmpty(Svg(type));
                var config = new ReportConfig { Type = type };
                ISVGConverter converter = type == ReportType.SingleView ? new SVGConverter(config) : new SVGConverterCandid(config);
                Assert.Empty(converter.GenerateSVGData(""));
            }
        }

        [Fact]
        public void Pages_are_the_same_under_a_comma_decimal_culture()
        {
            // The baseline pages are built under the current culture before it is changed.
            var json = File.ReadAllText(TestFiles.SampleReport);
            var config = new ReportConfig { ExportToothMovementInfo = true };
            string Pages(ISVGConverter converter) => string.Join("\n", converter.GenerateSVGData(json));
            var single = Pages(new SVGConverter(config));
            var multi = Pages(new SVGConverterCandid(config));

            var culture = CultureInfo.CurrentCulture;
            // The de-DE culture writes decimals with a comma, so any culture-dependent number
            // formatting would turn values such as 0.3 into 0,3 and break the equality.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(single, Pages(new SVGConverter(config)));
                Assert.Equal(multi, Pages(new SVGConverterCandid(config)));
                // The caller's culture is left as it was.
                Assert.Equal("de-DE", CultureInfo.CurrentCulture.Name);
            }
            finally
            {
                // The original culture is restored even if an assertion fails, so later tests are
                // not affected.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Tooth_labels_follow_the_dental_notation()
        {
            foreach (var type in new[] { ReportType.SingleView, ReportType.MultiView })
            {
                // Universal numbers the upper arch 1 to 16 from position 0, and the lower arch
                // from 32 downward. So upper position 7 is 7 + 1 = 8, lower position 7 is 32 - 7 =
                // 25, and lower position 15 is 32 - 15 = 17.
                var universal = Svg(type, j => j["PatientReportInfoData"]["DentalNotationType"] = "Universal");
                Assert.Equal("8", Label(universal, 7, true));
                Assert.Equal("25", Label(universal, 7, false));
                Assert.Equal("17", Label(universal, 15, false));

                // Palmer numbers each quadrant 1 to 8 from the midline, so upper positions 7 and
                // 8, either side of the midline, both read 1, and the outermost lower position 0
                // reads 8.
                var palmer = Svg(type, j => j["PatientReportInfoData"]["DentalNotationType"] = "Palmer");
                Assert.Equal("1", Label(palmer, 7, true));
                Assert.Equal("1", Label(palmer, 8, true));
                Assert.Equal("8", Label(palmer, 0, false));

                // The unedited sample labels upper position 7 as 11, as FDI does, and an explicit
                // FDI setting gives 48 for the outermost lower tooth.
                Assert.Equal("11", Label(Svg(type), 7, true));
                Assert.Equal("48", Label(Svg(type, j => j["PatientReportInfoData"]["DentalNotationType"] = "FDI"), 0, false));
            }
        }

        [Fact]
        public void Ipr_leaders_are_drawn_past_each_converters_threshold()
        {
            // Sample values: 0.3, 0.5, 0.25, 0.4 above 0.2; 0.15 between 0.1 and 0.2; -0.4 and -0.3
            // spaces; two values within 0.0001 of zero.
            var single = Svg(ReportType.SingleView);
            // Single view draws red leaders only for the four values above 0.2, and none in blue
            // for the spaces.
            Assert.Equal(4, Count(single, "fill=\"none\" stroke=\"red\""));
            Assert.Equal(0, Count(single, "fill=\"none\" stroke=\"rgb(0, 118, 255)\""));

            var multi = Svg(ReportType.MultiView);
            // Multi view also draws 0.15, so its red threshold is 0.1, giving five. The two
            // negative spaces get blue leaders, and the near-zero values get none.
            Assert.Equal(5, Count(multi, "fill=\"none\" stroke=\"red\""));
            Assert.Equal(2, Count(multi, "fill=\"none\" stroke=\"rgb(0, 118, 255)\""));
            // The midline leader (11-21) stays straight: from the gap at x 1050 up to the same x.
            Assert.Contains("<path d=\"M 1050 250 L 1050 130 1050 90\"", single);
        }

        [Fact]
        public void Teeth_named_by_no_ipr_item_are_drawn_missing()
        {
            // This is the clip reference used by the missing-tooth icon, so each occurrence counts
            // one drawn icon.
            const string missIcon = "url(#clip0_792_5624)";
            // The legend shows one icon; tooth 25 is in no upper IPR item.
            var single = Svg(ReportType.SingleView);
            // The count is 2: the legend icon plus tooth 25, whose icon is placed at x 1478, y
            // 215.
            Assert.Equal(2, Count(single, missIcon));
            Assert.Contains("<svg x=\"1478\" y=\"215\"", single);
            // The pontic between 24 and 26 marks 25 with the smaller P, moved left of the cross.
            Assert.Contains("<circle r=\"10\" cx=\"1480\"", single);

            var noUpperIpr = Svg(ReportType.SingleView, j => j["ToothInfoReport"]["IprReportInfoData"]["UpperIPRInfoItems"] = new JArray());
            // With no upper IPR items, all 16 upper teeth are drawn missing, plus the legend icon.
            Assert.Equal(1 + 16, Count(noUpperIpr, missIcon));

            // The multi-view report draws the chart on page 1 and in both views of page 2.
            Assert.Equal(1 + 3, Count(Svg(ReportType.MultiView), missIcon));
        }
    }
}
