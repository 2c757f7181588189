/*
 * Runs SQL Server stored procedures and text queries over one connection per instance, built from
 * a static connection string that must be set before the instance is constructed. Each method
 * opens the connection if it is closed and builds a command. It copies each dictionary entry into
 * a parameter by name, executes the command, and closes the connection in a finally block, whether
 * the call succeeds or throws. Result-set methods return a DataSet or DataTable, or null when
 * nothing came back, while the ExecuteStoredProcedure overloads return the affected-row count and
 * write selected parameter values back into the caller's dictionary.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace HighriseHRDataAccessLayer
{
    public class SqlHelper
    {
        /// <summary>
        /// Shared by all instances but read only in the constructor, so reassigning it later does
        /// not change instances that already exist.
        /// </summary>
        public static string strConnectionString;
        /// <summary>
        /// Stays null if the connection string was unset at construction, and every method
        /// dereferences it at its start.
        /// </summary>
        private SqlConnection mobjSqlConn;

        public SqlHelper()
        {
            if (strConnectionString != null)
            {
                mobjSqlConn = new SqlConnection(strConnectionString);
            }
        }

        /// <summary>
        /// Dictionary keys become parameter names exactly as written, so they must match the
        /// procedure's parameter names; a null dictionary runs the procedure with no parameters.
        /// </summary>
        public DataSet GetMultipleResultSets(string strSqlSPName, Dictionary<string, object> @params)
        {
            SqlCommand objSqlCmd = null;
            SqlDataAdapter objSqlDataAdp = null;
            DataSet objDataSet = null;

            try
            {
                if (mobjSqlConn.State == ConnectionState.Closed)
                    mobjSqlConn.Open();

                objSqlCmd = mobjSqlConn.CreateCommand();
                objSqlCmd.CommandType = CommandType.StoredProcedure;
                objSqlCmd.CommandText = strSqlSPName;

                if (@params != null)
                {
                    foreach (string strKey in @params.Keys)
                    {
                        // AddWithValue infers each parameter's SQL type from the runtime type of
                        // its value.
                        objSqlCmd.Parameters.AddWithValue(strKey, @params[strKey]);
                    }
                }

                objDataSet = new DataSet();
                objSqlDataAdp = new SqlDataAdapter(objSqlCmd);
                objSqlDataAdp.Fill(objDataSet);

                // Only the table count decides the result: a set whose tables hold zero rows is
                // still returned, and null means the procedure produced no result set at all.
                if (objDataSet != null && objDataSet.Tables.Count > 0)
                    return objDataSet;
                else
                    return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs after the return value has been computed, and also on the exception path,
                // so each call leaves the connection closed.
                mobjSqlConn.Close();
            }
        }

        /// <summary>
        /// Fill into a single DataTable keeps only the first result set; unlike
        /// GetMultipleResultSets, a result with columns but zero rows comes back as null.
        /// </summary>
        public DataTable GetSingleResultSets(string strSqlSPName, Dictionary<string, object> @params)
        {
            SqlCommand objSqlCmd = null;
            SqlDataAdapter objSqlDataAdp = null;
            DataTable objDataTable = null;

            try
            {
                if (mobjSqlConn.State == ConnectionState.Closed)
                    mobjSqlConn.Open();

                objSqlCmd = mobjSqlConn.CreateCommand();
                objSqlCmd.CommandType = CommandType.StoredProcedure;
                objSqlCmd.CommandText = strSqlSPName;

                if (@params != null)
                {
                    foreach (string strKey in @params.Keys)
                    {
                        objSqlCmd.Parameters.AddWithValue(strKey, @params[strKey]);
                    }
                }

                objDataTable = new DataTable();
                objSqlDataAdp = new SqlDataAdapter(objSqlCmd);
                objSqlDataAdp.Fill(objDataTable);

                if (objDataTable != null && objDataTable.Rows.Count > 0)
                    return objDataTable;
                else
                    return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                mobjSqlConn.Close();
            }
        }

        /// <summary>
        /// Passes no output list, so the dictionary comes back with the same values it went in
        /// with.
        /// </summary>
        public int ExecuteStoredProcedure(string strSPName, ref Dictionary<string, object> @params)
        {
            return ExecuteStoredProcedure(strSPName, ref @params, null);
        }

        public int ExecuteStoredProcedure(string strSPName, ref Dictionary<string, object> @params, List<string> outParams)
        {
            SqlCommand objSqlCmd = null;
            int intNoOfRows = 0;

            try
            {
                if (mobjSqlConn.State == ConnectionState.Closed)
                    mobjSqlConn.Open();

                objSqlCmd = mobjSqlConn.CreateCommand();
                objSqlCmd.CommandType = CommandType.StoredProcedure;
                objSqlCmd.CommandText = strSPName;

                if (@params != null)
                {
                    foreach (string strKey in @params.Keys)
                    {
                        objSqlCmd.Parameters.AddWithValue(strKey, @params[strKey]);
                    }

                    if (outParams != null)
                    {
                        foreach (SqlParameter objSqlPrm in objSqlCmd.Parameters)
                        {
                            // List.Contains compares strings exactly, so case and any "@" prefix
                            // must agree between outParams and the dictionary keys.
                            if (outParams.Contains(objSqlPrm.ParameterName))
                            {
                                objSqlPrm.Direction = ParameterDirection.InputOutput;
                            }
                        }
                    }
                }
                intNoOfRows = objSqlCmd.ExecuteNonQuery();

                if (outParams != null)
                {
                    // Output values are available only after ExecuteNonQuery has finished, which
                    // is why the write-back into the ref dictionary follows it.
                    foreach (string strParamName in outParams)
                    {
                        @params[strParamName] = objSqlCmd.Parameters[strParamName].Value;
                    }
                }
                return intNoOfRows;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                mobjSqlConn.Close();
            }
        }
        public int ExecuteStoredProcedure(string strSPName, ref Dictionary<string, object> @params, List<string> outParams, List<int> outParamsSize)
        {
            SqlCommand objSqlCmd = null;
            int intNoOfRows = 0;
            int index = 0;

            try
            {
                if (mobjSqlConn.State == ConnectionState.Closed)
                    mobjSqlConn.Open();

                objSqlCmd = mobjSqlConn.CreateCommand();
                objSqlCmd.CommandType = CommandType.StoredProcedure;
                objSqlCmd.CommandTimeout = 120; // second wait for s timeout 2 mins
                objSqlCmd.CommandText = strSPName;

                if (@params != null)
                {
                    foreach (string strKey in @params.Keys)
                    {
                        objSqlCmd.Parameters.AddWithValue(strKey, @params[strKey]);
                    }

                    if (outParams != null)
                    {
                        foreach (SqlParameter objSqlPrm in objSqlCmd.Parameters)
                        {
                            if (outParams.Contains(objSqlPrm.ParameterName))
                            {
                                objSqlPrm.Direction = ParameterDirection.InputOutput;

                                // Only string-typed parameters get a size; entries for other types
                                // are placeholders that keep the two lists aligned by position.
                                if (objSqlPrm.DbType == DbType.String)
                                {
                                    index = outParams.IndexOf(objSqlPrm.ParameterName);
                                    objSqlPrm.Size = outParamsSize[index];
                                }
                            }
                        }
                    }
                }
                intNoOfRows = objSqlCmd.ExecuteNonQuery();

                if (outParams != null)
                {
                    foreach (string strParamName in outParams)
                    {
                        @params[strParamName] = objSqlCmd.Parameters[strParamName].Value;
                    }
                }
                return intNoOfRows;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                mobjSqlConn.Close();
            }
        }
        /// <summary>
        /// Runs strSqlQuery as raw text with no parameters, so any values must already be inside
        /// the string. Unlike GetSingleResultSets, it returns the table even when it has no rows.
        /// </summary>
        public DataTable GetQueryResults(string strSqlQuery)
        {
            SqlCommand objSqlCmd = null;
            DataTable objDataTable = null;

            try
            {
                if (mobjSqlConn.State == ConnectionState.Closed)
                    mobjSqlConn.Open();

                objSqlCmd = mobjSqlConn.CreateCommand();
                objSqlCmd.CommandType = CommandType.Text;
                objSqlCmd.CommandText = strSqlQuery;

                objDataTable = new DataTable();
                objDataTable.Load(objSqlCmd.ExecuteReader(), LoadOption.OverwriteChanges);

                return objDataTable;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                mobjSqlConn.Close();
            }
        }
    }
}
