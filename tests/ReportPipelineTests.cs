/*
 * Runs the report command line end to end through ExecPipeline, then reads the written PDF back
 * with PdfPig as one plain-text string per page. Each test writes into a fresh directory from
 * TestFiles.NewDir, so a final listing of that directory checks both the output file name and that
 * no temporary page files are left beside it. Console output is captured so that the usage text
 * printed for bad arguments can be checked.
 */
using report_pipeline;
using UglyToad.PdfPig;
using Xunit;

namespace tests
{
    /// <summary>
    /// The report CLI as Program.Main runs it: arguments through ReportPipelineCLIContext, the
    /// report JSON through both converters, to one merged PDF.
    /// </summary>
    public class ReportPipelineTests
    {
        /// <summary>
        /// The exit code is assigned inside the captured lambda and read only after CaptureConsole
        /// returns. An exception from ExecPipeline is not caught here and reaches the test, which
        /// the missing-type case relies on.
        /// </summary>
        private static (int code, string output) Run(params string[] args)
        {
            int code = 0;
            var output = TestFiles.CaptureConsole(() => code = new ReportPipelineCLIContext().ExecPipeline(args));
            return (code, output);
        }

        /// <summary>
        /// Words on a page are joined with single spaces, so a phrase such as "Export Report - 1 /
        /// 1" matches only if PdfPig splits the words where the text was drawn.
        /// </summary>
        private static List<string> PageTexts(string pdf)
        {
            using var doc = PdfDocument.Open(pdf);
            return doc.GetPages().Select(p => string.Join(" ", p.GetWords().Select(w => w.Text))).ToList();
        }

        [Fact]
        public void Bad_arguments_print_the_usage_and_return_minus_one()
        {
            // With no arguments at all, the usage text is printed and lists the --config option.
            var none = Run();
            Assert.Equal(-1, none.code);
            Assert.Contains("USAGE:", none.output);
            Assert.Contains("--config=<>", none.output);

            // A missing --config counts as bad arguments: the result is -1 and the usage text, not
            // an exception.
            var noConfig = Run("--generate", "--input_file=" + TestFiles.SampleReport, "--output_file=out.pdf");
            Assert.Equal(-1, noConfig.code);
            Assert.Contains("USAGE:", noConfig.output);

            // A config that names no report type stops on that, and writes nothing.
            var dir = TestFiles.NewDir();
            // Here the config is valid JSON but has no Type, so ExecPipeline throws instead of
            // returning a code. The empty directory shows that no partial output was written.
            var noType = Assert.Throws<ArgumentException>(() => Run("--generate", "--input_file=" + TestFiles.SampleReport,
                "--output_file=" + Path.Combine(dir, "out.pdf"), "--config={\"ShowVersion\":true}"));
            Assert.Contains("report type", noType.Message);
            Assert.Empty(Directory.GetFiles(dir));
        }

        [Fact]
        public void Single_view_report_is_one_page_with_header_chart_and_counter()
        {
            var dir = TestFiles.NewDir();
            var pdf = Path.Combine(dir, "single.pdf");

            // Type 1 is the single-view report, with the user name, account and version lines
            // switched on.
            var result = Run("--generate", "--input_file=" + TestFiles.SampleReport, "--output_file=" + pdf,
                "--config={\"Type\":1,\"ShowUserName\":true,\"ShowUserAccount\":true,\"ShowVersion\":true}");

            Assert.Equal(0, result.code);
            var pages = PageTexts(pdf);
            Assert.Single(pages);
            // The strings cover the header, the stage range text, the IPR values and the tooth
            // range, and the footer. The footer counts pages of the merged file, so "1 / 1" shows
            // that exactly one page was merged.
            foreach (var text in new[] { "2026-12-13", "Export Report", "Jane Doe", "P-2026-0042", "Dr. Alex Kim", "alex.kim@example.com",
                                         "0-3, 5, 7-8", "IPR Report", "0.3", "0.5", "#3-#8", "Extraction", "Export Report - 1 / 1" })
                Assert.Contains(text, pages[0]);
            // The temporary page files beside the output are gone.
            Assert.Equal(new[] { pdf }, Directory.GetFiles(dir));
        }

        [Fact]
        public void Multi_view_report_adds_movement_pages()
        {
            var dir = TestFiles.NewDir();
            var pdf = Path.Combine(dir, "multi.pdf");

            // Type 2 with ExportToothMovementInfo gives three pages: the summary chart, the
            // lingual and buccal views, and the movement tables.
            var result = Run("--generate", "--input_file=" + TestFiles.SampleReport, "--output_file=" + pdf,
                "--config={\"Type\":2,\"ExportToothMovementInfo\":true,\"ShowUserName\":true,\"ShowVersion\":true}");

            Assert.Equal(0, result.code);
            var pages = PageTexts(pdf);
            Assert.Equal(3, pages.Count);
            Assert.Contains("IPR and Spaces Report", pages[0]);
            Assert.Contains("Export Report - 1 / 3", pages[0]);
            // ShowUserAccount is left out of this config, so the account line must not appear on
            // the first page.
            Assert.DoesNotContain("alex.kim@example.com", pages[0]);
            Assert.Contains("Lingual View", pages[1]);
            Assert.Contains("Buccal View", pages[1]);
            Assert.Contains("Setup", pages[2]);
            Assert.Contains("Stage 8", pages[2]);
            Assert.Contains("Indicates a goal.", pages[2]);
            // Tooth 38's Rotation, the rounded last cell of the LOWER table.
            Assert.Contains("1.87", pages[2]);
            Assert.Contains("Export Report - 3 / 3", pages[2]);
            Assert.Equal(new[] { pdf }, Directory.GetFiles(dir));
        }

        [Fact]
        public void An_svg_output_name_is_written_as_pdf()
        {
            var dir = TestFiles.NewDir();

            // Type 2 without ExportToothMovementInfo gives two pages, and the .svg extension of
            // the requested name is replaced with .pdf.
            var result = Run("--generate", "--input_file=" + TestFiles.SampleReport, "--output_file=" + Path.Combine(dir, "chart.svg"),
                "--config={\"Type\":2}");

            Assert.Equal(0, result.code);
            Assert.Equal(new[] { Path.Combine(dir, "chart.pdf") }, Directory.GetFiles(dir));
            Assert.Equal(2, PageTexts(Path.Combine(dir, "chart.pdf")).Count);
        }
    }
}
