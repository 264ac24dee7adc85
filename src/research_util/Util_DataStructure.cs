/*
 * Defines mesh-carrying records and the typed data wrappers that pipeline modules exchange, store
 * and visualize. MeshInfo and ToothData each keep their own copy of the mesh they are given, so
 * later edits to the source do not reach them. Each BaseData subclass sets its Type tag in every
 * constructor, exposes its value through GetData, and writes and reads that value through
 * BinaryWriter and BinaryReader in matching order. Each also renders its value as a mesh for
 * display; integer and string data render as an empty mesh.
 */
using g3;
using System.Numerics;

namespace research_util
{
    public class MeshInfo
    {
        public DMesh3 Mesh;
        public Frame3f Frame;

        public MeshInfo(DMesh3 mesh, Frame3f frame)
        {
            // A copy is stored, so edits to the caller's mesh do not affect this record.
            Mesh = new DMesh3(mesh, true, true, true, true);
            Frame = frame;
        }

        public MeshInfo(MeshInfo info)
        {
            Mesh = new DMesh3(info.Mesh, true, true, true, true);
            Frame = info.Frame;
        }
    }

    public class ToothData
    {
        public DMesh3 Mesh;
        public Frame3f Frame;
        public int ToothNumber;

        public ToothData(DMesh3 mesh, Frame3f frame, int number)
        {
            Mesh = new DMesh3(mesh, true, true, true, true);
            Frame = frame;
            ToothNumber = number;
        }

        public ToothData(ToothData t)
        {
            Mesh = new DMesh3(t.Mesh, true, true, true, true);
            Frame = t.Frame;
            ToothNumber = t.ToothNumber;
        }

    }


    public class IntData : BaseData
    {
        public int Data;

        public IntData(Object data)
        {
            // Unboxing requires the object to hold exactly an int; a boxed long or a string throws
            // InvalidCastException.
            Data = (int)data;
            Type = DataType.IntData;
        }

        public IntData()
        {
            Type = DataType.IntData;
        }

        public override object GetData()
        {
            return Data;
        }

        public override DMesh3 Visualize()
        {
            return new DMesh3(true);
        }

        public override void Restore(ref BinaryReader reader)
        {
            // Reads one 32-bit integer, matching the four bytes Store writes.
            Data = reader.ReadInt32();
        }

        public override void Store(ref BinaryWriter writer)
        {
            writer.Write(Data);
        }
    }

    public class StringData : BaseData
    {
        public string Data;

        public StringData(Object data)
        {
            // A non-string object becomes null here.
            Data = data as string;
            Type = DataType.StringData;
        }

        public StringData()
        {
            Type = DataType.StringData;
        }

        public override object GetData()
        {
            // Returns a new string with the same characters as Data.
            return new string(Data);
        }

        public override DMesh3 Visualize()
        {
            return new DMesh3(true);
        }

        public override void Restore(ref BinaryReader reader)
        {
            g3.gSerialization.Restore(ref Data, reader);
        }

        public override void Store(ref BinaryWriter writer)
        {
            g3.gSerialization.Store(Data, writer);
        }
    }

    public class MeshData : BaseData
    {
        public DMesh3 Mesh;

        public MeshData(Object data)
        {
            Mesh = data as DMesh3;
            Type = DataType.MeshData;
        }

        public MeshData()
        {
            Type = DataType.MeshData;
        }

        public override object GetData()
        {
            // Returns a copy, so a consumer that edits the result leaves the stored mesh
            // unchanged.
            return new DMesh3(Mesh, false, true, true, true);
        }

        public override DMesh3 Visualize()
        {
            var mesh = new DMesh3(Mesh, true, true, true, true);
            // Meshes without colors get white vertex colors, so every visualization carries colors
            // for colored output.
            if (!mesh.HasVertexColors)
            {
                mesh.EnableVertexColors(Colorf.White);
            }

            return mesh;
        }

        public override void Restore(ref BinaryReader reader)
        {
            // Replaces the mesh with a new one filled from the stream; reads must follow the same
            // order as Store.
            Mesh = new DMesh3(true);
            g3.gSerialization.Restore(Mesh, reader);

        }

        public override void Store(ref BinaryWriter writer)
        {
            g3.gSerialization.Store(Mesh, writer);
        }
    }

    public class FrameData : BaseData
    {
        /// <summary>
        /// Nullable, so a FrameData built from anything other than a Frame3f holds no frame;
        /// Visualize then draws nothing, and Store, which reads Frame.Value, needs a frame to be
        /// set.
        /// </summary>
        private Frame3f? Frame;


        public FrameData(Object data)
        {
            Frame = data as Frame3f?;
            Type = DataType.FrameData;
        }

        public FrameData()
        {
            Type = DataType.FrameData;
        }


        public override object GetData()
        {
            // The nullable value is boxed, so callers receive either null or a boxed Frame3f.
            return Frame;
        }

        public override DMesh3 Visualize()
        {
            var mesh = new DMesh3(true);
            MeshEditor editor = new(mesh);
            editor.Mesh.EnableVertexColors(Colorf.White);

            if (Frame != null)
            {
                // Frame3f stores floats, so each axis is widened to double for the segment math.
                Vector3d o = new Vector3d(Frame.Value.Origin);
                Vector3d x = new Vector3d(Frame.Value.X);
                Vector3d y = new Vector3d(Frame.Value.Y);
                Vector3d z = new Vector3d(Frame.Value.Z);

                // Each axis is drawn 30 units long and 0.2 wide: red for X, green for Y and blue
                // for Z.
                float len = 30;
                float w = 0.1f;


                editor.AppendLine(new Segment3d(o, o + x * len), w * 2, Colorf.Red);
                editor.AppendLine(new Segment3d(o, o + y * len), w * 2, Colorf.Green);
                editor.AppendLine(new Segment3d(o, o + z * len), w * 2, Colorf.Blue);

            }

            return editor.Mesh;
        }

        public override void Restore(ref BinaryReader reader)
        {
            // Starts from identity only to have a value to pass by ref; after Restore it holds the
            // stored frame.
            var tmp = Frame3f.Identity;
            g3.gSerialization.Restore(ref tmp, reader);

            Frame = tmp;
        }

        public override void Store(ref BinaryWriter writer)
        {
            g3.gSerialization.Store(Frame.Value, writer);
        }
    }
}
