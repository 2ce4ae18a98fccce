/*
 * Implements IMessageDAO on SQLite database files in a MessageCenter folder under an install path
 * read from the machine registry. Most interface methods pass straight to a FromSqlLite or
 * ToSqlLite variant. Each variant opens its own connection, runs one statement, then closes the
 * connection and clears every SQLite pool in a finally block, so no connection survives between
 * calls. Message reads call GetMsgTypeById for each row to attach the type. Saves insert into the
 * main file and then, when it exists, into a second file with the same insert. Failures are logged
 * and rethrown as ApplicationException.
 */
using UFIDA.U8.Pub.MessageCenter;
using System;
using System.Collections;
using log4net;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Data.SQLite;
using System.Data;
using Microsoft.Win32;

namespace UFIDA.U8.Pub.MessageCenter
{
    /// <summary>
    /// Has no access modifier, so it is internal to its assembly. All connection strings are static
    /// and fixed once per process, so a changed registry path is only seen after the process
    /// restarts.
    /// </summary>
    class SQLDAOImp : IMessageDAO
    {
        private static readonly string connStr;
        /// <summary>
        /// Main database; every read and the first insert of each save use it.
        /// </summary>
        private static readonly string connStrSqllite;
        /// <summary>
        /// Optional second database that receives a copy of each saved message and style when its
        /// file is present.
        /// </summary>
        private static readonly string connStrSqlliteForThirdParties;
        private static readonly ILog log;
        /// <summary>
        /// Runs once, before the first use of the type. If GetInstallPath throws here, the runtime
        /// wraps the error in TypeInitializationException and every later use of SQLDAOImp fails
        /// too.
        /// </summary>
        static SQLDAOImp()
        {
            connStr = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + GetInstallPath() + "MsgCenter.mdb";
            // Example: an install path of D:\App gives "Data
            // Source=D:\App\MessageCenter\MsgCenter.db ;Version=3;".
            connStrSqllite = "Data Source=" + GetInstallPath() + "MsgCenter.db ;Version=3;";
            connStrSqlliteForThirdParties = "Data Source=" + GetInstallPath() + "MsgCenterForThirdPart.db ;Version=3;";
            log = LogManager.GetLogger(typeof(SQLDAOImp));

            // Only feeds debug output: Debug.WriteLine is compiled in only for DEBUG builds.
            string  loaction= System.Reflection.Assembly.GetExecutingAssembly().Location;
            System.Diagnostics.Debug.WriteLine("MessageDAO: " + loaction);
           
        }
        #region IMessageDAO 成员
        /// <summary>
        /// If no row has the id, the result is a freshly built MsgEntity with default field values,
        /// not null, so callers must inspect its fields to detect a miss.
        /// </summary>
        public MsgEntity GetMessageById(int id)
        {
            MsgEntity msg = GetMessageByIdFromSqlite(id);
            return msg;

        }
        public MsgEntity GetMessageByIdFromSqlite(int id)
        {
            MsgEntity msg = new MsgEntity();
            using (SQLiteConnection connection = new SQLiteConnection(connStrSqllite))
            {
                // The connection is opened before the try, so a failure to open reaches the caller
                // as the raw SQLite exception, not logged and not wrapped. The same holds for the
                // other read methods and for delete.
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }
                try
                {
                    SQLiteCommand command = connection.CreateCommand();
                    // id is an int, so the text is always a numeric literal: id 42 gives "...
                    // where id = 42".
                    string str = "select typeid, subject, context, styleid, sender, receiver,sendertype, lang, account, yearstr, attached, id,token from messageTable where id = " + id;
                    command.CommandText = str;
                    SQLiteDataReader dr = command.ExecuteReader();
                    while (dr.Read())
                    {

                        // A NULL column turns into an empty string through ToString, so int.Parse
                        // throws FormatException, which the catch below logs and rewraps.
                        msg.TypeId = int.Parse(dr["typeid"].ToString());
                        // IsDBNull takes a position in the select list: 1 subject, 4 sender, 8
                        // account, 9 yearstr, 10 attached, 12 token. A NULL in those columns
                        // leaves the property unset.
                        if (!dr.IsDBNull(1))
                        {
                            msg.Subject = dr["subject"].ToString();
                        }
                        msg.Context = dr["context"].ToString();
                        msg.StyleId = int.Parse(dr["styleid"].ToString());
                        if (!dr.IsDBNull(4))
                        {
                            msg.Sender = dr["sender"].ToString();
                        }
                        msg.Receiver = dr["receiver"].ToString();
                        // byte.Parse throws OverflowException for values outside 0 to 255, and
                        // that also ends in the catch below.
                        msg.SenderType = byte.Parse(dr["sendertype"].ToString());
                        // lang is read without a NULL test, so a NULL lang becomes an empty string
                        // here. GetAllMessagesFromSqlLite leaves Lang unset in that case.
                        msg.Lang = dr["lang"].ToString();
                        if (!dr.IsDBNull(8))
                        {
                            msg.Account = dr["account"].ToString();
                        }
                        if (!dr.IsDBNull(9))
                        {
                            msg.Year = dr["yearstr"].ToString();
                        }
                        if (!dr.IsDBNull(10))
                        {
                            msg.Attached = dr["attached"].ToString();
                        }
                        msg.Id = int.Parse(dr["id"].ToString());
                        // This opens a second connection to the same file while the reader is
                        // still open, so each message lookup costs two queries.
                        msg.MsgType = GetMsgTypeById(msg.TypeId);
                        //加入卡口信息
                        if (!dr.IsDBNull(12))
                        {
                            msg.UserToken = dr["token"].ToString();
                        }
                    }
                    dr.Close();
                    return msg;
                }
                catch (Exception e)
                {
                    // Closing here is repeated by the finally block, and using disposes the
                    // connection last: Close on a disposed connection would throw.
                    connection.Close();
                    SQLiteConnection.ClearAllPools();
                    log.Error(e.Message);
                    // Only the message text is kept: the original exception type and stack trace
                    // are not attached as InnerException. Every catch in this class behaves the
                    // same way.
                    throw new ApplicationException(e.Message);
                }
                finally
                {
                    // Runs after both success and failure; closing and clearing the pools frees
                    // the database file after every call.
                    if (connection != null)
                    {
                        connection.Close();
                        SQLiteConnection.ClearAllPools();
                    }
                }
            }
        }
        /// <summary>
        /// Returns a non-generic ArrayList of MsgEntity, which is empty when the table has no rows.
        /// </summary>
        public IList GetAllMessages()
        {
            IList list = GetAllMessagesFromSqlLite();
            return list;
        }
        public IList GetAllMessagesFromSqlLite()
        {
            IList list = new ArrayList();
            using (SQLiteConnection connection = new SQLiteConnection(connStrSqllite))
            {
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }
                try
                {
                    SQLiteCommand command = connection.CreateCommand();
                    // There is no ORDER BY, so the order of the list is whatever SQLite returns.
                    string str = "select typeid, subject, context, styleid, sender, receiver,sendertype, lang, account, yearstr, attached, id,token from messageTable ";
                    command.CommandText = str;
                    SQLiteDataReader dr = command.ExecuteReader();
                    while (dr.Read())
                    {
                        MsgEntity msg = new MsgEntity();

                        msg.TypeId = int.Parse(dr["TypeId"].ToString());
                        if (!dr.IsDBNull(1))
                        {
                            msg.Subject = dr["subject"].ToString();
                        }
                        msg.Context = dr["context"].ToString();
                        msg.StyleId = int.Parse(dr["styleid"].ToString());
                        if (!dr.IsDBNull(4))
                        {
                            msg.Sender = dr["sender"].ToString();
                        }
                        msg.Receiver = dr["receiver"].ToString();
                        msg.SenderType = byte.Parse(dr["sendertype"].ToString());
                        // Unlike the single-message read, lang is tested for NULL here.
                        if (!dr.IsDBNull(7))
                        {
                            msg.Lang = dr["lang"].ToString();
                        }
                        if (!dr.IsDBNull(8))
                        {
                            msg.Account = dr["account"].ToString();
                        }
                        if (!dr.IsDBNull(9))
                        {
                            msg.Year = dr["yearstr"].ToString();
                        }
                        if (!dr.IsDBNull(10))
                        {
                            msg.Attached = dr["attached"].ToString();
                        }
                        msg.Id = int.Parse(dr["id"].ToString());
                        // One type query per row: a table of N messages costs N+1 queries, each
                        // opening its own connection and clearing the pools.
                        msg.MsgType = GetMsgTypeById(msg.TypeId);

                        //加入卡口信息
                        if (!dr.IsDBNull(12))
                        {
                            msg.UserToken = dr["token"].ToString();
                        }
                        list.Add(msg);
                    }
                    dr.Close();
                    return list;
                }
                catch (Exception e)
                {
                    connection.Close();
                    SQLiteConnection.ClearAllPools();
                    log.Error(e.Message);
                    throw new ApplicationException(e.Message);
                }
                finally
                {
                    if (connection != null)
                    {
                        connection.Close();
                        SQLiteConnection.ClearAllPools();
                    }
                }
            }
        }
        /// <summary>
        /// Only msg.Id is used. A null msg raises NullReferenceException inside the try, which is
        /// rewrapped as ApplicationException.
        /// </summary>
        public void Delete(MsgEntity msg)
        {
            DeleteFromSqlLite(msg);
        }
        public void DeleteFromSqlLite(MsgEntity msg)
        {
            log.Debug("DeleteFromSqlLite Start!");
            using (SQLiteConnection connection = new SQLiteConnection(connStrSqllite))
            {
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }
                try
                {
                    SQLiteCommand command = connection.CreateCommand();
                    string str = "delete from messageTable where id= " + msg.Id;
                    command.CommandText = str;
                    // The affected-row count is not checked, so deleting an id that does not exist
                    // completes without error.
                    int i = command.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    connection.Close();
                    SQLiteConnection.ClearAllPools();
                    log.Error(e.Message);
                    throw new ApplicationException(e.Message);
                }
                finally
                {
                    if (connection != null)
                    {
                        connection.Close();
                        SQLiteConnection.ClearAllPools();
                    }
                }
            }
            // Logged only when no exception escaped the delete.
            log.Debug("DeleteFromSqlLite End!");
        }
        /// <summary>
        /// The main insert runs first; if it throws, the second database is not touched. If the
        /// second insert throws afterward, the main row stays, because the two writes share no
        /// transaction.
        /// </summary>
        public MsgEntity SaveOrUpdate(MsgEntity msg)
        {
            //写一份到U8相应数据库目录
            MsgEntity rstMsg = SaveOrUpdateToSqlLite(msg);
            //第三方数据库可能没有建立，SaveOrUpdateToSqlLiteForThirParties注意判断
            MsgEntity rstMsgForThird = SaveOrUpdateToSqlLiteForThirdParties(msg);
            // The result of the second write is not used; both calls return the same object they
            // were given.
            return rstMsg;
        }
        public MsgEntity SaveOrUpdateToSqlLite(MsgEntity msg)
        {
            log.Debug("SaveOrUpdateToSqlLite Start!");
            // Clearing the pools before connecting drops pooled connections that still hold the
            // file.
            SQLiteConnection.ClearAllPools();
            using (SQLiteConnection connection = new SQLiteConnection(connStrSqllite))
            {
                try
                {
                    // Always inserts: calling twice with the same msg stores two rows. id is not
                    // in the column list, so the stored row's id comes from the table rather than
                    // from msg.Id.
                    StringBuilder insertStr = new StringBuilder();
                    insertStr.Append("insert into messageTable(");
                    insertStr.Append("typeid, subject, context, styleid, sender,receiver, sendertype, lang, account, yearstr, attached,token)");
                    insertStr.Append(" values (");
                    insertStr.Append("@typeid, @subject, @context, @styleid, @sender,@receiver, @sendertype, @lang, @account, @yearstr, @attached,@token)");
                    // Values are bound as named parameters rather than spliced into the SQL text,
                    // so quotes in the subject or context need no escaping.
                    SQLiteParameter[] parameter = new SQLiteParameter[]
					{
						new SQLiteParameter("@typeid", msg.TypeId),
						new SQLiteParameter("@subject", msg.Subject),
						new SQLiteParameter("@context", msg.Context),
						new SQLiteParameter("@styleid", msg.StyleId),
						new SQLiteParameter("@sender",msg.Sender),
                        new SQLiteParameter("@receiver",msg.Receiver),
                        new SQLiteParameter("@sendertype",msg.SenderType),
                        new SQLiteParameter("@lang",msg.Lang),
                        new SQLiteParameter("@account",msg.Account),
                        new SQLiteParameter("@yearstr",msg.Year),
                        new SQLiteParameter("@attached",msg.Attached),
                        new SQLiteParameter("@token",msg.UserToken)
                        
                       
					};
                    string insertstr = insertStr.ToString();
                    SQLiteCommand insertcommand = connection.CreateCommand();
                    insertcommand.CommandText = insertstr;
                    insertcommand.Parameters.AddRange(parameter);
                    //最终调整为using后，显式打开链接
                    if (connection.State != ConnectionState.Open)
                    {
                        connection.Open();
                    }
                    int j = insertcommand.ExecuteNonQuery();
                    insertcommand.Dispose();
                }
                catch (Exception e)
                {
                    connection.Close();
                    SQLiteConnection.ClearAllPools();
                    log.Error(e.Message);
                    throw new ApplicationException(e.Message);
                }
                finally
                {
                    if (connection != null)
                    {
                        connection.Close();
                        SQLiteConnection.ClearAllPools();
                    }
                }
            }
            // msg is returned as passed in; the new row's id is not read back, so msg.Id is
            // unchanged.
            return msg;
        }
        public MsgEntity SaveOrUpdateToSqlLiteForThirdParties(MsgEntity msg)
        {
            log.Debug("SaveOrUpdateToSqlLiteForThirdParties Start!");
            SQLiteConnection.ClearAllPools();
            // This must name the same file as connStrSqlliteForThirdParties. The registry is read
            // again on each call.
            string path = GetInstallPath() + "MsgCenterForThirdPart.db";
            // Opening a SQLite connection to a missing file would create an empty database without
            // messageTable, so the insert is skipped and msg is returned unchanged.
            if (!File.Exists(path))
            {
                return msg;
            }
            using (SQLiteConnection connection = new SQLiteConnection(connStrSqlliteForThirdParties))
            {
                try
                {
                    //写入第三方数据库MsgCenterForThirdPart.db
                    StringBuilder insertStr1 = new StringBuilder();
                    insertStr1.Append("insert into messageTable(");
                    insertStr1.Append("typeid, subject, context, styleid, sender,receiver, sendertype, lang, account, yearstr, attached,token)");
                    insertStr1.Append(" values (");
                    insertStr1.Append("@typeid, @subject, @context, @styleid, @sender,@receiver, @sendertype, @lang, @account, @yearstr, @attached,@token)");
                    SQLiteParameter[] parameter1 = new SQLiteParameter[]
					{
						new SQLiteParameter("@typeid", msg.TypeId),
						new SQLiteParameter("@subject", msg.Subject),
						new SQLiteParameter("@context", msg.Context),
						new SQLiteParameter("@styleid", msg.StyleId),
						new SQLiteParameter("@sender",msg.Sender),
                        new SQLiteParameter("@receiver",msg.Receiver),
                        new SQLiteParameter("@sendertype",msg.SenderType),
                        new SQLiteParameter("@lang",msg.Lang),
                        new SQLiteParameter("@account",msg.Account),
                        new SQLiteParameter("@yearstr",msg.Year),
                        new SQLiteParameter("@attached",msg.Attached),
                        new SQLiteParameter("@token",msg.UserToken)                            
					};
                    SQLiteCommand insertcommand1 = new SQLiteCommand(insertStr1.ToString(), connection);
                    insertcommand1.Parameters.AddRange(parameter1);
                    if (connection.State != ConnectionState.Open)
                    {
                        connection.Open();
                    }
                    int j = insertcommand1.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    connection.Close();
                    SQLiteConnection.ClearAllPools();
                    log.Error(e.Message);
                    // An error here reaches SaveOrUpdate's caller even though the main insert has
                    // already succeeded.
                    throw new ApplicationException(e.Message);
                }
                finally
                {
                    if (connection != null)
                    {
                        connection.Close();
                        SQLiteConnection.ClearAllPools();
                    }
                }

            }
            return msg;
        }
        /// <summary>
        /// Maps a C# null to DBNull.Value, the form ADO.NET uses for SQL NULL, and passes any other
        /// value through.
        /// </summary>
        public object GetDBValue(object obj)
        {
            if (obj != null)
            {
                return obj;
            }
            else
            {
                return DBNull.Value;
            }
        }
        public MsgTypeEntity GetMsgTypeById(int id)
        {
            log.Debug("Begin GetMsgTypeById with id:" + id);
            MsgTypeEntity msgType = GetMsgTypeByIdFromSqlLite(id);
            return msgType;
        }
        /// <summary>
        /// 按id获取消息类型
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public MsgTypeEntity GetMsgTypeByIdFromSqlLite(int id)
        {
            log.Debug("Begin GetMsgTypeByIdFromSqlLite with id:" + id);
            MsgTypeEntity msgType = null;
            using (SQLiteConnection connection = new SQLiteConnection(connStrSqllite))
            {
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }
                try
                {
                    SQLiteCommand command = connection.CreateCommand();
                    // Example: id 7 gives "... from msgTypeTable where (id = 7)".
                    string str = "select name,schema,sendertype,parentid from msgTypeTable where (id = " + id + ")";
                    command.CommandText = str;
                    SQLiteDataReader dr = command.ExecuteReader();
                    msgType = new MsgTypeEntity();
                    while (dr.Read())
                    {
                        if (!dr.IsDBNull(0))
                        {
                            msgType.Name = dr["name"].ToString();
                        }
                        // Only name (index 0) is tested for NULL: a NULL schema becomes an empty
                        // string, and a NULL sendertype or parentid makes Parse throw.
                        msgType.Schema = dr["schema"].ToString();
                        msgType.SenderType = byte.Parse(dr["sendertype"].ToString());
                        msgType.ParentId = int.Parse(dr["parentid"].ToString());
                    }
                    dr.Close();
                    return msgType;
                }
                catch (Exception e)
                {
                    connection.Close();
                    SQLiteConnection.ClearAllPools();
                    log.Error(e.Message);
                    throw new ApplicationException(e.Message);
                }
                finally
                {
                    if (connection != null)
                    {
                        connection.Close();
                        SQLiteConnection.ClearAllPools();
                    }
                }
            }

        }
        /// <summary>
        /// Like the type lookup, a miss yields an empty MsgStyleEntity rather than null.
        /// </summary>
        public MsgStyleEntity GetMsgStyleById(int id)
        {
            MsgStyleEntity msgStyle = GetMsgStyleByIdFromSqlLite(id);
            return msgStyle;

        }
        public MsgStyleEntity GetMsgStyleByIdFromSqlLite(int id)
        {
            log.Debug("Begin GetMsgStyleByIdFromSqlLite with id:" + id);
            MsgStyleEntity msgStyle = null;
            using (SQLiteConnection connection = new SQLiteConnection(connStrSqllite))
            {
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }
                try
                {
                    SQLiteCommand command = connection.CreateCommand();
                    string str = "select id, name, style, typeid,sendertype from msgStyleTable where id = " + id;
                    command.CommandText = str;
                    SQLiteDataReader dr = command.ExecuteReader();
                    msgStyle = new MsgStyleEntity();
                    while(dr.Read()) 
                    {
                        msgStyle.Id = int.Parse(dr["id"].ToString());
                        if (!dr.IsDBNull(0))
                        {
                            msgStyle.Name = dr["name"].ToString();
                        }
                        msgStyle.Style = dr["style"].ToString();
                        msgStyle.TypeId = int.Parse(dr["typeid"].ToString());
                        // A NULL typeid or sendertype makes Parse throw, and the catch wraps it.
                        msgStyle.SenderType = byte.Parse(dr["SenderType"].ToString());
                    }
                    dr.Close();
                    return msgStyle;
                }
                catch (Exception e)
                {
                    connection.Close();
                    SQLiteConnection.ClearAllPools();
                    log.Error(e.Message);
                    throw new ApplicationException(e.Message);
                }
                finally
                {
                    if (connection != null)
                    {
                        connection.Close();
                        SQLiteConnection.ClearAllPools();
                    }
                }
            }

        }
        public MsgStyleEntity GetMsgStyleBySenderType(int typeid, byte sendType)
        {
            MsgStyleEntity msgStyle = GetMsgStyleBySenderTypeFromSqlLite(typeid, sendType);
            return msgStyle;
        }
        /// <summary>
        /// If several styles share the pair, the loop keeps the last row read.
        /// </summary>
        public MsgStyleEntity GetMsgStyleBySenderTypeFromSqlLite(int typeid, byte sendType)
        {
            MsgStyleEntity msgStyle = null;
            using (SQLiteConnection connection = new SQLiteConnection(connStrSqllite))
            {
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }
                try
                {
                    SQLiteCommand command = connection.CreateCommand();
                    // A byte concatenates as its decimal value: typeid 3 and sendType 1 give "...
                    // where typeid = 3 and sendertype = 1".
                    string str = "select id, name, style, parentid from msgStyleTable where typeid = " + typeid + " and sendertype = " + sendType;
                    command.CommandText = str;
                    SQLiteDataReader dr = command.ExecuteReader();
                    msgStyle = new MsgStyleEntity();
                    while (dr.Read())
                    {
                        msgStyle.Id = int.Parse(dr["id"].ToString());
                        if (!dr.IsDBNull(0))
                        {
                            msgStyle.Name = dr["name"].ToString();
                        }
                        msgStyle.Style = dr["style"].ToString();
                        // TypeId and SenderType are copied from the arguments only when a row
                        // matches; on a miss they keep the entity's defaults.
                        msgStyle.TypeId = typeid;
                        msgStyle.SenderType = sendType;
                    }
                    dr.Close();
                    return msgStyle;
                }
                catch (Exception e)
                {
                    connection.Close();
                    SQLiteConnection.ClearAllPools();
                    log.Error(e.Message);
                    throw new ApplicationException(e.Message);
                }
                finally
                {
                    if (connection != null)
                    {
                        connection.Close();
                        SQLiteConnection.ClearAllPools();
                    }
                }
            }
        }
        /// <summary>
        /// Same order as the message save: main file first, then the optional second file. Both
        /// always insert a new style row.
        /// </summary>
        public MsgStyleEntity SaveOrUpdate(MsgStyleEntity msgStyle)
        {
            SaveOrUpdateToSqlLite(msgStyle);
            SaveOrUpdateToSqlLiteForThirdParties(msgStyle);
            
            return msgStyle;
        }
        public MsgStyleEntity SaveOrUpdateToSqlLite(MsgStyleEntity msgStyle)
        {
            SQLiteConnection.ClearAllPools();
            using (SQLiteConnection connection = new SQLiteConnection(connStrSqllite))
            {
                try
                {

                    StringBuilder insertStr = new StringBuilder();
                    insertStr.Append("insert into msgStyleTable(");
                    // id is not supplied, so msgStyle.Id is not written and is not updated
                    // afterward.
                    insertStr.Append("name, style, typeid, sendertype)");
                    insertStr.Append(" values (");
                    insertStr.Append("@name,@style,@typeid,@sendertype)");
                    SQLiteParameter[] parameter = new SQLiteParameter[]
					{
						new SQLiteParameter("@name", msgStyle.Name),
						new SQLiteParameter("@style", msgStyle.Style),
						new SQLiteParameter("@typeid", msgStyle.TypeId),
						new SQLiteParameter("@sendertype", msgStyle.SenderType)
					};
                    SQLiteCommand insertcommand = new SQLiteCommand(insertStr.ToString(), connection);
                    insertcommand.Parameters.AddRange(parameter);
                    //最终调整为using后，显式打开链接
                    if (connection.State != ConnectionState.Open)
                    {
                        connection.Open();
                    }
                    int j = insertcommand.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    connection.Close();
                    SQLiteConnection.ClearAllPools();
                    log.Error(e.Message);
                    throw new ApplicationException(e.Message);
                }
                finally
                {
                    if (connection != null)
                    {
                        connection.Close();
                        SQLiteConnection.ClearAllPools();
                    }
                }
            }
            return msgStyle;
        }
        public MsgStyleEntity SaveOrUpdateToSqlLiteForThirdParties(MsgStyleEntity msgStyle)
        {
            // Without this test, opening the connection would create an empty file lacking
            // msgStyleTable.
            string path = GetInstallPath() + "MsgCenterForThirdPart.db";
            if (!File.Exists(path))
            {
                return msgStyle;
            }
            SQLiteConnection.ClearAllPools();
            using (SQLiteConnection connection = new SQLiteConnection(connStrSqlliteForThirdParties))
            {
                try
                {
                    //写入第三方数据库MsgCenterForThirdPart.db
                    StringBuilder insertStr1 = new StringBuilder();
                    insertStr1.Append("insert into msgStyleTable(");
                    insertStr1.Append("name, style, typeid, sendertype)");
                    insertStr1.Append(" values (");
                    insertStr1.Append("@name,@style,@typeid,@sendertype)");
                    SQLiteParameter[] parameter1 = new SQLiteParameter[]
					{
						new SQLiteParameter("@name", msgStyle.Name),
						new SQLiteParameter("@style", msgStyle.Style),
						new SQLiteParameter("@typeid", msgStyle.TypeId),
						new SQLiteParameter("@sendertype", msgStyle.SenderType)
					};
                    SQLiteCommand insertcommand1 = new SQLiteCommand(insertStr1.ToString(), connection);
                    insertcommand1.Parameters.AddRange(parameter1);
                    if (connection.State != ConnectionState.Open)
                    {
                        connection.Open();
                    }
                    int j = insertcommand1.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    connection.Close();
                    SQLiteConnection.ClearAllPools();
                    log.Error(e.Message);
                    throw new ApplicationException(e.Message);
                }
                finally
                {
                    if (connection != null)
                    {
                        connection.Close();
                        SQLiteConnection.ClearAllPools();
                    }
                }
            }
            return msgStyle;
        }


        /// <summary>
        /// The three log operations always throw NotSupportedException, so log storage must go
        /// through another IMessageDAO implementation.
        /// </summary>
        public void Save(LogEntity logEntity)
        {
            throw new NotSupportedException();
        }

        public IList GetAllLog()
        {
            throw new NotSupportedException();
        }

        public void DeleteLog()
        {
            throw new NotSupportedException();
        }
        #endregion

        /// <summary>
        /// Reads the default value of a key under HKEY_LOCAL_MACHINE and appends the MessageCenter
        /// folder: a value of D:\App gives D:\App\MessageCenter\.
        /// </summary>
        internal static string GetInstallPath()
        {
            try
            {
                RegistryKey objSubKey = Registry.LocalMachine.OpenSubKey("Software\\selsaro\\wf\\v8.700\\install\\CurrentInstPath");
                // A key with no default value returns null, and null plus the suffix gives just
                // "\MessageCenter\". A non-string value makes the cast throw InvalidCastException,
                // which this catch does not handle.
                string path = (string)objSubKey.GetValue("");
                path += "\\MessageCenter\\";
                return path;
            }
            catch (NullReferenceException)
            {
                // Reached when the key is absent: OpenSubKey then returns null, so the GetValue
                // call throws NullReferenceException.
                log.Error("系统中没有安装U8!");
                throw new ApplicationException("系统中没有安装U8!");
            }
        }
    }
}
