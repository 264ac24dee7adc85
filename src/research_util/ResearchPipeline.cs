/*
 * Runs an ordered chain of modules and exposes the last module's output. Each module is fed the
 * output dictionary of the one before, and all of them share one global dictionary and one global
 * object. Modules already processed, for instance restored by Load, are skipped unless forced, and
 * the run stops at the first nonzero result. Save and Load keep each module's outputs in one file
 * per module name inside a directory. Visualize lays every module's mesh out left to right, each
 * above its name label.
 */
using g3;

namespace research_util;

public abstract class ResearchPipeline : IExecutable, IVisualizable, IRestorable {
    public string PipelineFlag = "";
    public bool DisplaySteps = true;

    private List<ResearchModule> Modules = new();
    public bool VisualizeOnlyLastModule = false;
    public bool ElevateVisualization = false;

    private Dictionary<string, BaseData> PipelineInputDataItems = new();
    private Dictionary<string, BaseData> PipelineOutputDataItems = new();
    private Dictionary<string, BaseData> PipelineGlobalDataItems = new();
    private Object PipelineGlobalDataObject = null;

    public void SetPipelineFlag(string flag) {
        PipelineFlag = flag;
    }

    public ResearchModule GetResearchModule(string name) {
        // Returns the last module with a matching name; Last throws InvalidOperationException when
        // none matches.
        return Modules.Where(obj => obj.GetName() == name).ToList().Last();
    }

    public ResearchModule GetLastResearchModule() {
        // Throws InvalidOperationException on a pipeline with no modules.
        return Modules.Last();
    }

    protected void AddModule(ResearchModule module) {
        Modules.Add(module);
    }

    protected void SetInput(string data_name, object data) {
        if ( !PipelineInputDataItems.ContainsKey(data_name) ) {
            PipelineInputDataItems.Add(data_name, ResearchDataUtil.Create(data));
        }
        else {
            PipelineInputDataItems[data_name] = ResearchDataUtil.Create(data);
        }
    }

    public void SetOutput(string data_name, object data) {
        if ( !PipelineOutputDataItems.ContainsKey(data_name) ) {
            PipelineOutputDataItems.Add(data_name, ResearchDataUtil.Create(data));
        }
        else {
            PipelineOutputDataItems[data_name] = ResearchDataUtil.Create(data);
        }
    }

    public object? GetOutput(string data_name) {
        if ( PipelineOutputDataItems.ContainsKey(data_name) ) {
            return PipelineOutputDataItems[data_name].GetData();
        }
        return null;
    }

    public void SetGlobal(string data_name, object data) {
        if ( !PipelineGlobalDataItems.ContainsKey(data_name) ) {
            PipelineGlobalDataItems.Add(data_name, ResearchDataUtil.Create(data));
        }
        else {
            PipelineGlobalDataItems[data_name] = ResearchDataUtil.Create(data);
        }
    }

    public void SetGlobalDataObject(object data) {
        PipelineGlobalDataObject = data;
    }

    public T? GetGlobalDataObject<T>(object data) where T : class {
        return PipelineGlobalDataObject as T;
    }

    public int Execute() {
        if ( Modules == null || Modules.Count == 0 ) {
            throw new Exception("ERROR: no modules inside pipeline");
        }

        // Only the first module reads the pipeline inputs; each later one gets its predecessor's
        // output dictionary itself.
        Modules.First().SetInput(PipelineInputDataItems);
        if ( DisplaySteps )
            Console.WriteLine(
                "----------------------------------------------------------------------------------------------------");

        for ( int k = 0; k < Modules.Count; k++ ) {
            // Every module gets the same global dictionary object, so a global set by one module
            // is visible to the modules after it.
            Modules[k].SetGlobal(PipelineGlobalDataItems);
            Modules[k].SetGlobalDataObject(PipelineGlobalDataObject);

            if ( k != 0 ) {
                Modules[k].SetInput(Modules[k - 1].GetOutput());
            }
            
            if ( DisplaySteps )
                Console.Write("[" + Modules[k].GetName() + "]");

            // Load sets IsProcessed, so a restored module keeps its restored outputs unless
            // IsForceExecute is set.
            if ( Modules[k].IsForceExecute || !Modules[k].IsProcessed ) {
                ResearchUtil.Tic(Modules[k].GetName());
                var ret = Modules[k].Execute();
                // A nonzero result ends the run at once: later modules do not run and the pipeline
                // outputs keep their earlier value.
                if ( ret != 0 ) {
                    return ret;
                }

                var time_ms = ResearchUtil.Toc(Modules[k].GetName());
                // Elapsed time prints even when DisplaySteps is off.
                Console.Write("(" + time_ms + " msec)");
            }

            if ( DisplaySteps && Modules.Count - 1 > k )
                Console.Write(" ===>>> ");
        }

        Console.WriteLine();
        if ( DisplaySteps )
            Console.WriteLine(
                "----------------------------------------------------------------------------------------------------");
        Console.WriteLine();
        Console.WriteLine();

        // The pipeline outputs are the last module's dictionary itself, not a copy.
        PipelineOutputDataItems = Modules.Last().GetOutput();

        return 0;
    }

    // BaseData -> DMesh3 -> visualize
    public DMesh3 Visualize() {
        // With VisualizeOnlyLastModule set, GetRange(Count - 1, 1) needs at least one module and
        // throws otherwise.
        var visual_modules = VisualizeOnlyLastModule ? Modules.GetRange(Modules.Count - 1, 1) : Modules;

        var ocra_font = ResearchResource.GetOCRAExtFont();
        double block_gap = 20;
        var visual_mesh = new DMesh3(true);
        visual_mesh.EnableVertexColors(Colorf.White);

        if ( !string.IsNullOrEmpty(PipelineFlag) ) {
            var mesh_flag = ResearchUtil.Generate3DLetters(PipelineFlag, ocra_font, 0.2f, 0.5f);
            ResearchUtil.SetMeshColor(mesh_flag, Colorf.Gold);
            MeshEditor.Append(visual_mesh, mesh_flag);
        }

        int valid_visual_count = 0;
        for ( int k = 0; k < visual_modules.Count; k++ ) {
            if ( visual_modules[k].IsVisualized == false )
                continue;
            
            var mesh_label = ResearchUtil.Generate3DLetters(visual_modules[k].GetName(), ocra_font, 0.2f, 0.5f);
            ResearchUtil.SetMeshColor(mesh_label, Colorf.Blue);
            // Labels start 50 below the origin; the module mesh is then lifted so its bottom sits
            // 5 above the label top.
            MeshTransforms.Translate(mesh_label, -Vector3d.AxisY * 50);

            var new_mesh = visual_modules[k].Visualize();
            // With a label top at -45 and a mesh centred at y 10 with height 20, the shift is -45
            // + 5 + 10 - 10 = -40, putting the mesh bottom at -40, which is -45 + 5.
            MeshTransforms.Translate(new_mesh, (mesh_label.CachedBounds.Max.y + 5 + new_mesh.CachedBounds.Height / 2 - new_mesh.CachedBounds.Center.y) * Vector3d.AxisY);
            // Centres the label under the mesh on x before the two are merged into one block.
            MeshTransforms.Translate(mesh_label, (new_mesh.CachedBounds.Center.x - mesh_label.CachedBounds.Center.x ) * Vector3d.AxisX );
            MeshEditor.Append(new_mesh, mesh_label);

            // position the mesh
            var visual_mesh_right = visual_mesh.CachedBounds.Max.x;
            var this_mesh_center = new_mesh.CachedBounds.Center.x;
            var this_mesh_width = new_mesh.CachedBounds.Width;
            // The left edge of this block lands block_gap (20) to the right of everything placed
            // so far: with a right edge at 100 and a width of 40, its centre moves to 140.
            MeshTransforms.Translate(new_mesh, (visual_mesh_right + block_gap + this_mesh_width / 2 - this_mesh_center) * Vector3d.AxisX);
            MeshEditor.Append(visual_mesh, new_mesh);
            
            valid_visual_count++;
        }
        
        // Shifts the whole row so its bounding box is centred on x = 0; y and z stay as placed.
        MeshTransforms.Translate(visual_mesh, -new Vector3d(visual_mesh.CachedBounds.Center.x, 0, 0));
        
        if ( ElevateVisualization )
            MeshTransforms.Translate(visual_mesh, Vector3d.AxisZ * 30);


        return visual_mesh;
    }

    // use each module name as a filename to save cache result
    public void Load(string path) {
        // load module result from path
        // The path is a directory, and each cache file is named after its module, so modules with
        // equal names share one file.
        for ( int k = 0; k < Modules.Count; ++k ) {
            var file_path = Path.Combine(path, Modules[k].GetName());
            // Missing files and empty ones are skipped; Save writes an empty file for a module
            // with no outputs, so such a module is left to run.
            if ( !File.Exists(file_path) || new FileInfo(file_path).Length == 0 )
                continue;

            Console.WriteLine("LOADING MODULE RESULT: " + Modules[k].GetName() + " from " + file_path);
            
            var fs = new FileStream(file_path, FileMode.Open);
            var reader = new BinaryReader(fs);
            // Restore adds into the module's output dictionary, which throws on a name already
            // present, so load before a module has run; the streams are closed in finally even
            // then.
            try {
                Modules[k].Restore(ref reader);
            }
            finally {
                reader.Close();
                reader.Dispose();
                fs.Close();
                fs.Dispose();
            }
        }
    }

    public void Save(string path) {
        if ( !Directory.Exists(path) )
            Directory.CreateDirectory(path);

        for ( int k = 0; k < Modules.Count; ++k ) {
            // The module name is used directly as the file name, so a later module with the same
            // name overwrites an earlier one's file.
            var file_path = Path.Combine(path, Modules[k].GetName());
            if ( File.Exists(file_path) )
                File.Delete(file_path);

            var writer = new BinaryWriter(new FileStream(file_path, FileMode.Create));
            Modules[k].Store(ref writer);
            writer.Close();
        }
    }

    //-------------------
    // Config Settings
    //-------------------
    public void SetDebugMode(bool debug_mode) {
        // Sets IsDebugMode on every module; an empty pipeline is left untouched.
        if ( Modules == null || Modules.Count == 0 )
            return;
        
        foreach(var item in Modules)
            item.IsDebugMode = debug_mode;
    }
    
}
