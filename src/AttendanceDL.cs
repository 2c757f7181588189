/*
 * Fetches one employee's attendance detail for the month of a given date through a single stored
 * procedure and returns the DataTable exactly as the procedure produces it.
 */
using HighriseHREntity;
using System.Collections.Generic;
using System.Data;

namespace HighriseHRDataAccessLayer
{
    /// <summary>
    /// Class of AttendanceDL
    /// </summary>
    public class AttendanceDL
    {
        SqlHelper objSqlHelper;
        #region constructor.

        public AttendanceDL()
        {
            objSqlHelper = new SqlHelper();

        }
        #endregion



        /// <summary>
        /// Method of GetAttendanceDetailByMonth
        /// </summary>
        /// <returns></returns>
        public DataTable GetAttendanceDetailByMonth(int EmpId, System.DateTime Date)
        {
            Dictionary<string, object> Parameters = new Dictionary<string, object>();
            Parameters.Add("@Emp_Id", EmpId);
            Parameters.Add("@Date", Date);

            // The full date is passed, and choosing its month is left to the procedure.
            return objSqlHelper.GetSingleResultSets("SP_GetAttendanceDetailByMonth", Parameters);
        }

       


       
      


    }
}
