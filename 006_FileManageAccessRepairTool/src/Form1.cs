namespace FileManageAccessRepairTool
{
    using System;
    using System.Windows.Forms;

    public partial class Form1 : Form
    {
        // Old id -> the id its file has in the new database (a new id where the old one was taken,
        // or the id of the file already there under that name).
        private readonly System.Collections.Generic.Dictionary<int, int> newIds = new System.Collections.Generic.Dictionary<int, int>();

        public Form1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs the main-file copy first, then the sub-file copy, from the old database into the
        /// new one, so that sub rows follow a file that got a new id. Each phase catches its own
        /// exceptions, so a failure in the first still lets the second run; the success message is
        /// shown only when neither failed, else the first failure's message.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            string stroldaccessPath = oldAccessText.Text;
            string strnewAccessPath = newAccessText.Text;
            System.Diagnostics.Debug.WriteLine("源路径：" + stroldaccessPath);
            System.Diagnostics.Debug.WriteLine("目标路径：" + strnewAccessPath);

            string failure = null;
            try
            {
                SyncMainFileInfoTable(stroldaccessPath, strnewAccessPath);
            }
            catch (Exception ex) { failure = ex.Message; }
            try
            {
                SyncSubFileTable(stroldaccessPath, strnewAccessPath);
            }
            catch (Exception ex) { failure = failure ?? ex.Message; }
            MessageBox.Show(failure == null ? "成功！" : "失败：" + failure);
        }

        /// <summary>
        /// Copies SubFileTable rows missing from the new database, keeping each row's old id unless
        /// its file has another id in the new database (see SyncMainFileInfoTable). A row
        /// counts as present when id, database, Account, Year and isRefed all match.
        /// </summary>
        private void SyncSubFileTable(string stroldaccessPath, string strnewAccessPath)
        {
            System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + stroldaccessPath);
            string strSql = "select * from SubFileTable";
            conn.ResetState();
            System.Data.OleDb.OleDbCommand myCmd = new System.Data.OleDb.OleDbCommand(strSql, conn);
            if (conn.State != System.Data.ConnectionState.Open) conn.Open();
            System.Data.OleDb.OleDbDataReader result = myCmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
            if (result.HasRows)
            {
               while (result.Read())
               {
                   string strdatabase = result["database"].ToString().TrimStart().TrimEnd(); // database
                   string strAccount = result["Account"].ToString().TrimStart().TrimEnd(); // Account
                   int id = 0;
                   // A DBNull column gives an empty string here, so a missing id becomes 0.
                   // Non-numeric text throws FormatException and ends the whole copy.
                   if (result["id"].ToString().TrimStart().TrimEnd() != null && result["id"].ToString().TrimStart().TrimEnd() != "")
                       id = Convert.ToInt32(result["id"].ToString().TrimStart().TrimEnd());
                   else id = 0;
                   if (newIds.ContainsKey(id)) id = newIds[id];
                   int Year = 0;
                   if (result["Year"].ToString().TrimStart().TrimEnd() != null && result["Year"].ToString().TrimStart().TrimEnd() != "")
                       Year = Convert.ToInt32(result["Year"].ToString().TrimStart().TrimEnd());
                   else Year = 0;
                   int isRefed = 0;
                   if (result["isRefed"].ToString().TrimStart().TrimEnd() != null && result["isRefed"].ToString().TrimStart().TrimEnd() != "")
                       isRefed = Convert.ToInt32(result["isRefed"].ToString().TrimStart().TrimEnd());
                   else isRefed = 0;

                     // Year and isRefed are ints and go into the SQL text. The two strings and the id use
                     // positional ? markers, which OleDb fills by parameter order, not by name.
                     string strSql2 = "select id from SubFileTable where [database]=? and [Account]=? and [Year]=" + Year.ToString() + " and [isRefed]=" + isRefed.ToString() + " and [id]=?";
                     // Opens a new connection to the target file for each source row and closes it
                     // at the end of that row.
                     System.Data.OleDb.OleDbConnection conn2 = new System.Data.OleDb.OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + strnewAccessPath);
                     System.Data.OleDb.OleDbCommand myCmd2 = new System.Data.OleDb.OleDbCommand(strSql2, conn2);
                     myCmd2.Parameters.AddWithValue("@database", strdatabase);
                     myCmd2.Parameters.AddWithValue("@Account", strAccount);
                     myCmd2.Parameters.AddWithValue("@id", id);
                     conn2.Open();
                     object result2 = myCmd2.ExecuteScalar();
                     int do_id = 0;
                     // ExecuteScalar returns null when no row matches, and 0 then means "not
                     // found". A matching row whose id is 0 is also treated as missing. The (int)
                     // cast needs an integer id column.
                     if (result2 == null) do_id = 0;
                     else do_id = (int)result2;
                     if (do_id == 0)
                     {
                         // Reuses myCmd2, whose first two bound parameters still fill the two ? markers
                         // in database, Account order.
                         string strinsert = "insert into SubFileTable ([id],[isRefed], [database], [Account], [Year]) values (" + id + "," + isRefed + ",?,?," + Year + ")";
                         myCmd2.CommandText = strinsert;
                         try
                         {
                             // A failed insert is ignored and the next source row is processed.
                             myCmd2.ExecuteNonQuery();
                         }
                         catch (Exception ex) {}
                     }
                     conn2.Close();

               }
            }
            conn.Close();
        }

        /// <summary>
        /// Copies MainFileInfoTable rows whose FileName is absent from the new database, keeping each
        /// row's old id where it is free there; a row whose old id another file has there is inserted
        /// without an id and gets a new one. Any failure here ends the method.
        /// </summary>
        private void SyncMainFileInfoTable(string stroldaccessPath, string strnewAccessPath)
        {
            newIds.Clear();
            System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + stroldaccessPath);
            string strSql = "select * from MainFileInfoTable";
            System.Data.OleDb.OleDbCommand myCmd = new System.Data.OleDb.OleDbCommand(strSql, conn);
            conn.Open();
            System.Data.OleDb.OleDbDataReader result = myCmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
            if (result.HasRows)
            {
                while (result.Read())
                {
                    string strFileName = result["FileName"].ToString().TrimStart().TrimEnd(); // FileName
                    string strOwnerName = result["OwnerName"].ToString().TrimStart().TrimEnd(); // OwnerName
                    int FileSize = 0;
                    if (result["FileSize"].ToString().TrimStart().TrimEnd() != null && result["FileSize"].ToString().TrimStart().TrimEnd() != "")
                        FileSize = Convert.ToInt32(result["FileSize"].ToString().TrimStart().TrimEnd());
                    else FileSize = 0;
                    int FileStatus = 0;
                    if (result["FileStatus"].ToString().TrimStart().TrimEnd() != null && result["FileStatus"].ToString().TrimStart().TrimEnd() != "")
                        FileStatus = Convert.ToInt32(result["FileStatus"].ToString().TrimStart().TrimEnd());
                    else FileStatus = 0;

                     // Matches on FileName alone. A file with the same name but different size or
                     // owner is treated as already present.
                     string strSql2 = "select id from MainFileInfoTable where [FileName]=?";
                     System.Data.OleDb.OleDbConnection conn2 = new System.Data.OleDb.OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + strnewAccessPath);
                     System.Data.OleDb.OleDbCommand myCmd2 = new System.Data.OleDb.OleDbCommand(strSql2, conn2);
                     myCmd2.Parameters.AddWithValue("@FileName", strFileName);
                     conn2.Open();
                     object result2 = myCmd2.ExecuteScalar();
                     int do_id = 0;
                     if (result2 == null) do_id = 0;
                     else do_id = (int)result2;
                     int oldId = (int)result["id"];
                     if (do_id == 0)
                     {
                         System.Data.OleDb.OleDbCommand takenCmd = new System.Data.OleDb.OleDbCommand("select id from MainFileInfoTable where [id]=?", conn2);
                         takenCmd.Parameters.AddWithValue("@id", oldId);
                         bool taken = takenCmd.ExecuteScalar() != null;
                         string strinsert = taken ? "insert into MainFileInfoTable ([FileName],OwnerName,[FileSize],FileStatus) values (?,?," + FileSize + "," + FileStatus + ")"
                             : "insert into MainFileInfoTable ([FileName],OwnerName,[FileSize],FileStatus,[id]) values (?,?," + FileSize + "," + FileStatus + ",?)";
                         myCmd2.CommandText = strinsert;
                         // @FileName is still bound first, so @OwnerName is added second to fill
                         // the second ? marker, and @id third (unused when the id is taken).
                         myCmd2.Parameters.AddWithValue("@OwnerName", strOwnerName);
                         myCmd2.Parameters.AddWithValue("@id", oldId);
                         myCmd2.ExecuteNonQuery();
                         // The id it got, looked up by FileName.
                         myCmd2.CommandText = strSql2;
                         do_id = (int)myCmd2.ExecuteScalar();
                     }
                     // The id the file has in the new database, for the sub rows of the old id.
                     newIds[oldId] = do_id;
                     conn2.Close();

                }
            }
            conn.Close();
        }

        /// <summary>
        /// Prefers the path under Software\SelsaRo. It falls back to the Wow6432Node path and
        /// returns "" when neither is set.
        /// </summary>
        private string GetU8InstallPath()
        {
            string ret = "";
            string pathA1 = ReadRegValue(@"SOFTWARE\Wow6432Node\Selsaro\WF\V8.700\Install\CurrentInstPath", "");
            string pathA2 = ReadRegValue(@"Software\SelsaRo\WF\V8.700\Install\CurrentInstPath", "");
            if (!String.IsNullOrEmpty(pathA2))
            {
                return pathA2;
            }
            if (!String.IsNullOrEmpty(pathA1))
            {
                ret = pathA1;
            }

            return ret;
        }

        /// <summary>
        /// Returns null when the key or value is missing, and on any exception, including a value
        /// that is not a string.
        /// </summary>
        public static string ReadRegValue(string subKey, string sValue)
        {
            try
            {
                using (Microsoft.Win32.RegistryKey localKey = Microsoft.Win32.Registry.LocalMachine)
                {
                    using (Microsoft.Win32.RegistryKey subOpened = localKey.OpenSubKey(subKey))
                    {
                        if (subOpened != null && subOpened.GetValue(sValue) != null)
                        {
                            return (string)subOpened.GetValue(sValue);
                        }
                    }
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Adds one MainFileInfoTable row per file directly in the folder, skipping names already
        /// recorded. Subfolders are not scanned. Owner is fixed to "demo" and status to 0. Rows
        /// inserted before an exception stay in the database.
        /// </summary>
        private void buttonFileImport_Click(object sender, EventArgs e)
        {
            string strFileDir = textBoxFileDir.Text.ToString().Trim();
            string strNewAccessFile = textBoxNew.Text.ToString().Trim();
            string[] filePaths = System.IO.Directory.GetFiles(strFileDir);

            foreach (string filePath in filePaths)
            {
               if (System.IO.File.Exists(filePath))
               {
                   System.IO.FileInfo fileInfo = new System.IO.FileInfo(filePath);
                   string _strFileName = fileInfo.Name;
                   string _strOwnerName = "demo";
                   // The size is a long and goes into the SQL text as a decimal number. For
                   // example, 10240 gives "...,10240,0)".
                   long _FileSize = fileInfo.Length;
                   int _FileStatus = 0;

                     string strSql = "select id from MainFileInfoTable where [FileName]=?";
                     System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + strNewAccessFile);
                     System.Data.OleDb.OleDbCommand myCmd = new System.Data.OleDb.OleDbCommand(strSql, conn);
                     myCmd.Parameters.AddWithValue("@FileName", _strFileName);
                     conn.Open();
                     object result = myCmd.ExecuteScalar();
                     int do_id = 0;
                     if (result == null) do_id = 0;
                     else do_id = (int)result;
                     if (do_id == 0)
                     {
                         string strinsert = "insert into MainFileInfoTable ([FileName],OwnerName,[FileSize],FileStatus) values (?,?," + _FileSize + "," + _FileStatus + ")";
                         myCmd.CommandText = strinsert;
                         myCmd.Parameters.AddWithValue("@OwnerName", _strOwnerName);
                         myCmd.ExecuteNonQuery();
                     }
                     conn.Close();
               }
            }
            MessageBox.Show("成功！");
        }

        /// <summary>
        /// Gives every main-table id that has no SubFileTable row one, using the entered database,
        /// account and year with isRefed 0. Reads and writes the same file through two connections.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            string strNewAccessFile = textBoxNew.Text.ToString();

            System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + strNewAccessFile);
            string strSql = "select * from MainFileInfoTable";
            conn.ResetState();
            System.Data.OleDb.OleDbCommand myCmd = new System.Data.OleDb.OleDbCommand(strSql, conn);
            if (conn.State != System.Data.ConnectionState.Open) conn.Open();
            System.Data.OleDb.OleDbDataReader result = myCmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
            if (result.HasRows)
            {
               while (result.Read())
               {
                   int _fid = 0;
                   // An empty id becomes 0. The lookup then matches SubFileTable rows with id 0.
                   if (result["id"].ToString().TrimStart().TrimEnd() != null && result["id"].ToString().TrimStart().TrimEnd() != "")
                       _fid = Convert.ToInt32(result["id"].ToString().TrimStart().TrimEnd());
                   else _fid = 0;

                     string strSql2 = "select id from SubFileTable where [ID]=" + _fid.ToString();
                     System.Data.OleDb.OleDbConnection conn2 = new System.Data.OleDb.OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + strNewAccessFile);
                     System.Data.OleDb.OleDbCommand myCmd2 = new System.Data.OleDb.OleDbCommand(strSql2, conn2);
                     conn2.Open();
                     object result2 = myCmd2.ExecuteScalar();
                     int do_id = 0;
                     if (result2 == null) do_id = 0;
                     else do_id = (int)result2;
                     if (do_id == 0)
                     {
                         int _id = _fid;
                         int _isRefed = 0;
                         string _strdatabase = textBoxDATABASE.Text.ToString();
                         string _strAccount = textBoxACCOUNT.Text.ToString();
                         string _Year = textBoxYEAR.Text.ToString();
                         string strinsert = "insert into SubFileTable ([id],[isRefed], [database], [Account], [Year]) values (" + _id + "," + _isRefed + ",?,?,?)";
                         myCmd2.CommandText = strinsert;
                         myCmd2.Parameters.AddWithValue("@database", _strdatabase);
                         myCmd2.Parameters.AddWithValue("@Account", _strAccount);
                         // Year is bound as the textbox string. Parameter order must stay
                         // database, Account, Year to match the markers.
                         myCmd2.Parameters.AddWithValue("@Year", _Year);
                         try
                         {
                             myCmd2.ExecuteNonQuery();
                         }
                         catch (Exception ex) { }
                     }
                     conn2.Close();

               }
            }
            conn.Close();

             MessageBox.Show("成功！");
        }
        private void Form1_Load(object sender, EventArgs e)
        {

        }
        }
}
