/*
 * Declares one parameterless method with no result for running a test.
 */
namespace research_util;

public interface ITestable {
    void Test();
}
