/*
 * Holds a grid of coordinate frames, as rows of Frame3f, and can draw them or write them to a
 * binary stream. Visualize turns every frame into three colored axis lines. Store and Restore
 * share one layout: outer count, inner count, then the frames row by row. Restore must read
 * exactly what Store wrote, so the two methods change together.
 */
using g3;
using System;
using System.Collections.Generic;
using System.Linq;

namespace research_util{
    public class FrameArrayArrayData : BaseData
    {
        //this data can't have irregular length at the moment

        private List<List<Frame3f>> Data;

        public FrameArrayArrayData(object data) {
            // A value of another type leaves Data null; the parameterless constructor also leaves
            // it null until Restore fills it.
            Data = data as List<List<Frame3f>>;
            Type = DataType.FrameArrayArrayData;
        }

        public FrameArrayArrayData() {
            Type = DataType.FrameArrayArrayData;
        }

        public override object GetData()
        {
            // Returns the stored list itself, not a copy.
            return Data;
        }

        public override DMesh3 Visualize()
        {
            var result = new MeshEditor(new DMesh3(true));
            result.Mesh.EnableVertexColors(Colorf.White);
            for (int i = 0; i < Data.Count; i++) {
                for (int j = 0; j < Data[i].Count; ++j)
                {
                    var frame = Data[i][j];
                    Vector3d o = frame.Origin;
                    Vector3d x = frame.X;
                    Vector3d y = frame.Y;
                    Vector3d z = frame.Z;

                    // Each axis is drawn 10 units long and 0.2 wide: red for X, green for Y, blue
                    // for Z.
                    float l = 10;
                    float w = 0.2f;
                    result.AppendLine(new Segment3d(o, o + x * l), w, Colorf.Red);
                    result.AppendLine(new Segment3d(o, o + y * l), w, Colorf.Green);
                    result.AppendLine(new Segment3d(o, o + z * l), w, Colorf.Blue);
                }
            }
            return result.Mesh;
        }

        public override void Restore(ref System.IO.BinaryReader reader)
        {
            int outerCount = reader.ReadInt32();
            // A single inner count applies to every row; for 2 rows of 3 frames the stream holds
            // 2, 3 and then 6 frames.
            int innerCount = reader.ReadInt32();
            List<List<Frame3f>> results = new List<List<Frame3f>>(outerCount);
            for (int i = 0; i < outerCount; ++i)
            {
                List<Frame3f> innerResults = new List<Frame3f>(innerCount);
                for (int j=0; j < innerCount; ++j)
                {
                    Frame3f frame = Frame3f.Identity;
                    gSerialization.Restore(ref frame, reader);
                    innerResults.Add(frame);
                }
                results.Add(innerResults);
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
            for (int i = 0; i < outerCount; ++i)
            {
                for (int j = 0; j < innerCount; ++j)
                {
                    gSerialization.Store(Data[i][j], writer);
                }
            }
        }
    }
}
