// Stand-in for the FindAccReference component (FindAccsClass), which is not available here.
// Find lists the attachment files that one account database references: the names in its
// AccessoryRef table (schema: 012_UFIDAU8PubFileManager/sql/UFDATA.sql), one per CRLF line,
// in a new temporary file. The connection string may carry an OLE DB "Provider=" part; the rest
// goes to SqlClient.
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;

namespace FindAccReference
{
    public class FindAccsClass
    {
        /// <summary>
        /// True with accFile naming the list; false with an empty errDesc when the account references
        /// no file; false with errDesc set when the database cannot be read.
        /// </summary>
        public bool Find(string connString, ref string accFile, ref string errDesc)
        {
            errDesc = "";
            try
            {
                string sqlConn = string.Join(";", connString.Split(';')
                    .Where(p => !p.Trim().StartsWith("provider", StringComparison.OrdinalIgnoreCase)));
                var names = new StringBuilder();
                using (var conn = new SqlConnection(sqlConn))
                using (var cmd = new SqlCommand("select cFileName from AccessoryRef", conn))
                {
                    conn.Open();
                    using (SqlDataReader reader = cmd.ExecuteReader())
                        while (reader.Read())
                            if (!reader.IsDBNull(0))
                                names.Append(reader.GetString(0)).Append("\r\n");
                }
                if (names.Length == 0)
                    return false;
                accFile = Path.GetTempFileName();
                File.WriteAllText(accFile, names.ToString());
                return true;
            }
            catch (Exception e)
            {
                errDesc = e.Message;
                return false;
            }
        }
    }
}
