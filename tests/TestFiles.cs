using Xunit;

// The converters and ResearchUtil's timers keep static state, and several tests capture the console.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tests
{
    /// <summary>
    /// Paths and inputs that several tests share: the README's sample report, a scratch folder per
    /// test, and a small OBJ box.
    /// </summary>
    public static class TestFiles
    {
        public static string RepoRoot
        {
            get
            {
                var dir = new DirectoryInfo(AppContext.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "ReportPipeline.sln")))
                    dir = dir.Parent;
                return dir.FullName;
            }
        }

        public static string SampleReport => Path.Combine(RepoRoot, "src", "report_pipeline_test", "sample", "report.json");

        public const string OcrAFont = "/usr/share/fonts/truetype/ocr-a/OCRA.ttf";

        public static string NewDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), "rp-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// A 2 x 4 x 6 box centred at (10, 20, 30), as quads.
        /// </summary>
        public static string WriteBoxObj(string path)
        {
            var lines = new List<string>();
            foreach (var z in new[] { -1, 1 })
                foreach (var y in new[] { -1, 1 })
                    foreach (var x in new[] { -1, 1 })
                        lines.Add($"v {10 + x} {20 + 2 * y} {30 + 3 * z}");
            lines.AddRange(new[] { "f 1 3 4 2", "f 5 6 8 7", "f 1 2 6 5", "f 3 7 8 4", "f 1 5 7 3", "f 2 4 8 6" });
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, lines);
            return path;
        }

        public static string CaptureConsole(Action action)
        {
            var old = Console.Out;
            var writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(old);
            }
            return writer.ToString();
        }
    }
}
