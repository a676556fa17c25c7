using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using WebApiViewModels.FenteVikViewModels;
using WebApiViewModels.PayrollViewModels;
using WebApiViewModels.ViewModels;

namespace WebAPIConnectLib
{
    /// <summary>
    /// The calls of the service and the standalone mode. Each resource has one route under the
    /// configured url: a GET of the resource with the status (and the id to start from) as query
    /// values, a GET of one record by id, and a POST of status updates to its StatusUpdate action;
    /// reference data and employee lists are POSTed to the resource itself.
    /// </summary>
    public partial class WebApiConnect
    {
        private const int MaxStatusUpdateRetries = 3;

        #region Connection
        /// <summary>
        /// Tests the url and the credentials: the reply's status (200 when both are good).
        /// </summary>
        public HttpStatusCode GetConnectApi()
        {
            return Send(HttpMethod.Get, CombineUrl(_url, "api/Connect")).StatusCode;
        }
        #endregion

        #region ChangeEmployee
        public IEnumerable<ChangeEmployeeView> GetChangeEmployeeByStatus(string changeStatus)
        {
            return Get<List<ChangeEmployeeView>>("api/ChangeEmployee" + Query(changeStatus));
        }

        public List<ChangeEmployeeView> GetChangeEmployeeByIdAndChangeStatus(int fromId, string changeStatus)
        {
            return Get<List<ChangeEmployeeView>>("api/ChangeEmployee" + Query(changeStatus, fromId));
        }

        public ChangeEmployeeView GetChangeEmployeeById(int changeEmployeeId)
        {
            return Get<ChangeEmployeeView>("api/ChangeEmployee/" + changeEmployeeId);
        }

        public WebApiResponse GetChangeEmployeeByIdViewHttpResponse(int changeEmployeeId)
        {
            return new WebApiResponse(Send(HttpMethod.Get, CombineUrl(_url, "api/ChangeEmployee/" + changeEmployeeId)));
        }

        public WebApiResponse PostChangeEmployeeStatusUpdate(ChangeEmployeeStatusUpdateView changeEmployeeStatusUpdate)
        {
            return Post("api/ChangeEmployee/StatusUpdate", changeEmployeeStatusUpdate);
        }

        /// <summary>
        /// Posts the status update, and posts it again while it fails (no reply or a failed one),
        /// up to MaxStatusUpdateRetries more times; retries is how many were made before this one.
        /// The last reply is returned, or the last failure thrown.
        /// </summary>
        public WebApiResponse PostChangeEmployeeStatusUpdateWithRetries(ChangeEmployeeStatusUpdateView changeEmployeeStatusUpdate, int retries)
        {
            WebApiResponse response;
            try
            {
                response = PostChangeEmployeeStatusUpdate(changeEmployeeStatusUpdate);
            }
            catch (Exception ex) when (retries < MaxStatusUpdateRetries)
            {
                LogError("PostChangeEmployeeStatusUpdate: " + ex.GetBaseException().Message);
                return PostChangeEmployeeStatusUpdateWithRetries(changeEmployeeStatusUpdate, retries + 1);
            }
            if (!response.IsSuccessStatusCode() && retries < MaxStatusUpdateRetries)
            {
                LogError("PostChangeEmployeeStatusUpdate: " + response.ErrorMessages);
                return PostChangeEmployeeStatusUpdateWithRetries(changeEmployeeStatusUpdate, retries + 1);
            }
            return response;
        }
        #endregion

        #region WeChangeEmployee
        public IEnumerable<WeChangeEmployeeView> GetWeChangeEmployeeByStatus(string changeStatus)
        {
            return Get<List<WeChangeEmployeeView>>("api/WeChangeEmployee" + Query(changeStatus));
        }

        public List<WeChangeEmployeeView> GetWeChangeEmployeeByIdAndChangeStatus(int fromId, string changeStatus)
        {
            return Get<List<WeChangeEmployeeView>>("api/WeChangeEmployee" + Query(changeStatus, fromId));
        }

        public WeChangeEmployeeView GetWeChangeEmployeeById(int changeEmployeeId)
        {
            return Get<WeChangeEmployeeView>("api/WeChangeEmployee/" + changeEmployeeId);
        }

        public WebApiResponse PostWeChangeEmployeeStatusUpdate(WeChangeEmployeeStatusUpdateView weChangeEmployeeStatusUpdate)
        {
            return Post("api/WeChangeEmployee/StatusUpdate", weChangeEmployeeStatusUpdate);
        }
        #endregion

        #region LeavePlanning
        public IEnumerable<LeavePlanningView> GetLeavePlanningByStatus(string changeStatus)
        {
            return Get<List<LeavePlanningView>>("api/LeavePlanning" + Query(changeStatus));
        }

        public LeavePlanningView GetLeavePlanningById(int leavePlanningId)
        {
            return Get<LeavePlanningView>("api/LeavePlanning/" + leavePlanningId);
        }

        public WebApiResponse PostLeavePlanningStatusUpdate(LeavePlanningStatusUpdateView leavePlanningStatusUpdate)
        {
            return Post("api/LeavePlanning/StatusUpdate", leavePlanningStatusUpdate);
        }
        #endregion

        #region LeaveApplication
        public IEnumerable<LeaveApplicationView> GetLeaveApplicationByStatus(string changeStatus)
        {
            return Get<List<LeaveApplicationView>>("api/LeaveApplication" + Query(changeStatus));
        }

        /// <summary>
        /// The applications from fromId on, and those of missingIds, in the status.
        /// </summary>
        public IEnumerable<LeaveApplicationView> GetLeaveApplicationByIdsAndChangeStatus(int fromId, string changeStatus, List<int> missingIds)
        {
            return Get<List<LeaveApplicationView>>("api/LeaveApplication" + Query(changeStatus, fromId)
                + string.Concat((missingIds ?? new List<int>()).Select(id => "&missingIds=" + id)));
        }

        public LeaveApplicationView GetLeaveApplicationById(int leaveApplicationId)
        {
            return Get<LeaveApplicationView>("api/LeaveApplication/" + leaveApplicationId);
        }

        /// <summary>
        /// The lowest application id of the last days days (0 when the Web API gives none).
        /// </summary>
        public int GetMinLeaveApplicationIdBeforePurge(int days)
        {
            return Get<int>("api/LeaveApplication/MinIdBeforePurge?days=" + days);
        }

        public WebApiResponse PostLeaveApplicationStatusUpdate(LeaveApplicationStatusUpdateView leaveApplicationStatusUpdate)
        {
            return Post("api/LeaveApplication/StatusUpdate", leaveApplicationStatusUpdate);
        }
        #endregion

        #region AnnualisedSalImportHeader
        public PagedObjectForDeserialize<AnnualisedSalImportHeaderView> GetAnnualisedSalImportHeasderByMaxIdAndChangeStatus(int fromId, string changeStatus, int page, int pageSize)
        {
            return Get<PagedObjectForDeserialize<AnnualisedSalImportHeaderView>>("api/AnnualisedSalImportHeader" + Query(changeStatus, fromId)
                + "&page=" + page + "&pageSize=" + pageSize);
        }

        public WebApiResponse PostAnnualisedSalImportHeaderStatusUpdate(IEnumerable<AnnualisedSalImportHeaderStatusUpdateView> annualisedSalImportHeaderStatusUpdates)
        {
            return Post("api/AnnualisedSalImportHeader/StatusUpdate", annualisedSalImportHeaderStatusUpdates);
        }
        #endregion

        #region MifData
        public IEnumerable<MifDataView> GetMifDataByByStatus(string changeStatus)
        {
            return Get<List<MifDataView>>("api/MifData" + Query(changeStatus));
        }

        public MifDataView GetMifDataById(int mifDataId)
        {
            return Get<MifDataView>("api/MifData/" + mifDataId);
        }

        public WebApiResponse PostMifDataStatusUpdate(MifDataStatusUpdateView mifDataStatusUpdate)
        {
            return Post("api/MifData/StatusUpdate", mifDataStatusUpdate);
        }
        #endregion

        #region Reference data
        public WebApiResponse PostLookupViewListHttpResponse(List<LookupView> lookups)
        {
            return Post("api/Lookup", lookups);
        }

        public WebApiResponse PostUserDefinedFieldViewListHttpResponse(List<UserDefinedFieldView> userDefinedFields)
        {
            return Post("api/UserDefinedField", userDefinedFields);
        }

        public WebApiResponse PostPayFrequencyViewListHttpResponse(List<PayFrequencyView> payFrequencies)
        {
            return Post("api/PayFrequency", payFrequencies);
        }

        public WebApiResponse PostLeaveReasonViewListHttpResponse(List<LeaveReasonView> leaveReasons)
        {
            return Post("api/LeaveReason", leaveReasons);
        }

        public WebApiResponse PostServiceInfoViewListHttpResponse(List<ServiceInfoView> serviceInfos)
        {
            return Post("api/ServiceInfo", serviceInfos);
        }
        #endregion

        #region Standalone
        public WebApiResponse PostEmpLeaveBalancesListHttpResponse(List<EmployeeLeaveForecastView> employeeLeaveBalances)
        {
            return Post("api/EmpLeaveBalances", employeeLeaveBalances);
        }

        public WebApiResponse PostPayAdvicePdfwHttpResponse(PayAdvicePDFView payAdvicePdf)
        {
            return Post("api/PayAdvicePdf", payAdvicePdf);
        }

        public WebApiResponse PostWeEmployeeListHttpResponse(List<EmployeeView> employees)
        {
            return Post("api/WeEmployee", employees);
        }
        #endregion

        /// <summary>
        /// The query of a by-status call: ?changeStatus=..., and &amp;fromId=... when given.
        /// </summary>
        private static string Query(string changeStatus, int? fromId = null)
        {
            return "?changeStatus=" + Uri.EscapeDataString(changeStatus ?? "") + (fromId.HasValue ? "&fromId=" + fromId.Value : "");
        }

        /// <summary>
        /// GETs the route and reads the reply as T; a failed reply goes to OnLogError and gives
        /// T's default (null for views and lists).
        /// </summary>
        private T Get<T>(string route)
        {
            var response = new WebApiResponse(Send(HttpMethod.Get, CombineUrl(_url, route)));
            if (!response.IsSuccessStatusCode())
            {
                LogError(route + ": " + response.ErrorMessages);
                return default(T);
            }
            return response.Content().ReadAsAsync<T>().Result;
        }

        private WebApiResponse Post(string route, object body)
        {
            return new WebApiResponse(Send(HttpMethod.Post, CombineUrl(_url, route), body));
        }
    }
}
