/*
 * Runs a unit of work; the pipeline stops on any nonzero result.
 */
namespace research_util;

public interface IExecutable {
    int Execute();
}
