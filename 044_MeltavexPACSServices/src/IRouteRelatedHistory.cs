/*
 * Declares WCF operations for a history of routed related studies: adding records, purging old
 * ones, checking a study or its related study against a filter, and saving or reading per-modality
 * comparison options.
 */
using System.ServiceModel;

namespace Meltavex.PACS.Services
{
    [ServiceContract]
    public interface IRouteRelatedHistory
    {
        [OperationContract]
        void CreateRouteRelatedHistory(RouteRelatedHistory routeRelatedHistory);

        [OperationContract]
        void DeleteOldRouteRelatedHistory();

        [OperationContract]
        bool IsStudyInRouteRelatedHistory(RouteHistoryFilter routeRelatedHistoryFilter);

        [OperationContract]
        bool IsRelatedStudyInRouteRelatedHistory(RouteHistoryFilter routeRelatedHistoryFilter);

        [OperationContract]
        bool SaveComparisonStudyOptions(string modality, int maxStudies, string comparisonRules);

        [OperationContract]
        ComparisonStudyInfo GetComparisonStudyOptions(string modality);
    }
}
