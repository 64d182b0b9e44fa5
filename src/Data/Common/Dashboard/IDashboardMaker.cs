/*
 * Contract for producing a dashboard as a single string.
 */
namespace DbStudio.Data.Common.Dashboard
{
    internal interface IDashboardMaker
    {
        string MakeDashboard();
    }
}
