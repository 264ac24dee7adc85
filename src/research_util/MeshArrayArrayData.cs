/*
 * Holds a grid of meshes, as rows of DMesh3, that can be merged into one preview mesh or written
 * to a binary stream. The stream layout is outer count, one shared inner count, then each mesh row
 * by row, so Restore rebuilds every row with the same length.
 */
using g3;
using System;
using System.Collections.Generic;
using System.Linq;

namespace research_util
{
    public class MeshArrayArrayData : BaseData
    {
        //this data can't have irregular length at the moment

        private List<List<DMesh3>> Data;

        public MeshArrayArrayData(object data) {
            Data = data as List<List<DMesh3>>;
            Type = DataType.MeshArrayArrayData;
        }

        public MeshArrayArrayData() {
            Type = DataType.MeshArrayArrayData;
        }

        // copy
        public override object GetData()
        {
            // Builds a new DMesh3 from each mesh, so the returned grid does not share mesh objects
            // with this one.
            return Data.Select(l => l.Select(m => new DMesh3(m, false, true, true)).ToList()).ToList();
        }

        public override DMesh3 Visualize()
        {
            var result = new MeshEditor(new DMesh3(true));
            result.Mesh.EnableVertexColors(Colorf.White);
            foreach (var list in Data) {
                foreach (var mesh in list)
                {
                    // All meshes are appended into one result, which flattens the grid.
                    result.AppendMesh(mesh);
                }
            }
            return result.Mesh;
        }

        public override void Restore(ref System.IO.BinaryReader reader)
        {
            int outerCount = reader.ReadInt32();
            // For 3 rows of 4 meshes the stream holds 3, 4, then 12 meshes.
            int innerCount = reader.ReadInt32();
            List<List<DMesh3>> results = new List<List<DMesh3>>();
            for (int i = 0; i < outerCount; i++) {
                var list = new List<DMesh3>();
                for (int k = 0; k < innerCount; ++k)
                {
                    DMesh3 mesh = new DMesh3(true);
                    gSerialization.Restore(mesh, reader);
                    list.Add(mesh);
                }
                results.Add(list);
            }
            Data = results;
        }

        public override void Store(ref System.IO.BinaryWriter writer)
        {
            int outerCount = Data.Count;
            // Only the first row's length is written, so every row must have that length. An empty
            // outer list writes an inner count of zero.
            int innerCount = outerCount > 0 ? Data.First().Count : 0;
            writer.Write(outerCount);
            writer.Write(innerCount);
            for (int i = 0; i < outerCount; ++i) {
                for (int j = 0; j < innerCount; j++)
                {
                    // The stored meshes are only read here; a new DMesh3 built from each one is
                    // what gets written.
                    gSerialization.Store(new DMesh3(Data[i][j], true, true, true), writer);
                }
            }
        }
    }
}
