/*
 * Common base for data kinds that each carry a DataType tag, build a preview mesh, and read or
 * write binary.
 */
using g3;
using System;

namespace research_util
{
    public abstract class BaseData : IVisualizable, ISerializable
    {
        public DataType Type;

        public abstract DMesh3 Visualize();

        public abstract void Restore(ref System.IO.BinaryReader reader);

        public abstract void Store(ref System.IO.BinaryWriter writer);

        public abstract object GetData();
    }
}
