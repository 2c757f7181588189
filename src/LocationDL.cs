/*
 * Reads location data for three cases: one employee's location details for a date together with a
 * viewer id, all of an employee's location details for a date, and a list of locations for a GUID
 * value. The two detail reads return the procedure's DataSet unchanged. Only GetLocationList
 * converts rows into LocationAttendance objects, and it parses several columns from text into
 * numbers.
 */
using HighriseHREntity;
using System.Collections.Generic;
using System.Data;

namespace HighriseHRDataAccessLayer
{
    /// <summary>
    /// Class of LocationDL
    /// </summary>
    public class LocationDL
    {
        SqlHelper objSqlHelper;
        #region constructor.

        public LocationDL()
        {
            objSqlHelper = new SqlHelper();

        }
        #endregion



        /// <summary>
        /// Method of GetLocationDetailsByEmp
        /// </summary>
        /// <returns></returns>
        public DataSet GetLocationDetailsByEmp(int EmpId,int Emp_Id_Viewer,System.DateTime Date)
        {
            // This local SqlHelper hides the field for this call, and Emp_Id_Viewer is sent as its
            // own parameter next to the subject EmpId.
            SqlHelper objSqlHelper = new SqlHelper();
            string procedureName = "SP_GetLocationDetailsByEmp";
            Dictionary<string, object> parameters = new Dictionary<string, object>();

            parameters.Add("@EmpId", EmpId);
            parameters.Add("@Emp_Id_Viewer", Emp_Id_Viewer);
            parameters.Add("@Date", Date);
            return objSqlHelper.GetMultipleResultSets(procedureName, parameters);
        }


        /// <summary>
        /// Method of GetAllLocationDetailsByEmp
        /// </summary>
        /// <returns></returns>
        public DataSet GetAllLocationDetailsByEmp(int EmpId, System.DateTime Date)
        {
            SqlHelper objSqlHelper = new SqlHelper();
            string procedureName = "SP_Apk_GetAllLocationDetailsByEmp";
            Dictionary<string, object> parameters = new Dictionary<string, object>();

            parameters.Add("@EmpId", EmpId);
            parameters.Add("@Date", Date);

            // Unlike the viewer variant, this one sends no viewer id and calls
            // SP_Apk_GetAllLocationDetailsByEmp.
            return objSqlHelper.GetMultipleResultSets(procedureName, parameters);
        }


        #region Method of GetLocationList.

        /// <summary>
        /// Method of GetLocationList
        /// </summary>
        /// <returns></returns>
        public List<LocationAttendance> GetLocationList(int GUID)
        {
            Dictionary<string, object> Parameters = new Dictionary<string, object>();

            Parameters.Add("@GUID", GUID);

            SqlHelper objSqlHelper = new SqlHelper();
            DataTable dtLocations = new DataTable();

            dtLocations = objSqlHelper.GetSingleResultSets("SP_Web_GetLocationList", Parameters);

            List<LocationAttendance> lstLocations = new List<LocationAttendance>();

            foreach (DataRow dr in dtLocations.Rows)
            {
                LocationAttendance objLocation = new LocationAttendance();
                // Location_Id is converted from its trimmed text, so a blank or DBNull value
                // throws FormatException instead of becoming 0.
                objLocation.Location_Id = System.Convert.ToInt32( dr["Location_Id"].ToString().Trim());
                objLocation.Description = dr["Description"].ToString().Trim();
                objLocation.Remark = dr["Remark"].ToString().Trim();
                objLocation.Address = dr["Address"].ToString().Trim();

                // Longitude and Latitude are parsed from trimmed text with the current culture's
                // number format, and a blank value throws FormatException; Status below is
                // converted straight from the column value.
                objLocation.Longitude = System.Convert.ToDouble(dr["Longitude"].ToString().Trim());
                objLocation.Latitude = System.Convert.ToDouble(dr["Latitude"].ToString().Trim());
                objLocation.Status = System.Convert.ToInt32(dr["Status"]);
                lstLocations.Add(objLocation);
            }
            return lstLocations;
        }
        #endregion

    }
}
