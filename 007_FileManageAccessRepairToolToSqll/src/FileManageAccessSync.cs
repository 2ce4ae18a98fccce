/*
 * Copies file catalog data into a SQLite database. MainFileInfoTable and SubFileTable rows come
 * either from a Jet/Access .mdb or from another SQLite file, and files found in a folder are added
 * to MainFileInfoTable by name. Each source row is read with a forward-only reader. For each row,
 * a fresh connection to the target is opened, checked for an existing match, and used for an
 * insert only when none is found. The Access main-table pass fills the newIds map from source id
 * to target id, and the Access sub-table pass reads it, so both must run on the same instance and
 * in that order, as SyncAllTableInfos does. SyncAllTableInfos builds its paths from an install
 * path read from HKEY_LOCAL_MACHINE.
 */
using System;
using System.Linq;
using System.Data.OleDb;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Data.SQLite;
using System.Diagnostics;
using System.Windows.Forms;
using System.Data;
using System.Runtime;

namespace FileManageAccessRepairToolToSqllite
{
    /// <summary>
    /// Its only state is newIds, which lives as long as the instance. A new instance starts with an
    /// empty map, so sub-table rows copied through it keep their source ids.
    /// </summary>
    public class FileManageAccessSync
    {
        // Source id -> the id its file has in the target (kept, new, or matched by FileName).
        private readonly System.Collections.Generic.Dictionary<int, int> newIds = new System.Collections.Generic.Dictionary<int, int>();
        /// <summary>
        /// Reads every MainFileInfoTable row from the Access file at stroldaccessPath. It adds to
        /// the SQLite file at strnewAccessPath each row whose FileName is not yet there, and
        /// records in newIds where each source id ended up. Matching is by FileName alone, so
        /// OwnerName, FileSize and FileStatus of an existing target row are left as they are.
        /// </summary>
        public void SyncMainFileInfoTable(string stroldaccessPath, string strnewAccessPath)
        {
            // Uses the Jet 4.0 OLE DB provider, which on Windows is available to 32-bit processes
            // only.
            OleDbConnection catalogAccessCon = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + stroldaccessPath);

            // Columns are read by name below, so id, FileName, OwnerName, FileSize and FileStatus
            // must exist in the source table.
            string strSql = "select * from MainFileInfoTable";

            OleDbCommand catalogCmd = new OleDbCommand(strSql, catalogAccessCon);

            catalogAccessCon.Open();

            // CommandBehavior.CloseConnection ties the Access connection's lifetime to this
            // reader.
            OleDbDataReader catalogRdr = catalogCmd.ExecuteReader(CommandBehavior.CloseConnection);

            if (catalogRdr.HasRows)
            {
                while (catalogRdr.Read())
                {

                    // A DBNull or blank id becomes 0, since DBNull.ToString() returns an empty
                    // string; FileSize and FileStatus below follow the same rule. Non-numeric text
                    // makes Convert.ToInt32 throw here, outside the try, which ends the whole
                    // method.
                    int id = 0;
                    if (catalogRdr["id"].ToString().TrimStart().TrimEnd() != null && catalogRdr["id"].ToString().TrimStart().TrimEnd() != "")
                    {
                        id = Convert.ToInt32(catalogRdr["id"].ToString().TrimStart().TrimEnd());
                    }
                    else
                    {
                        id = 0;
                    }
                    string FileName = catalogRdr["FileName"].ToString().TrimStart().TrimEnd();
                    string OwnerName = catalogRdr["OwnerName"].ToString().TrimStart().TrimEnd();
                    int FileSize = 0;
                    if (catalogRdr["FileSize"].ToString().TrimStart().TrimEnd() != null && catalogRdr["FileSize"].ToString().TrimStart().TrimEnd() != "")
                    {
                        FileSize = Convert.ToInt32(catalogRdr["FileSize"].ToString().TrimStart().TrimEnd());
                    }
                    else
                    {
                        FileSize = 0;
                    }
                    int FileStatus = 0;
                    if (catalogRdr["FileStatus"].ToString().TrimStart().TrimEnd() != null && catalogRdr["FileStatus"].ToString().TrimStart().TrimEnd() != "")
                    {
                        FileStatus = Convert.ToInt32(catalogRdr["FileStatus"].ToString().TrimStart().TrimEnd());
                    }
                    else
                    {
                        FileStatus = 0;
                    }
                    // A new target connection is opened and closed for every source row. The 300
                    // given to DefaultTimeout applies, in seconds, to commands created from the
                    // connection afterwards.
                    string connectionString = "Data Source=" + strnewAccessPath + " ;Version=3;";
                    SQLiteConnection connection = new SQLiteConnection(connectionString);
                    connection.Open();
                    connection.DefaultTimeout = 300;
                    if (connection.State != System.Data.ConnectionState.Open)
                    {
                        connection.Open();
                    }
                    try
                    {
                        SQLiteCommand cmdU8 = connection.CreateCommand();

                        // First lookup finds the target id of any row already holding this
                        // FileName. If several rows match, the loop keeps the id of the last one
                        // read, and a matching row whose id is 0 looks the same as no match.
                        strSql = "select id from MainFileInfoTable where [FileName]=@FileName";

                        cmdU8.CommandText = strSql;
                        cmdU8.Parameters.AddWithValue("@FileName", FileName);
                        SQLiteDataReader ret1 = cmdU8.ExecuteReader();
                        int recordId = 0;
                        string sOutPut = "";
                        while (ret1.Read())
                        {
                            sOutPut = ret1["id"].ToString();
                            if (sOutPut == "")
                            {
                                recordId = 0;
                            }
                            else
                            { recordId = int.Parse(sOutPut); }
                        }
                        ret1.Close();

                        // Second lookup checks whether the source id is already used in the target
                        // by any row, whatever its FileName.
                        strSql = "select id from MainFileInfoTable where [ID]=" + id.ToString();

                        cmdU8.CommandText = strSql;
                        // Clearing removes @FileName so this query runs without parameters, which
                        // is why both names are added again before the insert.
                        cmdU8.Parameters.Clear();
                        SQLiteDataReader ret2 = cmdU8.ExecuteReader();
                        int takenId = 0;
                        while (ret2.Read())
                        {
                            sOutPut = ret2["id"].ToString();
                            if (sOutPut == "")
                            {
                                takenId = 0;
                            }
                            else
                            { takenId = int.Parse(sOutPut); }
                        }
                        ret2.Close();


                        // Worked case: source row id 5, "a.doc". If the target already has "a.doc"
                        // at id 7, nothing is inserted and newIds[5] becomes 7. Otherwise, if id 5
                        // is free, the row goes in as id 5. If id 5 belongs to another file, the
                        // id is left to SQLite, and newIds[5] becomes the new LastInsertRowId, say
                        // 12.
                        if (recordId == 0)
                        {
                            if (takenId == 0)
                            {
                                strSql = @"insert into MainFileInfoTable ([id],[FileName],OwnerName,[FileSize],FileStatus) values (" + id + ",@FileName,@OwnerName," + FileSize + "," + FileStatus + ")";
                            }
                            else
                            {
                                // Leaves [id] out so the value already used by another file is not
                                // written a second time.
                                strSql = @"insert into MainFileInfoTable ([FileName],OwnerName,[FileSize],FileStatus) values (@FileName,@OwnerName," + FileSize + "," + FileStatus + ")";
                            }
                            cmdU8.CommandText = strSql;
                            cmdU8.Parameters.AddWithValue("@FileName", FileName);
                            cmdU8.Parameters.AddWithValue("@OwnerName", OwnerName);
                            int ret = cmdU8.ExecuteNonQuery();
                            // LastInsertRowId is the rowid of the insert just made on this
                            // connection, read before the connection closes, and cast from long to
                            // int.
                            recordId = (int)connection.LastInsertRowId;
                        }
                        // Runs for matched and inserted rows alike, and a repeated source id
                        // overwrites the earlier entry. If an exception skips this line, the
                        // source id gets no entry, and SyncSubFileTable then uses it unchanged.
                        newIds[id] = recordId;
                    }
                    catch (Exception ex)
                    {
                        // Errors go to the debug output only, and the loop carries on with the
                        // next source row.
                        connection.Close();
                        connection.Dispose();
                        Debug.WriteLine(" 导入Sqlite数据库异常:" + ex.Message.ToString());
                    }
                    finally
                    {
                        if (connection != null)
                        {
                            connection.Close();
                        }
                    }

                }
            }
            catalogAccessCon.Close();

        }
        /// <summary>
        /// Applies the same matching and insert rules as SyncMainFileInfoTable, but the source is a
        /// second SQLite file and newIds is not updated. The source connection stays open for the
        /// whole read while a separate target connection is opened for each row.
        /// </summary>
        public void SyncMainFileInfoOldSqlliteToNewSqlliteTable(string stroldaccessPath, string strnewAccessPath)
        {
            string connectionString = "Data Source=" + stroldaccessPath + " ;Version=3;";
            SQLiteConnection connection = new SQLiteConnection(connectionString);
            connection.Open();
            connection.DefaultTimeout = 300;
            if (connection.State != System.Data.ConnectionState.Open)
            {
                connection.Open();
            }
            try
            {
                SQLiteCommand cmdU8 = connection.CreateCommand();

                string strSql = "select * from MainFileInfoTable ";

                cmdU8.CommandText = strSql;
                SQLiteDataReader ret1 = cmdU8.ExecuteReader();
                if (ret1.HasRows)
                {
                    while (ret1.Read())
                    {
                        int id = 0;
                        // Uses the same blank-to-0 parsing as the Access path, but here a parse
                        // error is caught by the outer catch, which stops the whole copy.
                        if (ret1["id"].ToString().TrimStart().TrimEnd() != null && ret1["id"].ToString().TrimStart().TrimEnd() != "")
                        {
                            id = Convert.ToInt32(ret1["id"].ToString().TrimStart().TrimEnd());
                        }
                        else
                        {
                            id = 0;
                        }
                        string FileName = ret1["FileName"].ToString().TrimStart().TrimEnd();
                        string OwnerName = ret1["OwnerName"].ToString().TrimStart().TrimEnd();
                        int FileSize = 0;
                        if (ret1["FileSize"].ToString().TrimStart().TrimEnd() != null && ret1["FileSize"].ToString().TrimStart().TrimEnd() != "")
                        {
                            FileSize = Convert.ToInt32(ret1["FileSize"].ToString().TrimStart().TrimEnd());
                        }
                        else
                        {
                            FileSize = 0;
                        }
                        int FileStatus = 0;
                        if (ret1["FileStatus"].ToString().TrimStart().TrimEnd() != null && ret1["FileStatus"].ToString().TrimStart().TrimEnd() != "")
                        {
                            FileStatus = Convert.ToInt32(ret1["FileStatus"].ToString().TrimStart().TrimEnd());
                        }
                        else
                        {
                            FileStatus = 0;
                        }
                        // The target gets its own connection for each row, apart from the source
                        // connection whose reader is still being read.
                        connectionString = "Data Source=" + strnewAccessPath + " ;Version=3;";
                        SQLiteConnection connection2 = new SQLiteConnection(connectionString);
                        connection2.Open();
                        connection2.DefaultTimeout = 300;
                        if (connection2.State != System.Data.ConnectionState.Open)
                        {
                            connection2.Open();
                        }
                        try
                        {
                            SQLiteCommand cmdU82 = connection2.CreateCommand();

                            strSql = "select id from MainFileInfoTable where [FileName]=@FileName";

                            cmdU82.CommandText = strSql;
                            cmdU82.Parameters.AddWithValue("@FileName", FileName);
                            SQLiteDataReader ret2 = cmdU82.ExecuteReader();
                            int recordId = 0;
                            string sOutPut = "";
                            while (ret2.Read())
                            {
                                sOutPut = ret2["id"].ToString();
                                if (sOutPut == "")
                                {
                                    recordId = 0;
                                }
                                else
                                { recordId = int.Parse(sOutPut); }
                            }
                            ret2.Close();

                            strSql = "select id from MainFileInfoTable where [ID]=" + id.ToString();

                            cmdU82.CommandText = strSql;
                            cmdU82.Parameters.Clear();
                            SQLiteDataReader ret3 = cmdU82.ExecuteReader();
                            int takenId = 0;
                            while (ret3.Read())
                            {
                                sOutPut = ret3["id"].ToString();
                                if (sOutPut == "")
                                {
                                    takenId = 0;
                                }
                                else
                                { takenId = int.Parse(sOutPut); }
                            }
                            ret3.Close();


                            // Makes the same choice as the Access path: insert with the source id
                            // when it is free, insert without it otherwise, and do nothing for a
                            // FileName already present.
                            if (recordId == 0)
                            {
                                if (takenId == 0)
                                {
                                    strSql = @"insert into MainFileInfoTable ([id],[FileName],OwnerName,[FileSize],FileStatus) values (" + id + ",@FileName,@OwnerName," + FileSize + "," + FileStatus + ")";
                                }
                                else
                                {
                                    strSql = @"insert into MainFileInfoTable ([FileName],OwnerName,[FileSize],FileStatus) values (@FileName,@OwnerName," + FileSize + "," + FileStatus + ")";
                                }
                                cmdU82.CommandText = strSql;
                                cmdU82.Parameters.AddWithValue("@FileName", FileName);
                                cmdU82.Parameters.AddWithValue("@OwnerName", OwnerName);
                                int ret = cmdU82.ExecuteNonQuery();
                            }
                        }
                        catch (Exception ex)
                        {
                            // An error on one row is logged and the outer loop continues with the
                            // next.
                            connection2.Close();
                            connection2.Dispose();
                            Debug.WriteLine(" 导入Sqlite数据库异常:" + ex.Message.ToString());
                        }
                        finally
                        {
                            if (connection2 != null)
                            {
                                connection2.Close();
                            }
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                // An error reading the source, or from parsing a row, ends the whole copy, and
                // rows inserted before it stay in the target.
                connection.Close();
                connection.Dispose();
                Debug.WriteLine(" 导入Sqlite数据库异常:" + ex.Message.ToString());
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                }
            }
        }
        /// <summary>
        /// Copies SubFileTable rows from the Access file. A row counts as present only when
        /// database, Account, Year, isRefed and id all match, so any difference in those fields
        /// leads to an insert, under the id the file got in the target when SyncMainFileInfoTable ran first.
        /// </summary>
        public void SyncSubFileTable(string stroldaccessPath, string strnewAccessPath)
        {
            OleDbConnection catalogAccessCon = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + stroldaccessPath);

            string strSql = "select * from SubFileTable";

            // ResetState brings State in line with the underlying connection, so the check below
            // opens it only when needed.
            catalogAccessCon.ResetState();
            OleDbCommand catalogCmd = new OleDbCommand(strSql, catalogAccessCon);
            if (catalogAccessCon.State != System.Data.ConnectionState.Open)
            {
                catalogAccessCon.Open();
            }

            OleDbDataReader catalogRdr = catalogCmd.ExecuteReader(CommandBehavior.CloseConnection);

            if (catalogRdr.HasRows)
            {
                while (catalogRdr.Read())
                {
                    // database, Account, Year, isRefed and id together form the match key used
                    // below, with a blank Year or isRefed read as 0.
                    string database = catalogRdr["database"].ToString().TrimStart().TrimEnd();
                    string Account = catalogRdr["Account"].ToString().TrimStart().TrimEnd();
                    int id = 0;
                    if (catalogRdr["id"].ToString().TrimStart().TrimEnd() != null && catalogRdr["id"].ToString().TrimStart().TrimEnd() != "")
                    {
                        id = Convert.ToInt32(catalogRdr["id"].ToString().TrimStart().TrimEnd());
                    }
                    else
                    {
                        id = 0;
                    }
                    int Year = 0;
                    if (catalogRdr["Year"].ToString().TrimStart().TrimEnd() != null && catalogRdr["Year"].ToString().TrimStart().TrimEnd() != "")
                    {
                        Year = Convert.ToInt32(catalogRdr["Year"].ToString().TrimStart().TrimEnd());
                    }
                    else
                    {
                        Year = 0;
                    }
                    int isRefed = 0;
                    if (catalogRdr["isRefed"].ToString().TrimStart().TrimEnd() != null && catalogRdr["isRefed"].ToString().TrimStart().TrimEnd() != "")
                    {
                        isRefed = Convert.ToInt32(catalogRdr["isRefed"].ToString().TrimStart().TrimEnd());
                    }
                    else
                    {
                        isRefed = 0;
                    }
                    // Maps a source MainFileInfoTable id to its target id: with newIds[5]=12, this
                    // row is looked up and inserted with id 12. An id with no entry is used as it
                    // is, and that includes every id when SyncMainFileInfoTable has not run on
                    // this instance.
                    if (newIds.ContainsKey(id)) id = newIds[id];
                    string connectionString = "Data Source=" + strnewAccessPath + " ;Version=3;";
                    SQLiteConnection connection = new SQLiteConnection(connectionString);
                    connection.Open();
                    connection.DefaultTimeout = 300;
                    if (connection.State != System.Data.ConnectionState.Open)
                    {
                        connection.Open();
                    }
                    try
                    {
                        SQLiteCommand cmdU8 = connection.CreateCommand();

                        // Only database and Account go through parameters; Year, isRefed and id
                        // are ints written into the text.
                        strSql = "select id from SubFileTable where [database]=@database and [Account]=@Account and [Year]=" + Year + " and [isRefed]=" + isRefed + " and id=" + id.ToString();

                        cmdU8.CommandText = strSql;
                        cmdU8.Parameters.AddWithValue("@database", database);
                        cmdU8.Parameters.AddWithValue("@Account", Account);
                        SQLiteDataReader ret1 = cmdU8.ExecuteReader();
                        int recordId = 0;
                        string sOutPut = "";
                        while (ret1.Read())
                        {
                            sOutPut = ret1["id"].ToString();
                            // Any match returns the searched id itself, so recordId is non-zero
                            // exactly when a row matches and that id is not 0.
                            if (sOutPut == "")
                            {
                                recordId = 0;
                            }
                            else
                            { recordId = int.Parse(sOutPut); }
                        }
                        ret1.Close();
                        if (recordId == 0)
                        {
                            // No Clear was called, so @database and @Account bound for the lookup
                            // are reused by this insert.
                            strSql = @"insert into SubFileTable ([id],[isRefed], [database], [Account], [Year]) values (" + id + "," + isRefed + ",@database,@Account," + Year + ")";

                            cmdU8.CommandText = strSql;
                            int ret = cmdU8.ExecuteNonQuery();

                        }
                    }
                    catch (Exception ex)
                    {
                        // The failing row is logged and skipped, and reading continues with the
                        // next one.
                        connection.Close();
                        connection.Dispose();
                        Debug.WriteLine(" 导入Sqlite数据库异常:" + ex.Message.ToString());
                    }
                    finally
                    {
                        if (connection != null)
                        {
                            connection.Close();
                        }
                    }

                }
            }
            catalogAccessCon.Close();
        }
        /// <summary>
        /// Copies SubFileTable rows from one SQLite file to another with the same five-field match
        /// as SyncSubFileTable. Ids are taken as they are, and newIds is not consulted.
        /// </summary>
        public void SyncSubFileOldSqlliteToNewSqlliteTable(string stroldaccessPath, string strnewAccessPath)
        {
            string connectionString = "Data Source=" + stroldaccessPath + " ;Version=3;";
            SQLiteConnection connection = new SQLiteConnection(connectionString);
            connection.Open();
            connection.DefaultTimeout = 300;
            if (connection.State != System.Data.ConnectionState.Open)
            {
                connection.Open();
            }
            try
            {
                SQLiteCommand cmdU8 = connection.CreateCommand();

                string strSql = "select * from SubFileTable";

                cmdU8.CommandText = strSql;
                SQLiteDataReader ret1 = cmdU8.ExecuteReader();
                if (ret1.HasRows)
                {
                    while (ret1.Read())
                    {

                        // Parses the fields with the same blank-to-0 rule; a non-numeric value
                        // throws to the outer catch and stops the copy.
                        string database = ret1["database"].ToString().TrimStart().TrimEnd();
                        string Account = ret1["Account"].ToString().TrimStart().TrimEnd();
                        int id = 0;
                        if (ret1["id"].ToString().TrimStart().TrimEnd() != null && ret1["id"].ToString().TrimStart().TrimEnd() != "")
                        {
                            id = Convert.ToInt32(ret1["id"].ToString().TrimStart().TrimEnd());
                        }
                        else
                        {
                            id = 0;
                        }
                        int Year = 0;
                        if (ret1["Year"].ToString().TrimStart().TrimEnd() != null && ret1["Year"].ToString().TrimStart().TrimEnd() != "")
                        {
                            Year = Convert.ToInt32(ret1["Year"].ToString().TrimStart().TrimEnd());
                        }
                        else
                        {
                            Year = 0;
                        }
                        int isRefed = 0;
                        if (ret1["isRefed"].ToString().TrimStart().TrimEnd() != null && ret1["isRefed"].ToString().TrimStart().TrimEnd() != "")
                        {
                            isRefed = Convert.ToInt32(ret1["isRefed"].ToString().TrimStart().TrimEnd());
                        }
                        else
                        {
                            isRefed = 0;
                        }
                        connectionString = "Data Source=" + strnewAccessPath + " ;Version=3;";
                        SQLiteConnection connection2 = new SQLiteConnection(connectionString);
                        connection2.Open();
                        connection2.DefaultTimeout = 300;
                        if (connection2.State != System.Data.ConnectionState.Open)
                        {
                            connection2.Open();
                        }
                        try
                        {
                            SQLiteCommand cmdU82 = connection2.CreateCommand();

                            strSql = "select id from SubFileTable where [database]=@database and [Account]=@Account and [Year]=" + Year + " and [isRefed]=" + isRefed + " and id=" + id.ToString();

                            cmdU82.CommandText = strSql;
                            cmdU82.Parameters.AddWithValue("@database", database);
                            cmdU82.Parameters.AddWithValue("@Account", Account);
                            SQLiteDataReader ret2 = cmdU82.ExecuteReader();
                            int recordId = 0;
                            string sOutPut = "";
                            while (ret2.Read())
                            {
                                sOutPut = ret2["id"].ToString();
                                if (sOutPut == "")
                                {
                                    recordId = 0;
                                }
                                else
                                { recordId = int.Parse(sOutPut); }
                            }
                            ret2.Close();


                            if (recordId == 0)
                            {
                                // Inserts with the source id unchanged, and @database and @Account
                                // stay bound from the lookup.
                                strSql = @"insert into SubFileTable ([id],[isRefed], [database], [Account], [Year]) values (" + id + "," + isRefed + ",@database,@Account," + Year + ")";

                                cmdU82.CommandText = strSql;
                                int ret = cmdU82.ExecuteNonQuery();
                            }
                        }
                        catch (Exception ex)
                        {
                            connection2.Close();
                            connection2.Dispose();
                            Debug.WriteLine(" 导入Sqlite数据库异常:" + ex.Message.ToString());
                        }
                        finally
                        {
                            if (connection2 != null)
                            {
                                connection2.Close();
                            }
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                // A failure reading the source, or a non-numeric field, stops the copy, and
                // earlier inserts remain.
                connection.Close();
                connection.Dispose();
                Debug.WriteLine(" 导入Sqlite数据库异常:" + ex.Message.ToString());
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                }
            }
        }
        /// <summary>
        /// Adds a MainFileInfoTable row for each file directly inside m_filedir, not its
        /// subfolders, whose name is not yet in the target. Each new row gets a fixed owner name,
        /// the file's length as FileSize and FileStatus 0. A row with the same FileName is left
        /// untouched, so its size is not refreshed.
        /// </summary>
        public void SyncAccessFilesInfosTable(string m_filedir, string strnewAccessPath)
        {
            // Directory.GetFiles throws when m_filedir is missing, which is why SyncAllTableInfos
            // checks the folder first.
            string[] filePaths = Directory.GetFiles(m_filedir, "*", System.IO.SearchOption.TopDirectoryOnly);

            foreach (string filePath in filePaths)
            {
                // Skips a file removed between the listing and this point.
                if (File.Exists(filePath))
                {
                    FileInfo fileinfo = new FileInfo(filePath);
                    // Name holds only the file name with extension, and that is what the lookup
                    // matches against.
                    string FileName = fileinfo.Name;
                    string OwnerName = "demo";
                    // Length is a long and goes into the SQL text as is, so a size beyond int
                    // range is kept here, whereas the Access path parses FileSize into an int.
                    Int64 FileSize = fileinfo.Length;
                    int FileStatus = 0;

                    string connectionString = "Data Source=" + strnewAccessPath + " ;Version=3;";
                    SQLiteConnection connection = new SQLiteConnection(connectionString);
                    connection.Open();
                    connection.DefaultTimeout = 300;
                    if (connection.State != System.Data.ConnectionState.Open)
                    {
                        connection.Open();
                    }
                    try
                    {
                        SQLiteCommand cmdU8 = connection.CreateCommand();

                        string strSql = "select id from MainFileInfoTable where [FileName]=@FileName";

                        cmdU8.CommandText = strSql;
                        cmdU8.Parameters.AddWithValue("@FileName", FileName);
                        SQLiteDataReader ret1 = cmdU8.ExecuteReader();
                        int recordId = 0;
                        string sOutPut = "";
                        while (ret1.Read())
                        {
                            sOutPut = ret1["id"].ToString();
                            if (sOutPut == "")
                            {
                                recordId = 0;
                            }
                            else
                            { recordId = int.Parse(sOutPut); }
                        }
                        ret1.Close();
                        if (recordId == 0)
                        {
                            // No [id] column is written, so SQLite supplies the id. The @FileName
                            // parameter from the lookup is still on the command, so only
                            // @OwnerName is added.
                            strSql = @"insert into MainFileInfoTable ([FileName],OwnerName,[FileSize],FileStatus) values (@FileName,@OwnerName," + FileSize + "," + FileStatus + ")";
                            cmdU8.CommandText = strSql;
                            cmdU8.Parameters.AddWithValue("@OwnerName", OwnerName);
                            cmdU8.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure is logged and the next file is tried.
                        connection.Close();
                        connection.Dispose();
                        Debug.WriteLine(" 根据文件导入Sqlite数据库异常:" + ex.Message.ToString());
                    }
                    finally
                    {
                        if (connection != null)
                        {
                            connection.Close();
                        }
                    }

                }
            }
        }
        /// <summary>
        /// Runs the Access import and then the folder scan against the .db that sits beside the
        /// .mdb under the install path. SyncMainFileInfoTable must come before SyncSubFileTable so
        /// that newIds is filled. The folder scan runs last, so files whose names were already
        /// imported from the .mdb are not added again.
        /// </summary>
        public void SyncAllTableInfos()
        {
            // GetU8InstallPath is read three times. An empty result leaves paths that start at the
            // root of the current drive.
            string msu8 = GetU8InstallPath() + @"\FileManager\UFFileManagerServices\UfFileManager.mdb";
            string strNewMsu8 = GetU8InstallPath() + @"\FileManager\UFFileManagerServices\UfFileManager.db";
            string stru8Accessoriesfile = GetU8InstallPath() + @"\FileManager\UFFileManagerServices\Accessories";

            // Both files must already exist, because the target .db is never created here.
            if (File.Exists(msu8) && File.Exists(strNewMsu8))
            {
                SyncMainFileInfoTable(msu8, strNewMsu8);
                SyncSubFileTable(msu8, strNewMsu8);
            }
            if (Directory.Exists(stru8Accessoriesfile) && File.Exists(strNewMsu8))
            {
                SyncAccessFilesInfosTable(stru8Accessoriesfile, strNewMsu8);
            }
        }
        public void SyncOldToNew(string oldsqllite, string newsqllite)
        {
        }
        /// <summary>
        ///  读取U&8软件安装路径
        /// </summary>
        /// <returns></returns>
        public string GetU8InstallPath()
        {
            // Checks two HKEY_LOCAL_MACHINE keys. The one without Wow6432Node wins when both are
            // set, and an empty string is returned when neither is. For a 32-bit process on 64-bit
            // Windows, the plain path is itself redirected to the Wow6432Node view.
            string U8InstallPath = "";

            /*HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Selsaro\WF\V8.700\Install*/
            string strvalue = ReadRegValue(@"SOFTWARE\Wow6432Node\Selsaro\WF\V8.700\Install\CurrentInstPath", "");
            /*HKEY_LOCAL_MACHINE\Software\SelsaRo\WF\V8.700\Install*/
            string strvalue2 = ReadRegValue(@"Software\SelsaRo\WF\V8.700\Install\CurrentInstPath", "");
            if (string.IsNullOrEmpty(strvalue2) == false)
            {
                return strvalue2;
            }
            else
            {
                if (string.IsNullOrEmpty(strvalue) == false)
                {
                    U8InstallPath = strvalue;
                }
                return U8InstallPath;
            }
        }
        /// <summary>
        /// Returns the string value named sValue under subKey in HKEY_LOCAL_MACHINE, or null when
        /// the key or the value is missing. An empty sValue reads the key's default value. Any
        /// exception, including a failed cast when the value is not a string, also yields null.
        /// </summary>
        public static string ReadRegValue(string subKey, string sValue)
        {
            try
            {
                using (Microsoft.Win32.RegistryKey reg = Microsoft.Win32.Registry.LocalMachine)
                {
                    using (Microsoft.Win32.RegistryKey key = reg.OpenSubKey(subKey))
                    {
                        if (key != null && key.GetValue(sValue) != null)
                        {
                            return (string)key.GetValue(sValue);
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
    }
}
