/*
 * Saves state to a path and loads it back; the pipeline treats the path as a directory.
 */
namespace research_util;

public interface IRestorable {
    void Save(string path);
    void Load(string path);
}
