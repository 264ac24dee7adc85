/*
 * Lists the kinds of value a data item can hold: scalars, strings, meshes, frames, points, their
 * arrays, info records and raw data.
 */
namespace research_util;

public enum DataType {
    None,
    IntData,
    StringData,
    MeshData,

    FrameData,
    PointData,
    IntArrayData,
    DoubleArrayData,

    PointArrayData,
    MeshArrayData,
    FrameArrayData,
    FrameArrayArrayData,

    MeshArrayArrayData,
    PointArrayArrayData,
    
    MeshInfoData,
    MeshInfoArrayData,
    
    ToothInfoData,
    ToothInfoArrayData,
    
    RawObjData
}
