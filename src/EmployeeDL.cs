/*
 * Reads employee data through stored procedures: the submit-to employees for an employee, employee
 * rows by id, leave types, and Firebase ids in three forms. Methods that return lists map rows
 * into Employee or Reason objects, while the rest return the DataTable or DataSet from SqlHelper
 * unchanged. The three GetEmployeeFireBaseId overloads all call SP_APK_GetEmployeesFireBaseIdList
 * and differ only in the parameters they send and in how much of the result they keep.
 */
using HighriseHREntity;
using System.Collections.Generic;
using System.Data;

namespace HighriseHRDataAccessLayer
{
    /// <summary>
    /// Class of EmployeeDL
    /// </summary>
    public class EmployeeDL
    {
        SqlHelper objSqlHelper;
        #region constructor.

        public EmployeeDL()
        {
            objSqlHelper = new SqlHelper();

        }
        #endregion

        #region Method GetReportingManagers.
        /// <summary>
        /// Method GetReportingManagers
        /// </summary>
        /// <returns></returns>
        public List<Employee> GetReportingManagers(int EmpId)
        {
            Dictionary<string, object> Parameters = new Dictionary<string, object>();
            Parameters.Add("@EmpId", EmpId);

            DataTable dtReportingEmployee = new DataTable();

            dtReportingEmployee = objSqlHelper.GetSingleResultSets("SP_Web_GetSubmittToEmployees", Parameters);
            List<Employee> lstReportingEmployee = new List<Employee>();
            // A null table yields an empty list; each row gives one Employee with only EmpId and
            // EmpName set, and names are trimmed.
            if (dtReportingEmployee != null)
            {
                foreach (DataRow dr in dtReportingEmployee.Rows)
                {
                    Employee objEmployee = new Employee();
                    objEmployee.EmpId = System.Convert.ToInt32(dr["Emp_Id"]);
                    objEmployee.EmpName = dr["EmpName"].ToString().Trim();

                    lstReportingEmployee.Add(objEmployee);
                }
            }
            return lstReportingEmployee;
        }
        #endregion





        /// <summary>
        /// Method of GetEmployeesByEmpId
        /// </summary>
        /// <returns></returns>
        public DataTable GetEmployeesByEmpId(int EmpId)
        {
            Dictionary<string, object> Parameters = new Dictionary<string, object>();
            Parameters.Add("@Emp_Id", EmpId);

            return objSqlHelper.GetSingleResultSets("SP_GetEmployeesByEmpId", Parameters);
        }



        #region Method of GetLeaveResons.

        /// <summary>
        /// Method of GetLeaveResons
        /// </summary>
        /// <returns></returns>
        public List<Reason> GetLeaveResons()
        {
            Dictionary<string, object> Parameters = new Dictionary<string, object>();
            // Unlike ApplicationDL.GetLeaveResons(EmpId), this overload sends no parameters to
            // SP_Web_GetLeaveTypes but maps Status_Id and Status_Desc the same way; the local
            // helper hides the field.
            SqlHelper objSqlHelper = new SqlHelper();
            DataTable dtLeaveResons = new DataTable();

            dtLeaveResons = objSqlHelper.GetSingleResultSets("SP_Web_GetLeaveTypes", Parameters);

            List<Reason> lstLeaveResons = new List<Reason>();

            foreach (DataRow dr in dtLeaveResons.Rows)
            {
                Reason objReason = new Reason();
                objReason.ResonID = System.Convert.ToInt32(dr["Status_Id"]);
                objReason.ResonDescription = dr["Status_Desc"].ToString().Trim();

                lstLeaveResons.Add(objReason);
            }
            return lstLeaveResons;
        }
        #endregion

        /// <summary>
        /// Sends no parameters and returns the procedure's result sets together as a DataSet.
        /// </summary>
        public DataSet GetEmployeeFireBaseId()
        {
            Dictionary<string, object> Parameters = new Dictionary<string, object>();
            return objSqlHelper.GetMultipleResultSets("SP_APK_GetEmployeesFireBaseIdList", Parameters);
        }
        public Employee GetEmployeeFireBaseId(int EmpId)
        {
            Dictionary<string, object> Parameters = new Dictionary<string, object>();
            Parameters.Add("EmpId", EmpId);
            DataTable dtEmployeesFireBaseId = new DataTable();
            dtEmployeesFireBaseId = objSqlHelper.GetSingleResultSets("SP_APK_GetEmployeesFireBaseIdList", Parameters);
            Employee objEmployeeDetailsFirebaseId = new Employee();

            // If no rows come back (the helper then returns null), an empty Employee is returned
            // instead of null, so callers cannot tell "not found" from blank values.
            if (dtEmployeesFireBaseId != null && dtEmployeesFireBaseId.Rows.Count > 0)
            {
                // Only the first row is read and any further rows are ignored; only EmpName and
                // FireBaseId are filled, and this method leaves EmpId unset.
                objEmployeeDetailsFirebaseId.EmpName = dtEmployeesFireBaseId.Rows[0]["EmpName"].ToString();
                objEmployeeDetailsFirebaseId.FireBaseId = dtEmployeesFireBaseId.Rows[0]["FireBaseId"].ToString();
            }

            return objEmployeeDetailsFirebaseId;
        }

        public DataTable GetEmployeeFireBaseId(EmployeeFirebaseIdExecuteType employeeFirebaseIdExecuteType, string EmpIdsByQuamaSeperater)
        {
            Dictionary<string, object> Parameters = new Dictionary<string, object>();

            Parameters.Add("@QuamaSepIds", EmpIdsByQuamaSeperater);
            Parameters.Add("@ExecuteType", employeeFirebaseIdExecuteType.ToString());
           return objSqlHelper.GetSingleResultSets("SP_APK_GetEmployeesFireBaseIdList", Parameters);
            


        }


    }
}
