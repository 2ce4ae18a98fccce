using System.Data.SqlClient;
using System.Data;
using System;
using System.Data.OleDb;

namespace UFIDA.U8.Workflow.Admin.Contraller
{
    /// <summary>
    /// 对数据库进行操作
    /// </summary>
    public class SqlDB
    {
        static string constr;
        public static string _ConnectString
        {
            set
            {
                constr = value;

            }
            get
            {
                return constr;
            }
        }
       
        public SqlDB()
        {
           
        }

        #region 操作时使用的方法
        public static void ExecNonQuery(string sqlStr)
        {
            SqlConnection conn = null;
            try
            {
                conn = new SqlConnection(constr);
                conn.Open();
                SqlCommand cmd = new SqlCommand(sqlStr, conn);
                cmd.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                throw e;
            }
        }

        public static void ExecNonQuery(SqlCommand cmd)
        {
            SqlConnection conn = null;
            try
            {
                int index = constr.IndexOf(";");
                string newconn = constr.Substring(index + 1);
                conn = new SqlConnection(newconn);
                conn.Open();
                cmd.Connection = conn;
                cmd.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                throw e;
            }
        }
        public static void ExecNonQuery(string conStr, string sqlStr)
        {
            SqlConnection conn = null;
            try
            {
                conn = new SqlConnection(conStr);
                conn.Open();
                SqlCommand cmd = new SqlCommand(sqlStr, conn);
                cmd.ExecuteNonQuery();

            }
            catch (SqlException e)
            {
                throw e;
            }
        }

        public static SqlDataReader GetDataReader(string sqlStr)
        {
            SqlConnection conn = null;
            try
            {
                conn = new SqlConnection(constr);
                conn.Open();
                SqlCommand cmd = new SqlCommand(sqlStr, conn);
                SqlDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                return dr;
            }
            catch (SqlException e)
            {
                throw e;

            }
        }
        public static SqlDataReader GetDataReader(SqlCommand cmd)
        {
            SqlConnection conn = null;
            try
            {
                conn = new SqlConnection(constr);
                conn.Open();

                cmd.Connection = conn;
                SqlDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                return dr;
            }
            catch (SqlException e)
            {
                throw e;

            }

        }
        public static DataSet GetDataSet(string sqlStr)
        {
            SqlConnection conn = null;
            try
            {
                conn = new SqlConnection(constr);
                conn.Open();
                SqlCommand cmd = new SqlCommand(sqlStr, conn);
                SqlDataAdapter da = new SqlDataAdapter(sqlStr, conn);
                DataSet ds = new DataSet();
                da.Fill(ds, "t");
                return ds;
            }
            catch (SqlException e)
            {
                throw e;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }
        }

        #region OLE

        #region 操作ole数据库
        public static void ExecOleNonQuery(string sqlStr)
        {
            OleDbConnection conn = null;
            try
            {
                conn = new OleDbConnection(constr);
                conn.Open();
                OleDbCommand cmd = new OleDbCommand(sqlStr, conn);
                cmd.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                throw e;
            }
        }

        public static void ExecOleNonQuery(OleDbCommand cmd)
        {
            OleDbConnection conn = null;
            try
            {
                conn = new OleDbConnection(constr);
                conn.Open();
                cmd.Connection = conn;
                cmd.ExecuteNonQuery();
            }
            catch (OleDbException e)
            {
                string s = e.Message;
            }

        }
        public static void ExecOleNonQuery(string conStr, string sqlStr)
        {
            OleDbConnection conn = null;
            try
            {
                conn = new OleDbConnection(conStr);
                conn.Open();
                OleDbCommand cmd = new OleDbCommand(sqlStr, conn);
                cmd.ExecuteNonQuery();

            }
            catch (SqlException e)
            {
                throw e;
            }
        }

        public static OleDbDataReader GetOleDbDataReader(string sqlStr)
        {
            OleDbConnection conn = null;
            try
            {
                conn = new OleDbConnection(constr);
                conn.Open();
                OleDbCommand cmd = new OleDbCommand(sqlStr, conn);
                OleDbDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                return dr;
            }
            catch (OleDbException e)
            {
                string s = e.Message;
                throw e;
                
            }
        }
        public static OleDbDataReader GetOleDbDataReader(OleDbCommand cmd)
        {
            OleDbConnection conn = null;
            try
            {
                conn = new OleDbConnection(constr);
                conn.Open();

                cmd.Connection = conn;
                OleDbDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                return dr;
            }
            catch (SqlException e)
            {
                throw e;

            }

        }
        #endregion

        private string OleToSqlCon(string con)
        {
            int index = con.IndexOf(";");
            return con.Substring(index + 1);
            
        }
        #endregion
        #endregion

    }
}
