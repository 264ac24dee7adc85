/*
 * Holds a flat list of coordinate frames, drawn as axis triads and stored as a count followed by
 * each frame. Store writes Data.Count and then the frames in order. Restore reads that count back
 * and fills a new list, replacing whatever was held.
 */
using g3;
using System;
using System.Collections.Generic;
using System.Linq;

namespace research_util
{
    public class FrameArrayData : BaseData
    {
        private List<Frame3f> Data;

        public FrameArrayData(object data) {
            // A value that is not a List<Frame3f> leaves Data null.
            Data = data as List<Frame3f>;
            Type = DataType.FrameArrayData;
        }

        public FrameArrayData() {
            Type = DataType.FrameArrayData;
        }

        public override object GetData()
        {
            // Returns the stored list itself, so callers share it with this object.
            return Data;
        }

        public override DMesh3 Visualize()
        {
            var result = new MeshEditor(new DMesh3(true));
            result.Mesh.EnableVertexColors(Colorf.White);
            for (int i = 0; i < Data.Count; i++) {
                var frame = Data[i];
                Vector3d o = frame.Origin;
                Vector3d x = frame.X;
                Vector3d y = frame.Y;
                Vector3d z = frame.Z;

                // Axes are 10 units long and 0.2 wide, colored red, green and blue for X, Y and Z.
                float l = 10;
                float w = 0.2f;
                result.AppendLine(new Segment3d(o, o + x * l), w, Colorf.Red);
                result.AppendLine(new Segment3d(o, o + y * l), w, Colorf.Green);
                result.AppendLine(new Segment3d(o, o + z * l), w, Colorf.Blue);
            }
            return result.Mesh;
        }

        public override void Restore(ref System.IO.BinaryReader reader)
        {
            int count = reader.ReadInt32();
            List<Frame3f> results = new List<Frame3f>();
            for (int i = 0; i < count; i++) {
                // Identity is only a starting value; Restore overwrites it from the stream.
                Frame3f frame = Frame3f.Identity;
                gSerialization.Restore(ref frame, reader);
                results.Add(frame);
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
