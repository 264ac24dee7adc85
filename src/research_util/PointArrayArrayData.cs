/*
 * Holds rows of points, one polyline per row, where rows may differ in length. Each row is
 * previewed as a solid blue tube along its points. The stream writes the row count and then, for
 * each row, its own point count followed by its points, so Restore needs no shared row length.
 */
using g3;
using System;
using System.Collections.Generic;
using System.Linq;

namespace research_util
{
    public class PointArrayArrayData : BaseData
    {
        //this data can have irregular length

        private List<List<Vector3d>> Data;

        public PointArrayArrayData(object data) {
            Data = data as List<List<Vector3d>>;
            Type = DataType.PointArrayArrayData;
        }

        public PointArrayArrayData() {
            Type = DataType.PointArrayArrayData;
        }

        public override object GetData()
        {
            // Returns the stored lists themselves.
            return Data;
        }

        public override DMesh3 Visualize()
        {
            DMesh3 result = new DMesh3(true);
            result.EnableVertexColors(Colorf.White);
            MeshEditor ed = new MeshEditor(result);

            for (int i = 0; i < Data.Count; i++) {
                // The tube radius is 0.025; each row is passed as an array of its points.
                ed.AppendPathSolid(Data[i].ToArray(), .025f, Colorf.Blue);
            }

            return result;
        }

        public override void Restore(ref System.IO.BinaryReader reader)
        {
            int outerCount = reader.ReadInt32();
            List<List<Vector3d>> results = new List<List<Vector3d>>(outerCount);
            for (int i = 0; i < outerCount; ++i)
            {
                // Rows of 2 and 5 points are laid out as 2, then 2 and two points, then 5 and five
                // points.
                int innerCount = reader.ReadInt32();
                List<Vector3d> innerResults = new List<Vector3d>(innerCount);
                for (int j = 0; j < innerCount; ++j)
                {
                    // Zero is only a starting value that Restore replaces.
                    Vector3d point = Vector3d.Zero;
                    gSerialization.Restore(ref point, reader);
                    innerResults.Add(point);
                }
                results.Add(innerResults);
            }
            Data = results;
        }

        public override void Store(ref System.IO.BinaryWriter writer)
        {
            int outerCount = Data.Count;
            writer.Write(outerCount);
            for (int i = 0; i < outerCount; ++i)
            {
                writer.Write(Data[i].Count);
                for (int j = 0; j < Data[i].Count; ++j)
                {
                    gSerialization.Store(Data[i][j], writer);
                }
            }
        }
    }
}
