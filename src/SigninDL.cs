/*
 * Records employee sign-ins and tracked positions and reads today's sign-in status, all through
 * stored procedures. Both Signin overloads call SP_APK_Signin: the short one stamps the server's
 * current time, and the longer one takes a caller-supplied time and remark and adds
 * @IsTrackRecord. SaveLocations sends a batch of positions in one call by packing each field into
 * its own delimited string, so the six strings line up position by position.
 */
using HighriseHREntity;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace HighriseHRDataAccessLayer
{
    public class SigninDL
    {
        SqlHelper objSqlHelper;
        #region constructor.

        public SigninDL()
        {
            objSqlHelper = new SqlHelper();

        }
        #endregion


        public DataTable Signin(int EmpId, double Latitude, double Longitude, string Identification)
        {
            SqlHelper objSqlHelper = new SqlHelper();
            string procedureName = "SP_APK_Signin";
            Dictionary<string, object> parameters = new Dictionary<string, object>();

            parameters.Add("@Emp_Id", EmpId);
            parameters.Add("@Latitude", Latitude);
            parameters.Add("@Longitude", Longitude);
            // Entry_Date is the web server's local clock at the moment of the call, not a time
            // supplied by the caller.
            parameters.Add("@Entry_Date", System.DateTime.Now);
            parameters.Add("@Identification", Identification);
            
            return objSqlHelper.GetSingleResultSets(procedureName, parameters);
        }


        public DataTable Signin(int EmpId, double Latitude, double Longitude, string Identification,System.DateTime TrackDateTime,string Remark)
        {
            SqlHelper objSqlHelper = new SqlHelper();
            string procedureName = "SP_APK_Signin";
            Dictionary<string, object> parameters = new Dictionary<string, object>();

            parameters.Add("@Emp_Id", EmpId);
            parameters.Add("@Latitude", Latitude);
            parameters.Add("@Longitude", Longitude);
            parameters.Add("@Entry_Date", TrackDateTime);
            parameters.Add("@Identification", Identification);
            parameters.Add("@Remark", Remark);
            // Only this overload sends @IsTrackRecord and Remark, and it uses the given
            // TrackDateTime in place of the current time.
            parameters.Add("@IsTrackRecord", true);
            return objSqlHelper.GetSingleResultSets(procedureName, parameters);
        }

        public DataSet GetSigninStatus(int EmpId)
        {
            SqlHelper objSqlHelper = new SqlHelper();
            string procedureName = "SP_APK_GetSigninStatus";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@Emp_Id", EmpId);
            
            // Date strips the time part, so the status is requested for today at midnight in
            // server local time.
            parameters.Add("@Entry_Date", System.DateTime.Now.Date);
            return objSqlHelper.GetMultipleResultSets(procedureName, parameters);
        }

        /// <summary>
        /// Method of Save Locations
        /// </summary>
        /// <returns></returns>
        public DataTable SaveLocations(EmpLocations EmpLoc)
        {
           
            StringBuilder EmpId = new StringBuilder("");
            StringBuilder Latitude = new StringBuilder("");
            StringBuilder Longitude = new StringBuilder("");
            StringBuilder TrackDateTime = new StringBuilder("");
            StringBuilder Identification = new StringBuilder("");
            StringBuilder Remark = new StringBuilder("");
            // Each location appends one value and the • separator to every builder, and EmpId and
            // Identification are repeated per location so that all six strings hold the same
            // number of entries. Example: two points give EmpId "12•12•" and Latitude
            // "19.07•19.08•", each with a trailing separator. An empty lstLocations sends six
            // empty strings.
            foreach (var obj in EmpLoc.lstLocations)
            {
                EmpId.Append(EmpLoc.EmpId.ToString());
                EmpId.Append("•");
                Latitude.Append(obj.Latitude.ToString());
                Latitude.Append("•");
                Longitude.Append(obj.Longitude.ToString());
                Longitude.Append("•");
                // The doubles and the DateTime are turned into text with the current culture's
                // format, so the strings the procedure receives follow the server's culture
                // settings.
                TrackDateTime.Append(obj.TrackDateTime.ToString());
                TrackDateTime.Append("•");
                Identification.Append(EmpLoc.Identification);
                Identification.Append("•");
                // A space follows every remark, so a null or empty remark still yields a " " entry
                // between separators.
                Remark.Append(obj.Remark + " ");
                Remark.Append("•");
            }

            SqlHelper objSqlHelper = new SqlHelper();
            string procedureName = "SP_APK_InsertLocations";
            Dictionary<string, object> parameters = new Dictionary<string, object>();

            parameters.Add("@Emp_Id", EmpId.ToString());
            parameters.Add("@Latitude", Latitude.ToString());
            parameters.Add("@Longitude", Longitude.ToString());
            parameters.Add("@Entry_Date", TrackDateTime.ToString());
            parameters.Add("@Identification", Identification.ToString());
            parameters.Add("@Remark", Remark.ToString());
            return objSqlHelper.GetSingleResultSets(procedureName, parameters);
        }

    }
}
