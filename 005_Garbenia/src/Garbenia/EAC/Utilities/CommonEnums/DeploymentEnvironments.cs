/*
 * Deployment environments, each given an explicit integer from 0 to 6.
 */
namespace Garbenia.EAC.Utilities.CommonEnums
{
    public enum DeploymentEnvironments
    {
        Local = 0,
        Development = 1,
        Development26 = 2,
        QA = 3,
        Production = 4,
        SalesDemo = 5,
        Training = 6
    }
}
