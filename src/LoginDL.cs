/*
 * Checks login credentials and changes a password through stored procedures. ValidateLogin keeps
 * only the first result set of SP_APK_GetLoginDetails, and ChangePassword returns the integer
 * message code that the procedure writes to its output parameter.
 */
using System.Collections.Generic;
using System.Data;

namespace HighriseHRDataAccessLayer
{
    public class LoginDL
    {
        SqlHelper objSqlHelper;
        #region constructor.

        public LoginDL()
        {
            objSqlHelper = new SqlHelper();

        }
        #endregion
        public DataTable ValidateLogin(string UserName, string Password, string OrgCode, string Identification, string FireBaseId)
        {
            SqlHelper objSqlHelper = new SqlHelper();
            string procedureName = "SP_APK_GetLoginDetails";
            Dictionary<string, object> parameters = new Dictionary<string, object>();

            parameters.Add("@UserName", UserName);
            parameters.Add("@Password", Password);
            parameters.Add("@OrgCode", OrgCode);
            parameters.Add("@Identification", Identification);
            parameters.Add("@FireBaseId", FireBaseId);
            // Tables[0] keeps the first result set and drops any others; if the DataSet holds no
            // tables, the indexer throws.
            return objSqlHelper.GetMultipleResultSets(procedureName, parameters).Tables[0];
        }

        public int ChangePassword(string UserName, string OldPassword, string NewPassword)
        {
           
            SqlHelper objSqlHelper = new SqlHelper();

            Dictionary<string, object> Parameters = new Dictionary<string, object>();
            List<string> lstOutParams = new List<string>();
            List<int> lstOutParamsSize = new List<int>();
            Parameters.Add("@UserName", UserName);
            Parameters.Add("@OldPassword", OldPassword);
            Parameters.Add("@NewPassword", NewPassword);
            // @MessageCode is seeded with "0" and declared as an output parameter of size 200.
            // After the call its value is read back from the same dictionary and converted with
            // Convert.ToInt32, which throws if the procedure leaves non-numeric text.
            Parameters.Add("@MessageCode", "0");

            lstOutParams.Add("@MessageCode");
            lstOutParamsSize.Add(200);

           objSqlHelper.ExecuteStoredProcedure("SP_Web_UpdatePassword", ref Parameters, lstOutParams, lstOutParamsSize);
           return System.Convert.ToInt32(Parameters["@MessageCode"]);
            
        }
    }
}
