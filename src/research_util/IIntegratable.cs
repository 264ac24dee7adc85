/*
 * Declares one parameterless method with no result for an integration check.
 */
namespace research_util;

public interface IIntegratable {
    void TestIntegration();
}
