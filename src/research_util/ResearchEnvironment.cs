/*
 * Declares a partial class whose parameterless constructor performs no work.
 */
namespace research_util
{
    public partial class ResearchEnvironment
    {
        public ResearchEnvironment()
        {
            
        }
    }
}
