/*
 * Base for one pipeline step: a subclass implements Execute, reads named inputs and globals, and
 * publishes named outputs through SetOutput. Values sit in string-keyed dictionaries of BaseData.
 * The owning pipeline hands in the input and global dictionaries, so a module's input is the
 * previous module's output dictionary itself. Outputs can be written to a binary stream and read
 * back, and reading them back marks the module processed. Visualize merges the meshes of the
 * outputs whose visibility flag is set.
 */
using System.Collections.Generic;
using System.IO;

using g3;

namespace research_util;

public abstract class ResearchModule : IExecutable, IVisualizable, ISerializable {
    public abstract int Execute();
    
    private string Name;
    public string GetName() { return Name; }
    
    public bool IsVisualized = true;
    
    /// <summary>
    /// SetInput and SetGlobal replace these dictionaries by reference, so they are normally the
    /// pipeline's own; a value stored through SetGlobal(name, data) is seen by later modules.
    /// </summary>
    protected Dictionary<string, BaseData> InputDataItems = new();
    protected Dictionary<string, BaseData> OutputDataItems = new();
    protected Dictionary<string, BaseData> GlobalDataItems = new();
    /// <summary>
    /// Per-output display flag; IsDataVisible treats a name with no entry as hidden.
    /// </summary>
    protected Dictionary<string, bool> DataVisibilities = new();
    
    public bool IsProcessed = false;
    public bool IsForceExecute = false;
    public bool IsDebugMode = false;

    protected object GlobalDataObject = null;
    
    public ResearchModule(string module_name) {
        Name = module_name;
    }

    public void SetGlobalDataObject(object obj) {
        GlobalDataObject = obj;
    }

    public T? GetGlobalDataObject<T>() where T : class {
        return GlobalDataObject as T;
    }

    public void SetGlobal(Dictionary<string, BaseData> data_items) {
        GlobalDataItems = data_items;
    }
    
    public void SetGlobal(string data_name, object data) {
        if ( !GlobalDataItems.ContainsKey(data_name) )
            GlobalDataItems.Add(data_name, ResearchDataUtil.Create(data));
        else
            GlobalDataItems[data_name] = ResearchDataUtil.Create(data);
    }
    
    public void SetInput(Dictionary<string, BaseData> data_items) {
        InputDataItems = data_items;
    }

    public void SetOutput(string data_name, object data, bool vis = true) {
        if (!OutputDataItems.ContainsKey(data_name))
            OutputDataItems.Add(data_name, ResearchDataUtil.Create(data));
        else
            OutputDataItems[data_name] = ResearchDataUtil.Create(data);
        
        if (!DataVisibilities.ContainsKey(data_name))
            DataVisibilities.Add(data_name, vis);
        else
            DataVisibilities[data_name] = vis;
    }

    public void ClearOutput() {
        // The next module's input is this same dictionary object, so clearing it also empties that
        // input.
        OutputDataItems.Clear();
        DataVisibilities.Clear();
    }
    
    public object? GetInput(string data_name) {
        if ( !InputDataItems.ContainsKey(data_name) ) {
            return null;
        }
        return InputDataItems[data_name].GetData();
    }
    
    public object? GetGlobal(string data_name) {
        if ( !GlobalDataItems.ContainsKey(data_name) ) {
            return null;
        }
        return GlobalDataItems[data_name].GetData();
    }

    public Dictionary<string, BaseData> GetOutput() {
        return OutputDataItems;
    }

    public void SetDataVisibilities(string[]? data_names, bool vis) {
        if ( data_names == null || data_names.Length == 0 )
            return;

        // TryAdd only fills names that have no flag yet: after SetOutput("a", x, false), passing
        // "a" with true leaves it hidden.
        foreach ( var data_name in data_names )
            DataVisibilities.TryAdd(data_name, vis);
    }

    public bool IsDataVisible(string data_name) {
        if ( !DataVisibilities.ContainsKey(data_name) )
            return false;

        return DataVisibilities[data_name];
    }
    
    public string[] GetOutputNames() {
        return OutputDataItems.Select(item=>item.Key).ToArray();
    }

    public object? GetOutput(string data_name) {
        if ( !OutputDataItems.ContainsKey(data_name) ) {
            return null;
        }
        return OutputDataItems[data_name].GetData();
    }

    // only use the name to connect to the parent module output
    public void ConnectInput(string[] data_names) {
        foreach ( var data_name in data_names ) {
            InputDataItems.Add(data_name, null);
        }
    }

    public void Store(ref BinaryWriter writer) {
        foreach ( var (name, data) in OutputDataItems ) {
            ResearchDataUtil.Store(ref writer, name, data);
        }
    }

    public void Restore(ref BinaryReader reader) {
        // Reads records until the stream ends. Add throws if a restored name is already an output,
        // so restore only into a module with no outputs. An existing visibility flag is kept, and
        // new names default to visible. IsProcessed makes the pipeline skip Execute.
        while ( reader.BaseStream.Length != reader.BaseStream.Position ) {
            ResearchDataUtil.Restore(ref reader, out var decode_name, out var decode_data);
            OutputDataItems.Add(decode_name, decode_data);
            if ( !DataVisibilities.ContainsKey(decode_name) ) {
                DataVisibilities.Add(decode_name, true);
            }
        }

        IsProcessed = true;
    }

    public DMesh3 Visualize() {
        List<DMesh3> all_meshes = new();
        // Null outputs and hidden ones are skipped; with none left, CombineMeshes returns an empty
        // mesh with white vertex colors.
        foreach ( var output_item in OutputDataItems ) {
            if ( output_item.Value != null && IsDataVisible(output_item.Key) )
                all_meshes.Add(output_item.Value.Visualize());
        }

        return ResearchUtil.CombineMeshes(all_meshes);
    }
}
