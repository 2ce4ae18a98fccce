using System;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;

namespace UFIDA.U8.Workflow.Admin.UI.persistent
{
    /// <summary>
    /// Reads a process model's diagram (BinaryData of the workflow tables) into a temporary file
    /// for the diagram control, and the database server's clock.
    /// </summary>
    public class XMLPersistent
    {
        /// <summary>
        /// The design model (Table_WorkFlow) of GraphGuid; "" when there is none.
        /// </summary>
        public string LoadData(string ConnectionString, string GraphGuid)
        {
            return WriteModel(ConnectionString, "select BinaryData from Table_WorkFlow where WK_ID = @p0", GraphGuid);
        }

        /// <summary>
        /// A released model of GraphGuid in the given design version (the current release first,
        /// then the release history); "" when there is none.
        /// </summary>
        public string LoadData(string ConnectionString, string accountID, string year, string GraphGuid, string version)
        {
            string file = WriteModel(ConnectionString, "select BinaryData from Table_WorkFlowRelease where WK_ID = @p0 and DesignVersion = @p1", GraphGuid, version);
            if (file == "")
                file = WriteModel(ConnectionString, "select BinaryData from Table_WorkFlowReleaseHistory where WK_ID = @p0 and DesignVersion = @p1", GraphGuid, version);
            return file;
        }

        public DateTime GetDBServerDateTime()
        {
            using (SqlConnection cn = new SqlConnection(LoginInfo.getWFConString()))
            {
                cn.Open();
                return Convert.ToDateTime(new SqlCommand("select getdate()", cn).ExecuteScalar());
            }
        }

        /// <summary>
        /// Writes the first BinaryData that sql gives to a new temporary .xml file and returns
        /// its name; "" when no row has one. Data compressed by DataCompress (zlib) is inflated.
        /// </summary>
        internal static string WriteModel(string connectionString, string sql, params string[] values)
        {
            byte[] data = null;
            using (SqlConnection cn = new SqlConnection(connectionString))
            {
                cn.Open();
                SqlCommand cmd = new SqlCommand(sql, cn);
                for (int i = 0; i < values.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + i, values[i] ?? "");
                object value = cmd.ExecuteScalar();
                if (value is byte[]) data = (byte[])value;
                else if (value is string) data = System.Text.Encoding.UTF8.GetBytes((string)value);
            }
            if (data == null || data.Length == 0)
                return "";
            if (data.Length > 2 && data[0] == 0x78)
            {
                using (MemoryStream inflated = new MemoryStream())
                {
                    using (DeflateStream z = new DeflateStream(new MemoryStream(data, 2, data.Length - 2), CompressionMode.Decompress))
                        z.CopyTo(inflated);
                    data = inflated.ToArray();
                }
            }
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".xml");
            File.WriteAllBytes(file, data);
            return file;
        }
    }
}
