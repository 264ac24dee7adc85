/*
 * Static helpers shared by the pipeline and modules: named stopwatches for timing, mesh merging
 * and recoloring, 3D text from a polygon font, and writing colored meshes to OBJ files. The timers
 * live in one static dictionary keyed by name, so a Tic and its Toc must use the same name, and
 * any caller can restart another's timer.
 */
using System.Diagnostics;
using g3;

namespace research_util;

public class ResearchUtil {
    private static Dictionary<string, Stopwatch> DictTimers = new();

    public static void Tic(string str_proc_name = "") {
        // Starting a name that is already running replaces its stopwatch, restarting the count.
        DictTimers[str_proc_name] = Stopwatch.StartNew();
    }

    public static long Toc(string str_proc_name = "") {
        // Unknown names give -1; the timer is removed after reading, so a second Toc for one Tic
        // also gives -1.
        if ( !DictTimers.ContainsKey(str_proc_name) )
            return -1;

        // when call toc we expect the timer to be stopped
        var item = DictTimers[str_proc_name];
        item.Stop();
        DictTimers.Remove(str_proc_name);

        return item.ElapsedMilliseconds;
    }

    //====================================
    // Research Helper Function
    public static DMeshAABBTree3 BuildMeshSpatial(DMesh3 mesh) {
        var spatial = new DMeshAABBTree3(mesh);
        spatial.Build(DMeshAABBTree3.BuildStrategy.TopDownMidpoint, DMeshAABBTree3.ClusterPolicy.Default);
        return spatial;
    }

    public static void ClearMeshColors(DMesh3 mesh) {
        foreach ( var vid in mesh.VertexIndices() ) {
            mesh.SetVertexColor(vid, Colorf.White);
        }
    }

    public static DMesh3 CombineMeshes(List<DMesh3> list_mesh_all) {
        // Both branches start from an empty mesh with white vertex colors, so the result has
        // colors enabled even for an empty list.
        if ( list_mesh_all.Count == 0 ) {
            var mesh = new DMesh3(true);
            mesh.EnableVertexColors(Colorf.White);
            return mesh;
        }

        var mesh_template = new DMesh3(true);
        mesh_template.EnableVertexColors(Colorf.White);
        
        for ( int k = 0; k < list_mesh_all.Count; ++k ) {
            MeshEditor.Append(mesh_template, list_mesh_all[k]);
        }

        return mesh_template;
    }

    public static DMesh3 Generate3DLetters(string text, PolygonFont2d font, float scale_ratio, float thickness = 2.5f) {
        var meshes = new List<DMesh3>(text.Length);
        // all letters are placed on the x_axis
        double LETTER_GAP = 7;
        // Letter k is moved 7·k along x after scaling, so spacing does not depend on scale_ratio:
        // in "AB", B sits 7 further right than A. Spaces and characters missing from the font add
        // an empty mesh but still take a slot.
        for ( int k = 0; k < text.Length; k++ ) {
            char c = text[k];
            if ( font.HasCharacter(c) && ' ' != c ) {
                // Each separate part of the glyph, such as the dot of an i, is its own polygon.
                foreach ( var charPoly in font.GetCharacter(c) ) {
                    var generalPoly = charPoly.Duplicate();
                    var poly_gen = new TriangulatedPolygonGenerator();
                    poly_gen.Polygon = generalPoly;
                    poly_gen.Generate();

                    var poly_mesh = new DMesh3();
                    poly_gen.MakeMesh(poly_mesh);
                    MeshTransforms.Scale(poly_mesh, scale_ratio);
                    var mesh_extrude = new MeshExtrudeMesh(poly_mesh);
                    // Extrusion moves vertices along their normals by thickness, giving the flat
                    // glyph depth.
                    mesh_extrude.ExtrudedPositionF = (v, n, vid) => v + thickness * n;
                    mesh_extrude.Extrude();
                    MeshTransforms.Translate(poly_mesh, Vector3d.AxisX * LETTER_GAP * k);
                    meshes.Add(poly_mesh);
                }
            }
            else {
                meshes.Add(new DMesh3(true));
            }
        }

        var mesh_all = CombineMeshes(meshes);
        // Multiplying by the axis keeps only the x part of the centre, so the text is centred on x
        // = 0 while y and z stay.
        MeshTransforms.Translate(mesh_all, -Vector3d.AxisX * mesh_all.CachedBounds.Center);

        return mesh_all;
    }

    public static void WriteColorObjMesh(string obj_file, DMesh3 mesh) {
        // dump visualization as an obj mesh with colors
        var dir_name = Path.GetDirectoryName(obj_file);
        // A bare file name has no directory part, so nothing is created for it.
        if ( !string.IsNullOrEmpty(dir_name) )
            Directory.CreateDirectory(dir_name);
        List<WriteMesh> visMesh = new();
        visMesh.Add(new WriteMesh(mesh));
        var objOpts = WriteOptions.Defaults;
        objOpts.bWriteBinary = true;
        objOpts.bPerVertexColors = true;
        if ( File.Exists(obj_file) )
            File.Delete(obj_file);

        StandardMeshWriter.WriteFile(obj_file, visMesh, objOpts);
    }

    public static string GetDesktopDir() {
        return Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
    }

    public static void WriteDebugMesh(string debug_flag, DMesh3 mesh) {
        var desktop_dir = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        // The name ends in a two-digit year, month and day, so repeated calls with one flag on one
        // day overwrite the same file.
        var today = DateTime.Now.ToString("yyMMdd");
        ResearchUtil.WriteColorObjMesh(Path.Combine(desktop_dir, debug_flag + "-" + today + ".obj"), mesh);
    }

    public static void SetMeshColor(DMesh3 mesh, Colorf color) {
        foreach ( var vid in mesh.VertexIndices() ) {
            mesh.SetVertexColor(vid, color);
        }
    }
}
