/*
 * Produces a g3 triangle mesh that shows an object for viewing.
 */
using g3;

namespace research_util;

public interface IVisualizable {
    DMesh3 Visualize();
}
