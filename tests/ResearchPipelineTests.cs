/*
 * Drives research_util end to end through MeshExampleCLIContext. Each example test builds a
 * scratch folder holding a 2 x 4 x 6 box OBJ, runs the --center command with console output
 * captured, and checks what the run leaves under data-EXPORT: the exported mesh, the per-module
 * cache, the coloured visualisation and the combined one. FolderContext reruns the same pipeline
 * over two cases with bare output names, which resolve against a working directory the test
 * switches and then restores. ValuesModule and ValuesPipeline push one value of every storable
 * kind through Save and Load, and Bytes compares meshes by their serialized form. The last tests
 * check how ResearchDataUtil.Create maps runtime types and how ResearchCLIContext parses and
 * validates arguments.
 */
using g3;
using research_util;
using research_util_example;
using Xunit;

namespace tests
{
    /// <summary>
    /// research_util's jobs through its example CLI (export, cache, visualisation, combine), then
    /// the rules they rest on: the module cache format, the data container mapping and argument
    /// parsing.
    /// </summary>
    public class ResearchPipelineTests
    {
        /// <summary>
        /// Runs the example's --center command on dir/data/box.obj, writing the centred mesh to
        /// dir/data-EXPORT/box-centered.obj, and returns everything it printed. The cache, VIS and
        /// ALL-VIS files the tests read land in that same data-EXPORT folder.
        /// </summary>
        private static string RunExample(string dir)
        {
            // Starts at -1 so the assert below fails if the lambda never assigns the exit code,
            // instead of passing on a default 0.
            int code = -1;
            var output = TestFiles.CaptureConsole(() => code = new MeshExampleCLIContext().ExecPipeline(new[]
            {
                "--center", "--input_file=" + Path.Combine(dir, "data", "box.obj"),
                "--output_file=" + Path.Combine(dir, "data-EXPORT", "box-centered.obj")
            }));
            // A non-zero exit code means the pipeline failed, so none of the later file checks
            // would be meaningful.
            Assert.Equal(0, code);
            return output;
        }

        /// <summary>
        /// Each case gets its own temporary folder, so a run never sees another test's cache or
        /// outputs; the box goes into the data subfolder that RunExample reads.
        /// </summary>
        private static string NewCase()
        {
            var dir = TestFiles.NewDir();
            TestFiles.WriteBoxObj(Path.Combine(dir, "data", "box.obj"));
            return dir;
        }

        [Fact]
        public void Example_exports_the_last_modules_mesh()
        {
            var dir = NewCase();
            RunExample(dir);

            // The input spans x 9..11 and y 18..22, centred on (10, 20, 30). Centring moves that
            // centre to the origin but keeps the extents, so width stays 2, height stays 4 and all
            // 8 corners survive.
            var mesh = StandardMeshReader.ReadMesh(Path.Combine(dir, "data-EXPORT", "box-centered.obj"));
            Assert.Equal(8, mesh.VertexCount);
            Assert.Equal(Vector3d.Zero, mesh.CachedBounds.Center);
            Assert.Equal(2, mesh.CachedBounds.Width, 9);
            Assert.Equal(4, mesh.CachedBounds.Height, 9);
        }

        [Fact]
        public void Example_second_run_loads_the_first_module_from_its_cache()
        {
            var dir = NewCase();
            var first = RunExample(dir);
            // The first run executes the load module itself, which prints its [load]( line and
            // leaves its result in box-CACHE/load.
            Assert.Contains("[load](", first);
            Assert.True(File.Exists(Path.Combine(dir, "data-EXPORT", "box-CACHE", "load")));

            // On the second run load is read back from that cache file instead of being executed,
            // while center still runs and still produces a centred mesh.
            var second = RunExample(dir);
            Assert.Contains("LOADING MODULE RESULT: load from", second);
            Assert.DoesNotContain("[load](", second);
            Assert.Contains("[center](", second);
            var mesh = StandardMeshReader.ReadMesh(Path.Combine(dir, "data-EXPORT", "box-centered.obj"));
            Assert.Equal(Vector3d.Zero, mesh.CachedBounds.Center);
        }

        [Fact]
        public void Example_writes_a_coloured_visualisation_per_case()
        {
            var dir = NewCase();
            RunExample(dir);

            var vis = StandardMeshReader.ReadMesh(Path.Combine(dir, "data-EXPORT", "box-VIS.obj"));
            Assert.True(vis.HasVertexColors);
            // A vertex line ending in 1 0.84 0 carries the gold colour, so at least one coloured
            // vertex was written; the visualisation is also centred on x.
            Assert.Contains(File.ReadLines(Path.Combine(dir, "data-EXPORT", "box-VIS.obj")), l => l.EndsWith(" 1 0.84 0"));
            Assert.Equal(0, vis.CachedBounds.Center.x, 6);
        }

        [Fact]
        public void Example_combines_all_visualisations_on_the_table()
        {
            var dir = NewCase();
            RunExample(dir);

            var vis = StandardMeshReader.ReadMesh(Path.Combine(dir, "data-EXPORT", "box-VIS.obj"));
            var all = StandardMeshReader.ReadMesh(Path.Combine(dir, "data-EXPORT", "ALL-VIS.obj"));
            // With a single case the combined file holds exactly the vertices of box-VIS.obj; it
            // sits with its lowest point at z = 0 and is centred on x and y.
            Assert.Equal(vis.VertexCount, all.VertexCount);
            Assert.Equal(0, all.CachedBounds.Min.z, 6);
            Assert.Equal(0, all.CachedBounds.Center.x, 6);
            Assert.Equal(0, all.CachedBounds.Center.y, 6);
        }

        // Two cases read from --input_dir; with no --output_dir every result lands in the working
        // directory under a bare file name.
        private class FolderContext : MeshExampleCLIContext
        {
            /// <summary>
            /// Replaces the example's interface with a single --center command that takes
            /// --input_dir rather than --input_file and --output_file.
            /// </summary>
            public override void DefineUserInterface(out string programName, out CommandInfo[] commands)
            {
                programName = "folder";
                commands = new[] { new CommandInfo("--center", "", new[] { new ArgumentInfo("--input_dir", "") }) };
            }

            /// <summary>
            /// Ignores the parsed arguments and makes two cases, box and other, which both read the
            /// same box.obj from DataDir; their output file names carry no folder.
            /// </summary>
            public override List<CaseInfo> InitializeCaseDataList(Dictionary<string, string> arguments)
            {
                return new[] { "box", "other" }.Select(name =>
                {
                    var caseInfo = new CaseInfo(name, new Dictionary<string, string> { ["input_file"] = Path.Combine(DataDir, "box.obj") });
                    caseInfo.OutputData["output_file"] = name + "-centered.obj";
                    return caseInfo;
                }).ToList();
            }
        }

        [Fact]
        public void Results_under_bare_names_are_written_and_kept_for_cases_a_run_leaves_out()
        {
            var dir = NewCase();
            var cwd = Environment.CurrentDirectory;
            // Bare output names resolve against the working directory, so the test points it at
            // the scratch folder and restores it in the finally block even when an assert throws.
            Environment.CurrentDirectory = dir;
            try
            {
                var args = new[] { "--center", "--input_dir=" + Path.Combine(dir, "data") };
                TestFiles.CaptureConsole(() => Assert.Equal(0, new FolderContext().ExecPipeline(args)));
                // Both cases produce their VIS file, and ALL-VIS.obj is written next to them in
                // the same folder.
                foreach (var file in new[] { "box-VIS.obj", "other-VIS.obj", "other-centered.obj", "ALL-VIS.obj" })
                    Assert.True(File.Exists(Path.Combine(dir, file)), file);

                // A run limited to box leaves the other case's results alone.
                var onlyBox = new FolderContext { OnlyProcessCaseNames = new[] { "box" } };
                TestFiles.CaptureConsole(() => Assert.Equal(0, onlyBox.ExecPipeline(args)));
                Assert.True(File.Exists(Path.Combine(dir, "other-VIS.obj")));
                Assert.True(File.Exists(Path.Combine(dir, "other-centered.obj")));
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
        }

        /// <summary>
        /// Module named values whose Execute publishes each dictionary entry as an output under the
        /// same name and returns 0. Built with an empty dictionary, it can only gain outputs by
        /// being loaded.
        /// </summary>
        private class ValuesModule : ResearchModule
        {
            private readonly Dictionary<string, object> _values;

            public ValuesModule(Dictionary<string, object> values) : base("values")
            {
                _values = values;
            }

            public override int Execute()
            {
                foreach (var (name, value) in _values)
                    SetOutput(name, value);
                return 0;
            }
        }

        /// <summary>
        /// Pipeline holding just the one module, so Save and Load act on that module's outputs
        /// alone.
        /// </summary>
        private class ValuesPipeline : ResearchPipeline
        {
            public ValuesPipeline(ResearchModule module)
            {
                AddModule(module);
            }
        }

        /// <summary>
        /// Stores a mesh with gSerialization.Store and returns the bytes as Base64, so two meshes
        /// compare equal when their stored form matches. ToArray still works after the using block
        /// has disposed the writer and, with it, the stream.
        /// </summary>
        private static string Bytes(DMesh3 mesh)
        {
            var ms = new MemoryStream();
            using (var w = new BinaryWriter(ms))
                gSerialization.Store(mesh, w);
            return Convert.ToBase64String(ms.ToArray());
        }

        /// <summary>
        /// A green box with origin (x, 1, 2) and half-size 0.5. Each x gives a stored mesh distinct
        /// vertices, so a swap in list order would show in the byte comparison.
        /// </summary>
        private static DMesh3 Box(double x)
        {
            var editor = new MeshEditor(new DMesh3(true));
            editor.AppendBox(new Frame3f(new Vector3d(x, 1, 2), new Vector3d(0, 1, 1)), new Vector3f(0.5f), Colorf.Green);
            return editor.Mesh;
        }

        [Fact]
        public void Every_storable_data_type_comes_back_equal_through_Save_and_Load()
        {
            var frame = new Frame3f(new Vector3d(1, 2, 3), new Vector3d(1, 0, 1));
            var points = new List<Vector3d> { new Vector3d(1.5, -2.25, 3), new Vector3d(0.5, 0, -8) };
            // One entry per kind of data the cache stores, plus empty nested mesh and frame lists,
            // which check that zero rows come back as empty lists.
            var values = new Dictionary<string, object>
            {
                ["int"] = 42,
                ["string"] = "stage 7",
                ["mesh"] = Box(0),
                ["frame"] = frame,
                ["point"] = new Vector3d(0.1, 0.2, 0.3),
                ["ints"] = new List<int> { 3, -1, 7 },
                ["doubles"] = new List<double> { 0.1, 2.5e10 },
                ["points"] = points,
                ["meshes"] = new List<DMesh3> { Box(1), Box(2) },
                ["frames"] = new List<Frame3f> { frame, Frame3f.Identity },
                ["frame rows"] = new List<List<Frame3f>> { new() { frame, frame }, new() { Frame3f.Identity, frame } },
                ["mesh rows"] = new List<List<DMesh3>> { new() { Box(3) }, new() { Box(4) } },
                ["no mesh rows"] = new List<List<DMesh3>>(),
                ["no frame rows"] = new List<List<Frame3f>>(),
                ["point rows"] = new List<List<Vector3d>> { points, new() { new Vector3d(0.3, 0.7, 1.1) } },
                ["mesh info"] = new MeshInfo(Box(5), frame),
                ["mesh infos"] = new List<MeshInfo> { new MeshInfo(Box(6), frame), new MeshInfo(Box(7), Frame3f.Identity) },
                ["tooth"] = new ToothData(Box(8), frame, 21),
                ["teeth"] = new List<ToothData> { new ToothData(Box(9), frame, 11), new ToothData(Box(10), frame, 48) },
            };
            var dir = Path.Combine(TestFiles.NewDir(), "cache");
            var saved = new ValuesPipeline(new ValuesModule(values));
            TestFiles.CaptureConsole(() => saved.Execute());
            // Execute has filled the module's outputs, and Save writes them under dir.
            saved.Save(dir);

            // The pipeline hands out the data itself, as a module does.
            Assert.Equal(42, saved.GetOutput("int"));
            Assert.Equal(frame, saved.GetOutput("frame"));

            var module = new ValuesModule(new Dictionary<string, object>());
            // Loading into a fresh module that holds no values shows that every output checked
            // below comes from the cache files, not from Execute.
            TestFiles.CaptureConsole(() => new ValuesPipeline(module).Load(dir));

            // Load marks the module processed and restores exactly the saved output names, no more
            // and no fewer.
            Assert.True(module.IsProcessed);
            Assert.Equal(values.Keys.OrderBy(k => k), module.GetOutputNames().OrderBy(k => k));
            Assert.Equal(42, module.GetOutput("int"));
            Assert.Equal("stage 7", module.GetOutput("string"));
            Assert.Equal(Bytes(Box(0)), Bytes((DMesh3)module.GetOutput("mesh")));
            Assert.Equal(frame, module.GetOutput("frame"));
            Assert.Equal(new Vector3d(0.1, 0.2, 0.3), module.GetOutput("point"));
            Assert.Equal(new List<int> { 3, -1, 7 }, module.GetOutput("ints"));
            Assert.Equal(new List<double> { 0.1, 2.5e10 }, module.GetOutput("doubles"));
            Assert.Equal(points, module.GetOutput("points"));
            Assert.Equal(new[] { Bytes(Box(1)), Bytes(Box(2)) }, ((List<DMesh3>)module.GetOutput("meshes")).Select(Bytes));
            Assert.Equal(new List<Frame3f> { frame, Frame3f.Identity }, module.GetOutput("frames"));
            var frameRows = (List<List<Frame3f>>)module.GetOutput("frame rows");
            Assert.Equal(new[] { frame, frame, Frame3f.Identity, frame }, frameRows.SelectMany(r => r));
            Assert.Empty((List<List<DMesh3>>)module.GetOutput("no mesh rows"));
            Assert.Empty((List<List<Frame3f>>)module.GetOutput("no frame rows"));
            var meshRows = (List<List<DMesh3>>)module.GetOutput("mesh rows");
            Assert.Equal(new[] { Bytes(Box(3)), Bytes(Box(4)) }, meshRows.SelectMany(r => r).Select(Bytes));
            var pointRows = (List<List<Vector3d>>)module.GetOutput("point rows");
            Assert.Equal(new[] { 2, 1 }, pointRows.Select(r => r.Count));
            Assert.Equal(new Vector3d(0.3, 0.7, 1.1), pointRows[1][0]);
            var info = (MeshInfo)module.GetOutput("mesh info");
            Assert.Equal((Bytes(Box(5)), frame), (Bytes(info.Mesh), info.Frame));
            var infos = (List<MeshInfo>)module.GetOutput("mesh infos");
            Assert.Equal(new[] { (Bytes(Box(6)), frame), (Bytes(Box(7)), Frame3f.Identity) }, infos.Select(i => (Bytes(i.Mesh), i.Frame)));
            var tooth = (ToothData)module.GetOutput("tooth");
            Assert.Equal((Bytes(Box(8)), frame, 21), (Bytes(tooth.Mesh), tooth.Frame, tooth.ToothNumber));
            var teeth = (List<ToothData>)module.GetOutput("teeth");
            Assert.Equal(new[] { (Bytes(Box(9)), 11), (Bytes(Box(10)), 48) }, teeth.Select(t => (Bytes(t.Mesh), t.ToothNumber)));
        }

        [Fact]
        public void Create_picks_the_container_by_runtime_type()
        {
            // Each pair is a value and the container Create must pick. A plain array, null and a
            // double match none of the typed containers and fall back to RawObjData, so only the
            // List forms map to array containers.
            var cases = new (object value, DataType type)[]
            {
                ("text", DataType.StringData), (3, DataType.IntData), (new DMesh3(), DataType.MeshData),
                (Frame3f.Identity, DataType.FrameData), (Vector3d.Zero, DataType.PointData),
                (new List<int>(), DataType.IntArrayData), (new List<double>(), DataType.DoubleArrayData),
                (new List<Vector3d>(), DataType.PointArrayData), (new List<DMesh3>(), DataType.MeshArrayData),
                (new List<Frame3f>(), DataType.FrameArrayData), (new List<List<Frame3f>>(), DataType.FrameArrayArrayData),
                (new List<List<DMesh3>>(), DataType.MeshArrayArrayData), (new List<List<Vector3d>>(), DataType.PointArrayArrayData),
                (new MeshInfo(new DMesh3(), Frame3f.Identity), DataType.MeshInfoData), (new List<MeshInfo>(), DataType.MeshInfoArrayData),
                (new ToothData(new DMesh3(), Frame3f.Identity, 11), DataType.ToothInfoData), (new List<ToothData>(), DataType.ToothInfoArrayData),
                (new[] { 1, 2 }, DataType.RawObjData), (null, DataType.RawObjData), (2.5, DataType.RawObjData),
            };
            foreach (var (value, type) in cases)
                Assert.Equal(type, ResearchDataUtil.Create(value).Type);
        }

        /// <summary>
        /// Minimal context that records the argument dictionary ExecPipeline parses and returns no
        /// cases.
        /// </summary>
        private class ArgumentsContext : ResearchCLIContext
        {
            public Dictionary<string, string> Received;

            public override void DefineUserInterface(out string programName, out CommandInfo[] commands)
            {
                programName = "arguments";
                // One --run command with a required --input_file and an optional --mode whose
                // default is fast.
                commands = new[]
                {
                    new CommandInfo("--run", "", new[]
                    {
                        new ArgumentInfo("--input_file", "required"),
                        new ArgumentInfo("--mode", "optional", "fast", false),
                    }),
                };
            }

            public override List<CaseInfo> InitializeCaseDataList(Dictionary<string, string> arguments)
            {
                // Keeps the dictionary for the test to inspect; its keys keep their leading
                // dashes.
                Received = arguments;
                return new List<CaseInfo>();
            }

            public override ResearchPipeline InitializePipeline(CaseInfo caseData) => null;
        }

        [Fact]
        public void Arguments_take_defaults_need_required_ones_and_strip_quotes()
        {
            var context = new ArgumentsContext();
            // Arguments are accepted only when the command is present and every required argument
            // is given: dropping either --input_file or --run fails.
            Assert.True(context.CanAcceptArguments(new[] { "--run", "--input_file=a.obj" }));
            Assert.False(context.CanAcceptArguments(new[] { "--run", "--mode=slow" }));
            Assert.False(context.CanAcceptArguments(new[] { "--input_file=a.obj" }));

            // The surrounding double quotes are removed from the value, and --mode, which is not
            // given, takes its default, fast.
            TestFiles.CaptureConsole(() => Assert.Equal(0, context.ExecPipeline(new[] { "--run", "--input_file=\"dir/a b.obj\"" })));
            Assert.Equal("dir/a b.obj", context.Received["--input_file"]);
            Assert.Equal("fast", context.Received["--mode"]);

            // The exit code is not checked here; only the parsed values matter.
            TestFiles.CaptureConsole(() => context.ExecPipeline(new[] { "--run", "--mode=slow", "--input_file=x=y.obj" }));
            Assert.Equal("slow", context.Received["--mode"]);
            // The value is what follows the last '='.
            Assert.Equal("y.obj", context.Received["--input_file"]);
        }
    }
}
