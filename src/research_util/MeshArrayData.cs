/*
 * Holds a list of meshes that previews as their merge and is stored as a count followed by each
 * mesh in order. Restore reads the count, restores that many meshes into a new list and replaces
 * Data.
 */
using g3;
using System;
using System.Collections.Generic;
using System.Linq;

namespace research_util
{
    public class MeshArrayData : BaseData
    {
        private List<DMesh3> Data;

        public MeshArrayData(object data) {
            Data = data as List<DMesh3>;
            Type = DataType.MeshArrayData;
        }

        public MeshArrayData() {
            Type = DataType.MeshArrayData;
        }

        // copy
        public override object GetData()
        {
            // Each mesh is copied into a new DMesh3, so callers can edit the results without
            // touching the stored meshes.
            return Data.Select(m => new DMesh3(m, false, true, true)).ToList();
        }

        public override DMesh3 Visualize()
        {
            var result = new MeshEditor(new DMesh3(true));
            result.Mesh.EnableVertexColors(Colorf.White);
            // An empty list gives an empty mesh with vertex colors enabled.
            foreach (var mesh in Data) {
                result.AppendMesh(mesh);
            }
            return result.Mesh;
        }

        public override void Restore(ref System.IO.BinaryReader reader)
        {
            int count = reader.ReadInt32();
            List<DMesh3> results = new List<DMesh3>();
            for (int i = 0; i < count; i++) {
                DMesh3 mesh = new DMesh3();
                gSerialization.Restore(mesh, reader);
                results.Add(mesh);
            }
            Data = results;
        }

        public override void Store(ref System.IO.BinaryWriter writer)
        {
            writer.Write(Data.Count);
            for (int i = 0; i < Data.Count; i++) {
                gSerialization.Store(Data[i], writer);
            }
        }
    }
}
