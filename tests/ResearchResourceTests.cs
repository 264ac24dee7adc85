/*
 * Checks the resources research_util embeds and what it builds from them. It covers the embedded
 * font that labels are cut from, 3D letters extruded from its glyphs, and the coloured labels on a
 * visualised MeshExamplePipeline. It also checks the round trip through ConvertFontData's encoded
 * output and the packaged grip mesh. Every letter call uses a scale of 0.2 and a thickness of 0.5.
 */
using g3;
using Newtonsoft.Json;
using research_util;
using research_util_example;
using Xunit;

namespace tests
{
    /// <summary>
    /// The embedded font and mesh resources, the 3D letters made from the font, and the labels they
    /// give a pipeline's visualisation.
    /// </summary>
    public class ResearchResourceTests
    {
        [Fact]
        public void Font_resource_holds_the_characters_of_case_and_module_names()
        {
            var font = ResearchResource.GetOCRAExtFont();
            var needed = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789-_";
            Assert.All(needed, c => Assert.True(font.HasCharacter(c), "missing " + c));
            // The space has no glyph, yet Generate3DLetters still gives it a slot, as the next
            // test shows.
            Assert.False(font.HasCharacter(' '));
        }

        [Fact]
        public void Letters_are_one_solid_each_seven_apart_and_centred()
        {
            var font = ResearchResource.GetOCRAExtFont();
            var a = ResearchUtil.Generate3DLetters("A", font, 0.2f, 0.5f);
            var b = ResearchUtil.Generate3DLetters("B", font, 0.2f, 0.5f);
            var ab = ResearchUtil.Generate3DLetters("AB", font, 0.2f, 0.5f);
            var aGapA = ResearchUtil.Generate3DLetters("A A", font, 0.2f, 0.5f);

            // Letters are added without sharing vertices, so AB has exactly A's plus B's vertex
            // count.
            Assert.Equal(a.VertexCount + b.VertexCount, ab.VertexCount);
            Assert.Equal(0, a.CachedBounds.Center.x, 6);
            Assert.Equal(0, aGapA.CachedBounds.Center.x, 6);
            // A space keeps its slot, so the second A starts 14 units after the first.
            Assert.Equal(a.CachedBounds.Width + 14, aGapA.CachedBounds.Width, 6);
            Assert.Equal(2 * a.VertexCount, aGapA.VertexCount);
            // Extruded to the thickness given, after scaling.
            Assert.Equal(0.5, a.CachedBounds.Max.z - a.CachedBounds.Min.z, 6);

            // An i is a stem and a dot, two polygons: both are extruded.
            var parts = font.GetCharacter('i');
            Assert.True(parts.Length > 1);
            // Scaling the glyph outlines by 0.2 gives the expected letter height, matched to 4
            // places against the extruded mesh; if the dot were dropped, the height would shrink
            // to the stem's.
            var ys = parts.SelectMany(p => p.Outer.Vertices).Select(v => v.y * 0.2).ToList();
            Assert.Equal(ys.Max() - ys.Min(), ResearchUtil.Generate3DLetters("i", font, 0.2f, 0.5f).CachedBounds.Height, 4);
        }

        [Fact]
        public void Labelled_pipeline_visualises_gold_flag_and_blue_module_labels()
        {
            var dir = TestFiles.NewDir();
            var caseInfo = new CaseInfo("box", new Dictionary<string, string> { ["input_file"] = TestFiles.WriteBoxObj(Path.Combine(dir, "box.obj")) });
            var pipeline = new MeshExamplePipeline(caseInfo);
            // The pipeline must execute before Visualize so its modules have results; the vis
            // subfolder is not created here.
            TestFiles.CaptureConsole(() => Assert.Equal(0, pipeline.Execute()));

            var obj = Path.Combine(dir, "vis", "box-VIS.obj");
            ResearchUtil.WriteColorObjMesh(obj, pipeline.Visualize());
            // Each v line holds v, x, y, z and then the colour, so skipping four fields leaves the
            // colour text, for example 1 0.84 0.
            var colors = File.ReadLines(obj).Where(l => l.StartsWith("v ")).Select(l => string.Join(" ", l.Split(' ').Skip(4))).ToList();

            // "box" is 3 gold letters; "load" and "center" are 10 blue ones; the meshes are white.
            var font = ResearchResource.GetOCRAExtFont();
            int Letters(string s) => ResearchUtil.Generate3DLetters(s, font, 0.2f, 0.5f).VertexCount;
            Assert.Equal(Letters("box"), colors.Count(c => c == "1 0.84 0"));
            // Gold must match the box label exactly, while blue is only checked as a lower bound.
            Assert.True(colors.Count(c => c == "0 0 1") >= Letters("load") + Letters("center"));
            Assert.Contains("1 1 1", colors);
        }

        [Fact]
        public void ConvertFontData_prints_a_resource_that_decodes_to_the_same_glyphs()
        {
            var output = TestFiles.CaptureConsole(() => ResearchResource.ConvertFontData(TestFiles.OcrAFont));
            var lines = output.Split('\n').Select(l => l.TrimEnd('\r')).ToList();
            // ConvertFontData prints the encoded resource two lines below the encode_data_str =
            // line; that Base64 text is unzipped to JSON and read back as a font.
            var encoded = lines[lines.IndexOf("encode_data_str = ") + 2];

            var data = JsonConvert.DeserializeObject<FontIOData>(ResearchResource.JsonStringFromZipData(ResearchResource.ByteArrayFromBase64String(encoded)));
            var decoded = ResearchResource.PolygonFont2dFromFontIOData(data);
            var read = PolygonFont2d.ReadFont(TestFiles.OcrAFont);

            // Decoding must give the same characters and, for each glyph, the same number of
            // polygons, the same outer vertex counts and the same hole counts as reading the font
            // file directly.
            Assert.Equal(read.Characters.Keys.OrderBy(k => k), decoded.Characters.Keys.OrderBy(k => k));
            foreach (var (c, info) in read.Characters)
            {
                var other = decoded.Characters[c].Polygons;
                Assert.Equal(info.Polygons.Select(p => p.Outer.Vertices.Count), other.Select(p => p.Outer.Vertices.Count));
                Assert.Equal(info.Polygons.Select(p => p.Holes.Count), other.Select(p => p.Holes.Count));
            }
            // The shipped resource was made this way from the same font.
            Assert.Equal(read.Characters.Keys.OrderBy(k => k), ResearchResource.GetOCRAExtFont().Characters.Keys.OrderBy(k => k));
        }

        [Fact]
        public void Quark_grip_resource_is_the_placeholder_box()
        {
            // The resource is an 8-vertex box measuring 10 by 10 in x and y.
            var mesh = ResearchResource.GetQuarkGripGeometryMesh();
            Assert.Equal(8, mesh.VertexCount);
            Assert.Equal(10, mesh.CachedBounds.Width, 6);
            Assert.Equal(10, mesh.CachedBounds.Height, 6);
        }
    }
}
