/*
 * Returns the dashboard maker to use for a given server child object.
 */
namespace DbStudio.Data.Common.Dashboard
{
    internal interface IDashboardMakerFactory
    {
        IDashboardMaker GetDashboardMaker(IServerChild serverChild);
    }
}
