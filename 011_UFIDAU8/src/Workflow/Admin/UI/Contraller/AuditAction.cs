/*
 * Reads and writes on/off switches for audit operations, stored as rows of Table_EngineParam whose
 * cParamID is "AuditAction" and whose cParamName is the operation name. GetAuditAction reads the
 * row's cParamType and treats 1 as enabled; a missing row or a caught exception also counts as
 * enabled. SetAuditAction checks whether the row exists, then hands off to UpdateEngineParam or
 * InsertEngineParam. Each of these two helpers opens its own connection and writes both the type
 * and a text value of the form ID.Name=Type. Every method builds its connection from
 * LoginInfo.getWFConString and closes it in a finally block.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Diagnostics;

namespace UFIDA.U8.Workflow.Admin.UI.Contraller
{
    public class AuditAction
    {
        /// <summary>
        /// Audit operation names as string constants, so callers can pass them as ActionName rather
        /// than typing literal text.
        /// </summary>
        public const string Agree = "Agree";
        public const string Disagree = "Disagree";
        public const string Dispatch = "Dispatch";
        public const string Reject = "Reject";
        public const string Return = "Return";
        public const string Abandon = "Abandon";
        public AuditAction()
        {
        }
        #region 获取审批方式
        // 获取审核操作
        public static bool GetAuditAction(string ActionName)
        {
            // Starts as enabled, so it stays true when no row matches ActionName.
            bool b = true;
            int n = 1;
            string connString = LoginInfo.getWFConString();
            System.Data.SqlClient.SqlConnection conn =
                new System.Data.SqlClient.SqlConnection(connString);
            try
            {
                string sql = "SELECT  cParamType FROM Table_EngineParam WHERE cParamID = @cParamID And cParamName=@cParamName";
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(sql, conn);
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cParamID", SqlDbType.NVarChar, 60));
                cmd.Parameters["@cParamID"].Value = "AuditAction";
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cParamName", SqlDbType.NVarChar, 100));
                cmd.Parameters["@cParamName"].Value = ActionName;
                conn.Open();
                System.Data.SqlClient.SqlDataReader rd = cmd.ExecuteReader();
                if (rd.Read())
                {

                    // GetSqlByte reads the column as a tinyint, and the byte goes through its
                    // string form to an int. A stored 1 gives true and any other value, such as 0,
                    // gives false. A NULL value fails the conversion and lands in the general
                    // catch, which reports enabled.
                    n = Convert.ToInt32(Convert.ToString(rd.GetSqlByte(0)));
                    if (n == 1)
                    {
                        b = true;
                    }
                    else
                    {
                        b = false;
                    }
                }
                rd.Close();

            }
            catch (System.Data.SqlClient.SqlException e)
            {
                Debug.WriteLine(e.Message.ToString());
                // A database error also yields true, so a failed lookup never switches an
                // operation off.
                return true;
            }
            catch (Exception exp)
            {
                System.Console.WriteLine(exp.Message + exp.StackTrace);
                return true;
            }
            finally
            {
                // Runs before either return takes effect, so the connection is closed on every
                // path.
                conn.Close();
            }
            return b;
        }

        /// <summary>
        /// 设置审核操作
        /// </summary>
        /// <param name="ActionName">表示要设置的审核操作的名称</param>
        /// <param name="isUse">表示是否启用这个审核操作</param>
        /// <returns>true表示设置成功，false表示设置失败</returns>
        public static bool SetAuditAction(string ActionName, bool isUse)
        {
            // Maps isUse onto the 1/0 convention that GetAuditAction reads back from cParamType.
            int n = 0;
            if (isUse)
            {
                n = 1;
            }

            string connString = LoginInfo.getWFConString();
            System.Data.SqlClient.SqlConnection conn =
                new System.Data.SqlClient.SqlConnection(connString);

            try
            {
                string sql = "SELECT  cParamID FROM Table_EngineParam WHERE cParamID = @cParamID And cParamName=@cParamName";
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(sql, conn);
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cParamID", SqlDbType.NVarChar, 60));
                cmd.Parameters["@cParamID"].Value = "AuditAction";
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cParamName", SqlDbType.NVarChar, 100));
                cmd.Parameters["@cParamName"].Value = ActionName;
                conn.Open();
                System.Data.SqlClient.SqlDataReader rd = cmd.ExecuteReader();
                // Row existence decides between update and insert. The reader stays open on conn
                // while the helper works on its own separate connection. conn is closed in finally
                // only after the helper returns.
                if (rd.HasRows)
                {
                    return UpdateEngineParam("AuditAction", ActionName, n);
                }
                else
                {
                    return InsertEngineParam("AuditAction", ActionName, n);
                }
            }
            catch (System.Data.SqlClient.SqlException e)
            {
                Debug.WriteLine(e.Message.ToString());
                return false;
            }
            finally
            {
                conn.Close();
            }
        }
        /// <summary>
        /// 更新引擎参数表
        /// </summary>
        /// <param name="ParamID">要更新的参数ID</param>
        /// <param name="ParamName">要更新的参数名称</param>
        /// <param name="ParamType">要更新的参数类型，0表示禁用，1表示启用</param>
        /// <returns>true表示更新成功，false表示更新失败</returns>
        private static bool UpdateEngineParam(string ParamID, string ParamName, int ParamType)
        {
            string connString = LoginInfo.getWFConString();
            SqlConnection conn = new SqlConnection(connString);

            try
            {

                // Changes every row that matches both ID and name, and sets type and value
                // together so they stay consistent.
                string sql = "UPDATE  Table_EngineParam set cParamType=@cParamType,cParamValue=@cParamValue " +
                    " WHERE  cParamID=@cParamID And cParamName=@cParamName";
                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.Parameters.Add(new SqlParameter("@cParamID", SqlDbType.NVarChar, 60));
                cmd.Parameters["@cParamID"].Value = ParamID;
                cmd.Parameters.Add(new SqlParameter("@cParamName", SqlDbType.NVarChar, 100));
                cmd.Parameters["@cParamName"].Value = ParamName;
                cmd.Parameters.Add(new SqlParameter("@cParamType", SqlDbType.TinyInt));
                cmd.Parameters["@cParamType"].Value = ParamType;
                cmd.Parameters.Add(new SqlParameter("@cParamValue", SqlDbType.NText)); 
                // Builds the readable value; for example, ParamID "AuditAction", ParamName "Agree"
                // and ParamType 1 give "AuditAction.Agree=1".
                cmd.Parameters["@cParamValue"].Value = ParamID + "." + ParamName + "=" + ParamType.ToString();
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (System.Data.SqlClient.SqlException except)
            {
                Debug.WriteLine(except.Message.ToString());
                return false;
            }
            finally
            {
                conn.Close();
            }
            // True means no SqlException was raised; an update that matched zero rows still
            // returns true.
            return true;
        }
        /// <summary>
        /// 执行引擎参数表插入
        /// </summary>
        /// <param name="ParamID">要插入的参数ID</param>
        /// <param name="ParamName">要插入的参数名</param>
        /// <param name="ParamType">要插入的参数类型</param>
        /// <returns></returns>
        private static bool InsertEngineParam(string ParamID, string ParamName, int ParamType)
        {
            string connString = LoginInfo.getWFConString();
            SqlConnection conn = new SqlConnection(connString);

            try
            {
                // No existence check happens here. SetAuditAction calls this only after its lookup
                // found no row, so the same pair is not inserted twice through that path.
                string sql = "Insert into  Table_EngineParam (cParamID,cParamName,cParamType,cParamValue) " +
                    " Values(@cParamID,@cParamName,@cParamType,@cParamValue )";
                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.Parameters.Add(new SqlParameter("@cParamID", SqlDbType.NVarChar, 60));
                cmd.Parameters["@cParamID"].Value = ParamID;
                cmd.Parameters.Add(new SqlParameter("@cParamName", SqlDbType.NVarChar, 100));
                cmd.Parameters["@cParamName"].Value = ParamName;
                cmd.Parameters.Add(new SqlParameter("@cParamType", SqlDbType.TinyInt));
                cmd.Parameters["@cParamType"].Value = ParamType;
                cmd.Parameters.Add(new SqlParameter("@cParamValue", SqlDbType.NText)); 
                // Uses the same ID.Name=Type format as UpdateEngineParam, so both write paths
                // store identical values.
                cmd.Parameters["@cParamValue"].Value = ParamID + "." + ParamName + "=" + ParamType.ToString();
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (System.Data.SqlClient.SqlException except)
            {
                Debug.WriteLine(except.Message.ToString());
                return false;
            }
            finally
            {
                conn.Close();
            }
            // As with the update, success only means no SqlException occurred.
            return true;
        }
        #endregion
    }
}
