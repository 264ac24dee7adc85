/*
 * Turns Base64 strings held on ResearchEnvironment into g3 objects, and turns objects into such
 * strings. A mesh travels as gSerialization bytes, zipped into one entry and Base64-encoded. The
 * font travels as JSON of the small IO classes below, also zipped and Base64-encoded, and is
 * rebuilt into a PolygonFont2d of outer polygons with holes. ConvertFontData runs the font path in
 * reverse from a font file and prints both the JSON and the encoded string. Reading takes the
 * first zip entry whose name lacks __MACOSX.
 */
using System.IO.Compression;
using Newtonsoft.Json;
using g3;

namespace research_util;

// 该类用来准备压缩包资源及数据
public class FontIOData {
    /// <summary>
    /// One entry per character; Newtonsoft fills it from the JSON, and PolygonFont2dFromFontIOData
    /// needs it non-null.
    /// </summary>
    public List<FontCharacterIOData> Data;
}

public class FontCharacterIOData {
    public string Character;
    public List<GeneralPolygon2DIOData> Polygons = new();
}

public class GeneralPolygon2DIOData {
    /// <summary>
    /// One glyph part: an outer boundary plus holes cut from it.
    /// </summary>
    public Polygon2DIOData OutPolygon = new();
    public List<Polygon2DIOData> InsidePolygons = new();
}

public class Polygon2DIOData {
    public List<Vector2dIOData> Vertices = new();
}

public class Vector2dIOData {
    public double X;
    public double Y;

    /// <summary>
    /// Copies the two coordinates of a g3 point for JSON output.
    /// </summary>
    public Vector2dIOData(Vector2d p) {
        X = p.x;
        Y = p.y;
    }
}

public class ResearchResource {
    //-------------------
    // Mesh
    //-------------------
    // 从一个 mesh 拿到编码字符串，使用的方法
    // Mesh -> byte[] -> (zip) -> Base64String
    // ResearchResource.MeshToBase64String(mesh)
    
    // 从一个编码字符串得到 mesh，使用的方法
    // Base64String -> byte[] -> (unzip) -> byte[] -> Mesh
    // ResearchResource.MeshFromBase64String(data_str);
    
    public static DMesh3 GetQuarkGripGeometryMesh() {
        return MeshFromBase64String(ResearchEnvironment.QuarkGripGeometryData);
    }

    //-------------------
    // Font
    //-------------------
    public static PolygonFont2d GetOCRAExtFont() {
        var base64_data_str = ResearchEnvironment.OCRAExtFontData;
        // Base64, then zip, then UTF-8 JSON, then FontIOData; the font is rebuilt on every call,
        // with no caching.
        var zip_data = ByteArrayFromBase64String(base64_data_str);
        var data_str = JsonStringFromZipData(zip_data);
        var data = JsonConvert.DeserializeObject<FontIOData>(data_str);
        return PolygonFont2dFromFontIOData(data);
    }

    public static PolygonFont2d PolygonFont2dFromFontIOData(FontIOData data) {
        var font = new PolygonFont2d();
        // Each JSON character becomes one font character made of one GeneralPolygon2d per stored
        // part, with vertex lists copied in stored order.
        for ( int i = 0; i < data.Data.Count; ++i ) {
            var character = data.Data[i].Character;
            var raw_polygons = data.Data[i].Polygons;
            var poly_list = new List<GeneralPolygon2d>();

            for ( int k = 0; k < raw_polygons.Count; ++k ) {
                var poly = new GeneralPolygon2d();
                var out_poly = PolygonFromVertices(raw_polygons[k].OutPolygon.Vertices
                    .Select(p => new Vector2d(p.X, p.Y)).ToList());
                poly.Outer = out_poly;

                for ( int g = 0; g < raw_polygons[k].InsidePolygons.Count; ++g ) {
                    var in_poly = PolygonFromVertices(raw_polygons[k].InsidePolygons[g].Vertices
                        .Select(p => new Vector2d(p.X, p.Y)).ToList());
                    // The flags skip the check that the hole lies inside the outer polygon and
                    // keep the orientation check.
                    poly.AddHole(in_poly, false, true);
                }

                poly_list.Add(poly);
            }

            font.AddCharacter(character, poly_list.ToArray());
        }

        return font;
    }

    public static Polygon2d PolygonFromVertices(List<Vector2d> vertices) {
        var poly = new Polygon2d();
        for ( int k = 0; k < vertices.Count; ++k ) {
            poly.AppendVertex(vertices[k]);
        }

        return poly;
    }

    //-------------------
    // Data Construction
    //-------------------
    public static byte[] ByteArrayToZipData(byte[] data) {
        var ms = new MemoryStream();
        // The archive must be disposed before ToArray so its closing records are written; ToArray
        // still works on the MemoryStream after the archive closes it.
        using ( var archive = new ZipArchive(ms, ZipArchiveMode.Create, false) ) {
            using ( var stream = archive.CreateEntry("data").Open() ) {
                using ( var writer = new BinaryWriter(stream) ) {
                    // Write(byte[]) writes the raw bytes with no length prefix, so the entry holds
                    // exactly the input.
                    writer.Write(data);
                }
            }
        }

        return ms.ToArray();
    }

    public static byte[] ByteArrayFromZipData(byte[] zipData) {
        using var archive = new ZipArchive(new MemoryStream(zipData), ZipArchiveMode.Read, false);
        // First throws InvalidOperationException when the archive is empty or every entry is a
        // __MACOSX one; only one entry is read.
        var stream = archive.Entries.Where(e => !e.FullName.Contains("__MACOSX")).First().Open();
        var ms = new MemoryStream();
        stream.CopyTo(ms);
        return ms.ToArray();
    }

    public static byte[] JsonStringToZipData(string json) {
        var data = System.Text.Encoding.UTF8.GetBytes(json);
        return ByteArrayToZipData(data);
    }

    public static string JsonStringFromZipData(byte[] data) {
        using var archive = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read, false);
        // Same lookup as ByteArrayFromZipData; the bytes are then decoded as UTF-8, matching
        // JsonStringToZipData.
        var stream = archive.Entries.Where(e => !e.FullName.Contains("__MACOSX")).First().Open();
        var ms = new MemoryStream();
        stream.CopyTo(ms);
        var down_data = ms.ToArray();
        var json = System.Text.Encoding.UTF8.GetString(down_data);
        return json;
    }

    public static string ByteArrayToBase64String(byte[] data) {
        return Convert.ToBase64String(data);
    }

    public static byte[] ByteArrayFromBase64String(string str) {
        return Convert.FromBase64String(str);
    }

    // generate font data
    public static void ConvertFontData(string font_file) {
        var font = PolygonFont2d.ReadFont(font_file);
        var data = new FontIOData();
        data.Data = new List<FontCharacterIOData>();

        // Copies each character's outer polygons and holes as X/Y lists, the inverse of
        // PolygonFont2dFromFontIOData.
        foreach ( var (character, character_info) in font.Characters ) {
            var fc_data = new FontCharacterIOData();
            fc_data.Character = character;
            fc_data.Polygons = new List<GeneralPolygon2DIOData>();

            var gp_polygons = character_info.Polygons;
            for ( int k = 0; k < gp_polygons.Length; ++k ) {
                var gp_data = new GeneralPolygon2DIOData();
                gp_data.OutPolygon.Vertices = gp_polygons[k].Outer.Vertices
                    .Select(p => new Vector2dIOData(p))
                    .ToList();

                for ( int g = 0; g < gp_polygons[k].Holes.Count; ++g ) {
                    var hole_data = new Polygon2DIOData();
                    hole_data.Vertices = gp_polygons[k].Holes[g].Vertices
                        .Select(p => new Vector2dIOData(p)).ToList();
                    gp_data.InsidePolygons.Add(hole_data);
                }

                fc_data.Polygons.Add(gp_data);
            }

            data.Data.Add(fc_data);
        }

        var data_str = JsonConvert.SerializeObject(data);
        Console.WriteLine("data = ");
        Console.WriteLine("----");
        Console.WriteLine(data_str);
        Console.WriteLine("----");
        Console.WriteLine();

        // The JSON goes through the same zip and Base64 steps that GetOCRAExtFont undoes.
        var encode_data_str = ResearchResource.ByteArrayToBase64String(
            ResearchResource.JsonStringToZipData(data_str)
        );
        Console.WriteLine("encode_data_str = ");
        Console.WriteLine("----");
        Console.WriteLine(encode_data_str);
        Console.WriteLine("----");
        Console.WriteLine();
    }

    //-------------------
    // Binary Zip Helper
    //-------------------
    private static byte[] _MeshToByteArray(DMesh3 mesh) {
        var ms = new MemoryStream();
        // The writer is disposed before ToArray so every written byte is flushed into the stream.
        using ( var writer = new BinaryWriter(ms) ) {
            gSerialization.Store(mesh, writer);
        }

        return ms.ToArray();
    }

    private static DMesh3 _MeshFromByteArray(byte[] data) {
        var mesh = new DMesh3(true);
        using ( var reader = new BinaryReader(new MemoryStream(data)) ) {
            gSerialization.Restore(mesh, reader);
        }

        return mesh;
    }

    public static string MeshToBase64String(DMesh3 mesh) {
        return ByteArrayToBase64String(ByteArrayToZipData(_MeshToByteArray(mesh)));
    }

    public static DMesh3 MeshFromBase64String(string dataStr) {
        return _MeshFromByteArray(ByteArrayFromZipData(ByteArrayFromBase64String(dataStr)));
    }
}
