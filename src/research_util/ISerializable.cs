/*
 * Writes state to a binary writer and reads it back from a binary reader, both passed by ref.
 */
namespace research_util;

public interface ISerializable {
    void Store(ref BinaryWriter writer);
    void Restore(ref BinaryReader reader);
}
