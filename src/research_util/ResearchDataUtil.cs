/*
 * Wraps arbitrary values in typed BaseData objects and writes or reads them as named records on a
 * binary stream. Create picks a wrapper class from the value's runtime type. Store writes the
 * record name, the wrapper's type code as an int, and then the wrapper's own payload. Restore
 * reads a record back in that same order and rebuilds a wrapper of the matching kind, throwing
 * when the type code has no branch.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace research_util
{
    public class ResearchDataUtil
    {
        /// <summary>
        /// Tests run top to bottom and the first match wins, so a List&lt;int&gt; becomes
        /// IntArrayData while a List&lt;long&gt; matches nothing and ends as RawObjData. A null
        /// argument fails every `is` test and also falls through to RawObjData.
        /// </summary>
        public static BaseData Create(object data)
        {
            var data_obj = default(BaseData);
            if (data is string)
            {
                data_obj = new StringData(data);
            }
            else if (data is int)
            {
                data_obj = new IntData(data);
            }
            else if (data is g3.DMesh3)
            {
                data_obj = new MeshData(data);
            }
            else if (data is g3.Frame3f?)
            {
                // A boxed Frame3f passes the nullable type test, because a nullable that holds a
                // value boxes as the plain struct.
                data_obj = new FrameData(data);
            }
            else if (data is g3.Vector3d)
            {
                data_obj = new PointData(data);
            }
            else if (data is List<int>)
            {
                // Only List<int> and its subclasses match here; an int[] or other collection of
                // ints falls through to the RawObjData case.
                data_obj = new IntArrayData(data);
            }
            else if (data is List<double>)
            {
                data_obj = new DoubleArrayData(data);
            }
            else if (data is List<g3.Vector3d>)
            {
                data_obj = new PointArrayData(data);
            }
            else if (data is List<g3.DMesh3>)
            {
                data_obj = new MeshArrayData(data);
            }
            else if (data is List<g3.Frame3f>)
            {
                data_obj = new FrameArrayData(data);
            }
            else if (data is List<List<g3.Frame3f>>)
            {
                // Nested lists are types distinct from the flat lists above, so a
                // List<List<Frame3f>> cannot be caught by the List<Frame3f> test.
                data_obj = new FrameArrayArrayData(data);
            }
            else if (data is List<List<g3.DMesh3>>)
            {
                data_obj = new MeshArrayArrayData(data);
            }
            else if (data is List<List<g3.Vector3d>>)
            {
                data_obj = new PointArrayArrayData(data);
            }
            else if (data is MeshInfo)
            {
                data_obj = new MeshInfoData(data);
            }
            else if (data is List<MeshInfo>)
            {
                data_obj = new MeshInfoArrayData(data);
            }
            else if (data is ToothData)
            {
                data_obj = new ToothInfoData(data);
            }
            else if (data is List<ToothData>)
            {
                data_obj = new ToothInfoArrayData(data);
            }
            else
            {
                // Catch-all for values with no dedicated wrapper, including null.
                data_obj = new RawObjData(data);
            }

            return data_obj;
        }

        /// <summary>
        /// Record layout is the BinaryWriter length-prefixed name, a 4-byte type code, then a
        /// payload whose format belongs to the wrapper. Restore depends on exactly this order. The
        /// writer is not flushed here.
        /// </summary>
        public static void Store(ref BinaryWriter writer, string data_name, BaseData data_obj)
        {
            writer.Write(data_name);
            // The enum's integer value is what reaches the stream, and Restore casts it back.
            // Changing the numbering of DataType would therefore change how records already
            // written are read.
            writer.Write((int)data_obj.Type);

            // The payload comes last, so a reader can learn the name and kind before handing the
            // rest of the stream to the wrapper.
            data_obj.Store(ref writer);
        }

        /// <summary>
        /// The reader must sit at the start of a record written by Store. Each call consumes
        /// exactly one record, leaving the stream at the next one.
        /// </summary>
        public static void Restore(ref BinaryReader reader, out string data_name, out BaseData data_obj)
        {
            data_name = reader.ReadString();
            // Casting an unknown int to the enum does not fail on its own. Such a value matches no
            // branch below and reaches the exception at the end.
            var data_type = (DataType)reader.ReadInt32();

            // The out parameter needs a value before the branches assign it.
            data_obj = null;
            if (DataType.StringData == data_type)
            {
                // Every branch follows the same pattern: construct an empty wrapper with its
                // parameterless constructor, then let its Restore read the payload from the
                // stream.
                var new_data_obj = new StringData();
                new_data_obj.Restore(ref reader);
                data_obj = new_data_obj;
            }
            else if (DataType.IntData == data_type)
            {
                var new_data_obj = new IntData();
                new_data_obj.Restore(ref reader);
                data_obj = new_data_obj;
            }
            else if (DataType.MeshData == data_type)
            {
                var new_data_obj = new MeshData();
                new_data_obj.Restore(ref reader);
                data_obj = new_data_obj;
            }
            else if (DataType.FrameData == data_type)
            {
                var new_data_obj = new FrameData();
                new_data_obj.Restore(ref reader);
                data_obj = new_data_obj;
            }
            else if (DataType.PointData == data_type)
            {
                var new_data_obj = new PointData();
                new_data_obj.Restore(ref reader);
                data_obj = new_data_obj;
            }
            else if (DataType.IntArrayData == data_type)
            {
                var new_data_obj = new IntArrayData();
                new_data_obj.Restore(ref reader);
                data_obj = new_data_obj;
            }
            else if (DataType.DoubleArrayData == data_type)
            {
                var new_data_obj = new DoubleArrayData();
                new_data_obj.Restore(ref reader);
                data_obj = new_data_obj;
            }
            else if (DataType.PointArrayData == data_type)
            {
                var new_data_obj = new PointArrayData();
                new_data_obj.Restore(ref reader);
                data_obj = new_data_obj;
            }
            else if (DataType.MeshArrayData == data_type)
            {
                var new_data_obj = new MeshArrayData();
                new_data_obj.Restore(ref reader);
                data_obj = new_data_obj;
            }
            else if (DataType.FrameArrayData == data_type)
            {
                var new_data_obj = new FrameArrayData();
                new_data_obj.Restore(ref reader);
                data_obj = new_data_obj;
            }
            else if (DataType.FrameArrayArrayData == data_type)
            {
                var new_data_obj = new FrameArrayArrayData();
                new_data_obj.Restore(ref reader);
                data_obj = new_data_obj;
            }
            else if (DataType.MeshArrayArrayData == data_type)
            {
                var new_data_obj = new MeshArrayArrayData();
                new_data_obj.Restore(ref reader);
                data_obj = new_data_obj;
            }
            else if (DataType.PointArrayArrayData == data_type)
            {
                var new_data_obj = new PointArrayArrayData();
                new_data_obj.Restore(ref reader);
                data_obj = new_data_obj;
            }
            else if (DataType.MeshInfoData == data_type)
            {
                var new_data_obj = new MeshInfoData();
                new_data_obj.Restore(ref reader);
                data_obj = new_data_obj;
            }
            else if (DataType.MeshInfoArrayData == data_type)
            {
                var new_data_obj = new MeshInfoArrayData();
                new_data_obj.Restore(ref reader);
                data_obj = new_data_obj;
            }
            else if (DataType.ToothInfoData == data_type)
            {
                var new_data_obj = new ToothInfoData();
                new_data_obj.Restore(ref reader);
                data_obj = new_data_obj;
            }
            else if (DataType.ToothInfoArrayData == data_type)
            {
                var new_data_obj = new ToothInfoArrayData();
                new_data_obj.Restore(ref reader);
                data_obj = new_data_obj;
            }
            else
            {
                // At this point the name and type code have already been read, so the stream sits
                // at the start of a payload that cannot be interpreted.
                throw new NotImplementedException("ERROR: data type not supported.");
            }

            return;
        }
    }
}
