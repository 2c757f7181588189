/*
 * Reads muster and leave reason lists, an employee's monthly muster times and yearly leave status,
 * saves new muster and leave applications, lists them, and records approve or reject actions on
 * them, each through a stored procedure call made via SqlHelper. Every method builds a fresh
 * parameter dictionary keyed by procedure parameter names. The calls share no state except the
 * SqlHelper created in the constructor, and some methods create their own local helper instead.
 * Reason lists are mapped row by row into Reason objects, while the other reads hand back the
 * procedure's DataTable unchanged. The two action methods make one procedure call per list item
 * and collect the handled ids into comma-separated strings.
 */
using HighriseHREntity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;


namespace HighriseHRDataAccessLayer
{
    public class ApplicationDL
    {
        /// <summary>
        /// Helper created once per instance in the constructor; methods that declare a local
        /// SqlHelper hide this field and do not use it.
        /// </summary>
        SqlHelper objSqlHelper;
        #region constructor.

        public ApplicationDL()
        {
            objSqlHelper = new SqlHelper();
        }
        #endregion

        #region Method of GetMusterResons.
        /// <summary>
        /// Method of GetMusterResons
        /// </summary>
        /// <returns></returns>
        public List<Reason> GetMusterResons()
        {
            Dictionary<string, object> Parameters = new Dictionary<string, object>();
            // This local SqlHelper hides the field, so the query below runs on a new helper rather
            // than the one built in the constructor.
            SqlHelper objSqlHelper = new SqlHelper();
            DataTable dtMusterResons = new DataTable();

            dtMusterResons = objSqlHelper.GetSingleResultSets("SP_Web_GetMusterType", Parameters);

            List<Reason> lstMusterResons = new List<Reason>();

            // Each row becomes one Reason; Convert.ToInt32 throws on a DBNull MusterApp_Type,
            // while a DBNull description becomes an empty string through ToString.
            foreach (DataRow dr in dtMusterResons.Rows)
            {
                Reason objReason = new Reason();
                objReason.ResonID = Convert.ToInt32(dr["MusterApp_Type"]);
                objReason.ResonDescription = dr["MusterApp_Desc"].ToString().Trim();

                lstMusterResons.Add(objReason);
            }
            return lstMusterResons;
        }
        #endregion

        /// <summary>
        /// Method of GetLeaveResons
        /// </summary>
        /// <returns></returns>
        public List<Reason> GetLeaveResons(int EmpId)
        {
            Dictionary<string, object> Parameters = new Dictionary<string, object>();
            SqlHelper objSqlHelper = new SqlHelper();
            DataTable dtLeaveResons = new DataTable();

            Parameters.Add("@EmpId", EmpId);

            dtLeaveResons = objSqlHelper.GetSingleResultSets("SP_Web_GetLeaveTypes", Parameters);

            List<Reason> lstLeaveResons = new List<Reason>();
            // A null table yields an empty list rather than null, so callers can enumerate the
            // result directly.
            if (dtLeaveResons != null)
            {
                foreach (DataRow dr in dtLeaveResons.Rows)
                {
                    Reason objReason = new Reason();
                    objReason.ResonID = Convert.ToInt32(dr["Status_Id"]);
                    objReason.ResonDescription = dr["Status_Desc"].ToString().Trim();

                    lstLeaveResons.Add(objReason);
                }
            }
            return lstLeaveResons;
        }


        #region Methed of GetMusterOfMonth.
        /// <summary>
        /// Methed of GetMusterOfMonth
        /// </summary>
        /// <param name="EmpId"></param>
        /// <param name="CurDate"></param>
        /// <returns></returns>
        public DataTable GetMusterOfMonth(int EmpId, DateTime CurDate, int PrevNumberOfMonths)
        {

            Dictionary<string, object> Parameters = new Dictionary<string, object>();

            
            Parameters.Add("@EmpId", EmpId);
            Parameters.Add("@SelectedDate", CurDate);
            Parameters.Add("@prevNumberOfMonths", PrevNumberOfMonths);

            // PrevNumberOfMonths goes straight through with the selected date; how far back the
            // rows reach is decided by the procedure, and its table is returned unchanged.
            return objSqlHelper.GetSingleResultSets("SP_Web_GetMusterInOutTimeForCurrentMonth", Parameters);
        }
        #endregion


        #region Methed of SaveMusterApplication.
        /// <summary>
        /// Methed of SaveMusterApplication
        /// </summary>
        /// <param name="MusterApp"></param>
        /// <returns></returns>
        public int SaveMusterApplication(MusterApplication MusterApp)
        {
            Dictionary<string, object> Parameters = new Dictionary<string, object>();
            // The id is always sent as 0 whatever MusterApp holds, and the procedure's integer
            // result is returned to the caller as is.
            Parameters.Add("@MusterApp_Id", 0);
            Parameters.Add("@Emp_Id", MusterApp.EmpId);
            Parameters.Add("@Muster_date", MusterApp.date);
            Parameters.Add("@Application_Type", MusterApp.ReasonId);
            Parameters.Add("@Reason", MusterApp.ReasonRemarkDesc);
            Parameters.Add("@SIOT", MusterApp.time);
            Parameters.Add("@LogType", MusterApp.ApplicationFor);
            Parameters.Add("@SubmitTo", MusterApp.ManagerId);

            return objSqlHelper.ExecuteStoredProcedure("SP_MusterApp_InsertUpdate", ref Parameters);
        }
        #endregion

        #region Method of SaveLeaveApplication.
        /// <summary>
        /// Method of SaveLeaveApplication
        /// </summary>
        /// <param name="LeaveApp"></param>
        /// <returns></returns>
        public int SaveLeaveApplication(LeaveApplication LeaveApp)
        {
            Dictionary<string, object> Parameters = new Dictionary<string, object>();
            Parameters.Add("@LeaveApp_Id", 0);
            Parameters.Add("@Emp_Id", LeaveApp.EmpId);
            Parameters.Add("@Leave_Type", LeaveApp.LeaveTypeId);
            Parameters.Add("@From_Date", LeaveApp.Fromdate);
            Parameters.Add("@To_Date", LeaveApp.Todate);
            Parameters.Add("@Reason", LeaveApp.ReasonRemarkDesc);
            Parameters.Add("@SubmitTo", LeaveApp.ManagerId);
            // Appl_Type is fixed at 1 here; GetLeaveApplications sends the same parameter name,
            // filled from its leaveType argument.
            Parameters.Add("@Appl_Type", 1); 

            return objSqlHelper.ExecuteStoredProcedure("SP_Web_LeaveApp_InsertUpdate", ref Parameters);
        }
        #endregion


        #region Method of GetYearlyLeaveDetails.
        /// <summary>
        /// Method of GetYearlyLeaveDetails
        /// </summary>
        /// <param name="EmpId"></param>
        /// <returns></returns>
        public DataTable GetYearlyLeaveDetails(int EmpId)
        {
            Dictionary<string, object> Parameters = new Dictionary<string, object>();
            Parameters.Add("@EmpId", EmpId);
            return objSqlHelper.GetSingleResultSets("SP_Web_GetLeaveStatus", Parameters);
        }
        #endregion


        #region Method of GetMusterApplications.
        /// <summary>
        /// Method of GetMusterApplications
        /// </summary>
        /// <param name="EmpId"></param>
        /// <param name="musterDisplayMode"></param>
        /// <param name="musterStatus"></param>
        /// <returns></returns>
        public DataTable GetMusterApplications(int EmpId, enMusterDisplayMode musterDisplayMode, enMusterStatus musterStatus)
        {
            Dictionary<string, object> Parameters = new Dictionary<string, object>();
            Parameters.Add("@Emp_Id", EmpId);
            // The enum values are added as enum objects rather than converted with ToString as
            // EmployeeDL does, so their form on the way to the procedure is left to SqlHelper.
            Parameters.Add("@DispalyMode", musterDisplayMode);
            Parameters.Add("@Status", musterStatus);
            return objSqlHelper.GetSingleResultSets("sp_Web_GetMusterApplications", Parameters);
            

        }
        #endregion


        #region Method of GetLeaveApplications.
        /// <summary>
        /// Method of GetLeaveApplications
        /// </summary>
        /// <param name="EmpId"></param>
        /// <param name="leaveDisplayMode"></param>
        /// <param name="leaveStatus"></param>
        /// <param name="leaveType"></param>
        /// <returns></returns>
        public DataTable GetLeaveApplications(int EmpId, enLeaveDisplayMode leaveDisplayMode, enLeaveStatus leaveStatus, int leaveType)
        {
            Dictionary<string, object> Parameters = new Dictionary<string, object>();
            Parameters.Add("@Emp_Id", EmpId);
            Parameters.Add("@Dmode", leaveDisplayMode);
            Parameters.Add("@Status", leaveStatus);
            Parameters.Add("@Appl_Type", leaveType);
            return objSqlHelper.GetSingleResultSets("sp_Web_GetLeavesApplications", Parameters);
            

        }
        #endregion

        #region Method of ActionOnMuster
        /// <summary>
        /// Runs sp_web_MusterApproval once per item in list order and sets each item's IsSuccess to
        /// true after its call returns; if a call throws, the loop stops and later items are left
        /// untouched. Employee ids are split by status into two comma-separated strings: Approved
        /// goes to one, every other status to the other. Example: (Emp 5, Approved), (Emp 7,
        /// Rejected), (Emp 5, Approved) give "5,5" and "7"; duplicates are kept, and an empty list
        /// gives two empty strings.
        /// </summary>
        public void ActionOnMuster(ref  List<MusterDetailsForAction> lstMusterDetailsForAction, out string strEmpApprovedIds , out string strEmpRejectedIds)
        {
            SqlHelper objSqlHelper = new SqlHelper();
            string strProcedureName = "sp_web_MusterApproval";
            StringBuilder strEmpApprovedId = new StringBuilder();
            StringBuilder strEmpRejectedId = new StringBuilder();

            foreach (MusterDetailsForAction objMusterDetailsForAction in lstMusterDetailsForAction )
            {
                if (objMusterDetailsForAction.Status == enMusterStatus.Approved)
                {
                    strEmpApprovedId.Append(objMusterDetailsForAction.EmpId).Append(",");
                }
                else
                {
                    strEmpRejectedId.Append(objMusterDetailsForAction.EmpId).Append(",");
                }

                Dictionary<string, object> Parameters = new Dictionary<string, object>();
                Parameters.Add("@Must_App_Id", objMusterDetailsForAction.ApplicationId);
                Parameters.Add("@Emp_Id", objMusterDetailsForAction.EmpId);
                Parameters.Add("@Appby", objMusterDetailsForAction.ApproveBy);
                Parameters.Add("@Status", objMusterDetailsForAction.Status);
                Parameters.Add("@AppForDate", objMusterDetailsForAction.ApplicationForDate);
                Parameters.Add("@Remark", objMusterDetailsForAction.Remark);

                objSqlHelper.ExecuteStoredProcedure(strProcedureName, ref Parameters);
                objMusterDetailsForAction.IsSuccess = true;
            }

            
            // TrimEnd removes the trailing comma left by the last Append; with no entries the
            // string stays empty.
            strEmpApprovedIds = strEmpApprovedId.ToString().TrimEnd(',');
            strEmpRejectedIds = strEmpRejectedId.ToString().TrimEnd(',');

        }
        #endregion
        #region Method of ActionOnLeave
        /// <summary>
        /// Works like ActionOnMuster but collects application ids instead of employee ids,
        /// comparing Status with enMusterStatus.Approved. Approved ids are returned, and every
        /// other status goes to strRejectedAppIds. Example: applications 31 Approved and 32
        /// Rejected return "31" with strRejectedAppIds set to "32".
        /// </summary>
        public string ActionOnLeave(ref  List<LeaveDetailsForAction> lstLeaveDetailsForAction, out string strRejectedAppIds)
        {
            SqlHelper objSqlHelper = new SqlHelper();
            string strProcedureName = "SP_LeaveApproval";
            StringBuilder strApprovedAppId = new StringBuilder();
            // The out parameter must be assigned here because the += inside the loop reads it
            // before adding to it.
            strRejectedAppIds = "";

            

            foreach (LeaveDetailsForAction objLeaveDetailsForAction in lstLeaveDetailsForAction)
            {
                if (objLeaveDetailsForAction.Status == enMusterStatus.Approved)
                {
                    strApprovedAppId.Append(objLeaveDetailsForAction.ApplicationId).Append(",");
                }
                else
                {
                    strRejectedAppIds += objLeaveDetailsForAction.ApplicationId + ",";
                }
                

                

                Dictionary<string, object> Parameters = new Dictionary<string, object>();
                Parameters.Add("@LID", objLeaveDetailsForAction.ApplicationId);
                Parameters.Add("@Appby", objLeaveDetailsForAction.ApproveBy);
                Parameters.Add("@Status", objLeaveDetailsForAction.Status);
                Parameters.Add("@Remark", objLeaveDetailsForAction.Remark);

                // Each application gets its own procedure call, so a failure partway through
                // leaves the earlier applications already processed and flagged IsSuccess.
                objSqlHelper.ExecuteStoredProcedure(strProcedureName, ref Parameters);
                objLeaveDetailsForAction.IsSuccess = true;

            }
            strRejectedAppIds = strRejectedAppIds.TrimEnd(',');
            
            return strApprovedAppId.ToString().TrimEnd(',');

            
        }
        #endregion

        #region Method of CheckVersion
        public DataTable CheckVersion(int Module_Id)
        {
            SqlHelper objSqlHelper = new SqlHelper();

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@Module_Id", Module_Id);

            // In T-SQL the name Admintool..Sp_CheckVersion refers to the procedure in the
            // Admintool database under the default schema, so this call reaches outside the
            // connection's current database.
            return objSqlHelper.GetSingleResultSets("Admintool..Sp_CheckVersion", parameters);
        }
        #endregion
    }
}
