/*
 * Reconciles attachment files on disk with a list of file names read from a text file under
 * accessoriesPath, using file records in an OLE DB database. DoCleaning runs three stages in a
 * fixed order. ClearRedundanceFiles clears the isRefed flag for the current database, account and
 * year, then sets it again for each listed name. DeleteRedundanceFiles removes the records left
 * unflagged, together with their files, and ClearDeletedFile purges records with FileStatus 4 or
 * 5. Each stage opens its own connection from dbConnStr, rebuilds the shared oleDbMainCommand and
 * sets it to null when done.
 */
using System;
using System.Collections;
using System.Text;
using System.Data.OleDb;
using System.Data;

namespace UFIDA.U8.Pub.FileManager
{
    /// <summary>
    /// 实体上附件文件的清理
    /// </summary>
    public class FileCleaner
    {
        /// <summary>
        /// Marker passed to UpdateFileReference to ask for the reset of all flags instead of
        /// marking one name.
        /// </summary>
        internal const string EMPTYTAG = "#EMPTY#";
        internal string dbConnStr;
        internal string accessoriesPath;
        internal string database;
        internal string account;
        internal int year;
        internal string fileName;

        /// <summary>
        /// Shared by every database method; each one creates it anew and sets it back to null in
        /// its finally block, so nothing is kept between calls.
        /// </summary>
        private OleDbCommand oleDbMainCommand=null;
        public FileCleaner(string database, string account, int year, string fileName)
        {
            this.database = database;
            this.account = account;
            this.year = year;
            this.fileName = fileName;
        }
        public void DoCleaning()
        {
            // If a stage throws, the later stages are skipped, and the error is only written to
            // debug output, never passed to the caller.
            try
            {
                ClearRedundanceFiles();
                DeleteRedundanceFiles();
                ClearDeletedFile();
            }
            catch(Exception e)
            {
                System.Diagnostics.Debug.WriteLine("DoCleaning::"+e.Message.ToString());
            }
            finally
            {
                System.Diagnostics.Trace.WriteLine("###########DoCleaning:" + accessoriesPath + fileName);
                // The list file is deleted even when a stage failed, so the same list cannot be
                // run again.
                System.IO.File.Delete(accessoriesPath + fileName);
            }
        }
        internal void ClearRedundanceFiles()
        {
            System.IO.StreamReader sr = System.IO.File.OpenText(accessoriesPath + fileName);
            string contents = sr.ReadToEnd();
            sr.Close();
            // The reset must come before the marking; without it, records flagged in an earlier
            // run would stay flagged and never be removed.
            UpdateFileReference(EMPTYTAG);
            // One name per CRLF-separated line, with blank lines dropped: "a.doc\r\n\r\nb.doc"
            // gives two names, and each name opens its own connection.
            string[] nameList = contents.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < nameList.Length; i++)
            {
                UpdateFileReference(nameList[i]);
            }
        }
        internal void UpdateFileReference(string nameStr)
        {
            OleDbConnection conn = null;
            try
            {
                conn = new OleDbConnection(dbConnStr);
                oleDbMainCommand = new OleDbCommand();
                oleDbMainCommand.Connection = conn;
                conn.Open();
                // Any name that begins with the tag takes this branch, not only the tag itself.
                if (nameStr.StartsWith(EMPTYTAG))
                {
                    // OLE DB binds parameters by position, so values must be added in the order of
                    // the ? marks; the year is an int and goes into the text directly.
                    oleDbMainCommand.CommandText = "update subFileTable set isRefed=0 where database = ? and account = ? and year = " + year.ToString();
                    oleDbMainCommand.Parameters.AddWithValue("@database", database);
                    oleDbMainCommand.Parameters.AddWithValue("@account", account);
                    oleDbMainCommand.ExecuteNonQuery();
                }
                else
                {
                    // Joins by id to find the record whose FileName equals the name, and flags
                    // only the sub rows for the current database, account and year; a name with no
                    // match changes nothing.
                    oleDbMainCommand.CommandText = "    update MainFileInfoTable as m, subFileTable as s set s.isRefed=1 where s.database = ? and s.account = ? and s.year = " + year.ToString() + " and m.id=s.id and m.FileName = ?";
                    oleDbMainCommand.Parameters.AddWithValue("@database", database);
                    oleDbMainCommand.Parameters.AddWithValue("@account", account);
                    oleDbMainCommand.Parameters.AddWithValue("@fileName", nameStr);
                    oleDbMainCommand.ExecuteNonQuery();
                }
            }
            catch (System.Exception e)
            {
                // Only the message is kept; the original exception type and stack trace are lost.
                throw new System.ApplicationException(e.Message);
            }
            finally
            {
                if (conn != null)
                    conn.Close();
                oleDbMainCommand = null;
            }
        }

        internal void DeleteRedundanceFiles()
        {
            OleDbConnection conn = null;
            OleDbDataReader reader = null;
            try
            {
                conn = new OleDbConnection(dbConnStr);
                oleDbMainCommand = new OleDbCommand();                
                // Rows still unflagged after ClearRedundanceFiles are the ones no listed name
                // refers to.
                oleDbMainCommand.CommandText = "select id from subfiletable where database = ? and account = ? and [year] = " + year.ToString() + " and isrefed = 0";
                oleDbMainCommand.Parameters.AddWithValue("@database", database);
                oleDbMainCommand.Parameters.AddWithValue("@account", account);
                oleDbMainCommand.Connection = conn;
                conn.Open();
                reader = oleDbMainCommand.ExecuteReader();
                // Ids are buffered in a list, and DeleteEveryItem uses its own connection while
                // this reader is still open.
                ArrayList idList = new ArrayList();
                while (reader.Read())
                {
                    int id = reader.GetInt32(0);
                    idList.Add(id);
                }
                // An empty result skips the delete pass.
                if(idList.Count!=0)
                    DeleteEveryItem(idList);
            }
            catch (System.Exception e)
            {
                throw new System.ApplicationException(e.Message);
            }
            finally
            {
                if (reader != null)
                    reader.Close();
                if(conn!=null)
                    conn.Close();
                oleDbMainCommand = null;
            }
        }
        /// <summary>
        /// Removes each unreferenced sub row, and also the main record and its file on disk when no
        /// other sub row shares the id.
        /// </summary>
        private void DeleteEveryItem(ArrayList ids)
        {
            OleDbConnection conn = null;
            try
            {
                conn = new OleDbConnection(dbConnStr);
                oleDbMainCommand = new OleDbCommand();
                oleDbMainCommand.Connection = conn;
                conn.Open();
                int nref = 0;
                //查找文件记录是否存在
                foreach (int id in ids)
                {
                    oleDbMainCommand.CommandText = "select count(*) from subfiletable where id = " + id.ToString();
                    nref = (int)oleDbMainCommand.ExecuteScalar();
                    // The count covers every database, account and year. An id that has rows for
                    // two accounts gives 2, so the file and main record stay and only this scope's
                    // sub row is deleted.
                    if (nref == 1)
                    {
                        //存在从文件系统中删除
                        oleDbMainCommand.CommandText = "select FileName from mainfileinfotable where id = " + id.ToString();
                        string fileName = (string)oleDbMainCommand.ExecuteScalar();
                        System.Diagnostics.Trace.WriteLine("###########DeleteEveryItem:" + accessoriesPath + fileName);
                        System.IO.File.Delete(accessoriesPath + fileName);

                        oleDbMainCommand.CommandText = "delete from mainfileinfotable where id = " + id.ToString();
                        oleDbMainCommand.ExecuteNonQuery();
                    }
                    // Here account is bound before database, because that is the order of the ?
                    // marks in this statement.
                    oleDbMainCommand.CommandText = "delete from subFiletable where id = " + id.ToString()+ " and account = ? and [year] = " + year.ToString() + " and database = ?";
                    oleDbMainCommand.Parameters.AddWithValue("@account", account);
                    oleDbMainCommand.Parameters.AddWithValue("@database", database);
                    oleDbMainCommand.ExecuteNonQuery();
                    // Clearing keeps parameters from piling up across iterations; the next count
                    // query has no ? marks.
                    oleDbMainCommand.Parameters.Clear();
                }
            }
            catch (System.Exception e)
            {
                throw new System.ApplicationException(e.Message);
            }
            finally
            {
                if (conn != null)
                    conn.Close();
                oleDbMainCommand = null;
            }
        }

        private void ClearDeletedFile()
        {
            System.Diagnostics.Trace.WriteLine("###########ClearDeletedFile :Start !");

            OleDbConnection conn = null;
            try
            {
                conn = new OleDbConnection(dbConnStr);
                oleDbMainCommand = new OleDbCommand();
                oleDbMainCommand.Connection = conn;
                conn.Open();
                // Not limited to the current database, account or year: every record with either
                // status is purged.
                oleDbMainCommand.CommandText = "select [id],FileName from mainfileinfotable where FileStatus = 4 or FileStatus = 5 ";
                OleDbDataReader reader = oleDbMainCommand.ExecuteReader();
                while (reader.Read())
                {
                    System.Diagnostics.Trace.WriteLine("ClearDeletedFile:" + accessoriesPath + reader.GetString(1));
                    // If a disk delete throws, the delete statement below is not reached and all
                    // these records are kept.
                    System.IO.File.Delete(accessoriesPath + reader.GetString(1));
                }
                // The reader is closed before the same connection runs the delete.
                reader.Close();
                oleDbMainCommand.CommandText = "delete from mainfileinfotable where FileStatus = 4 or FileStatus = 5";
                oleDbMainCommand.ExecuteNonQuery();
            }
            catch (System.Exception e)
            {
                throw new System.ApplicationException(e.Message);
            }
            finally
            {
                if (conn != null)
                    conn.Close();
                oleDbMainCommand = null;
            }
            System.Diagnostics.Trace.WriteLine("###########ClearDeletedFile :END !");
        }
    }
}
