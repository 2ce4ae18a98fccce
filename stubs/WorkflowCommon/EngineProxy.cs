// Stand-in for the workflow engine's client (UFIDA.U8.Workflow.Common: EngineProxy, ServiceStatus,
// DBServerInfo, WorkflowDBServerProxy), which is not available here. There is no engine service: a plain
// stand-in keeps the engine's state in the workflow tables of the signed-in account, where the admin reads it
// back. Table_EngineParam rows (cParamID, cParamName, cParamType 2, cParamValue):
//   MOMServer                 the default MOM server (cParamName MOMServer, as the admin reads it)
//   EngineStatus_<engine>     Started or Stopped
//   EngineWFServer_<engine>   the workflow database server the engine is linked to
// An engine answers when it is registered in wf_engine (inuse null or 1) or is the sign-in's application
// server (where this stand-in "runs"). A process instance is the WF_ActiveFlow row of its PIID; its Instance
// column holds the instance as XML (UTF-8, raw or compressed by the WFNativeLib stand-in):
//   <Process State="0">
//     <Variable Name="amount" Type="System.Decimal" Value="12" />
//     <Activity ID="a1" Name="Submit" State="2" />            (an Activity holding Activity elements is structured)
//     <Step ID="a1" />                                        (the path run so far, in order)
//   </Process>
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml;
using SelsaRo.U8.Framework.Login.UI;
using UFIDA.U8.Workflow.Engine.Common.Definition;
using UFIDA.U8.Workflow.Engine.Implement;

namespace UFIDA.U8.Workflow.Common
{
    public enum ServiceStatus { Stopped = 0, Started = 1 }

    /// <summary>The database server an engine works on.</summary>
    [Serializable]
    public class DBServerInfo
    {
        public string ServerName { get; set; }
        public string LoginInUserID { get; set; }
        public string Password { get; set; }
    }

    /// <summary>Reads and writes the engine parameters of a workflow database.</summary>
    internal static class EngineParams
    {
        /// <summary>A SqlClient connection string from an OLE DB one (the provider part dropped).</summary>
        public static string SqlConnectionString(string connectionString)
        {
            var b = new DbConnectionStringBuilder();
            b.ConnectionString = connectionString ?? "";
            b.Remove("provider");
            return b.ConnectionString;
        }

        public static string Get(string connectionString, string id)
        {
            using (var cn = new SqlConnection(connectionString))
            using (var cmd = new SqlCommand("select cParamValue from Table_EngineParam where cParamID=@id", cn))
            {
                cmd.Parameters.AddWithValue("@id", id);
                cn.Open();
                object v = cmd.ExecuteScalar();
                return v == null || v == DBNull.Value ? "" : v.ToString();
            }
        }

        public static void Set(string connectionString, string id, string name, string value)
        {
            using (var cn = new SqlConnection(connectionString))
            {
                cn.Open();
                var del = new SqlCommand("delete from Table_EngineParam where cParamID=@id", cn);
                del.Parameters.AddWithValue("@id", id);
                del.ExecuteNonQuery();
                var ins = new SqlCommand("insert into Table_EngineParam (cParamID,cParamName,cParamType,cParamValue) values (@id,@name,2,@value)", cn);
                ins.Parameters.AddWithValue("@id", id);
                ins.Parameters.AddWithValue("@name", name);
                ins.Parameters.AddWithValue("@value", value ?? "");
                ins.ExecuteNonQuery();
            }
        }
    }

    /// <summary>A session with a workflow engine.</summary>
    public class EngineProxy
    {
        readonly string connectionString;
        readonly string serverName;

        EngineProxy(string connectionString, string serverName)
        {
            this.connectionString = connectionString;
            this.serverName = serverName;
        }

        /// <summary>Opens a session with the named engine for the signed-in user; null (with the reason in
        /// errorMessage) when not signed in or when no such engine answers.</summary>
        public static object LoginIn(clsLogin login, string serverName, ref string errorMessage)
        {
            var ud = login == null ? null : login.GetLoginInfo();
            if (ud == null)
            {
                errorMessage = "Not signed in.";
                return null;
            }
            if (string.IsNullOrEmpty(serverName))
            {
                errorMessage = "No engine name.";
                return null;
            }
            try
            {
                string cs = EngineParams.SqlConnectionString(ud.ConnString);
                if (!string.Equals(serverName, ud.AppServer, StringComparison.OrdinalIgnoreCase))
                {
                    using (var cn = new SqlConnection(cs))
                    using (var cmd = new SqlCommand("select count(*) from wf_engine where servername=@name and (inuse is null or inuse=1)", cn))
                    {
                        cmd.Parameters.AddWithValue("@name", serverName);
                        cn.Open();
                        if (Convert.ToInt32(cmd.ExecuteScalar()) == 0)
                        {
                            errorMessage = "The engine " + serverName + " does not answer.";
                            return null;
                        }
                    }
                }
                return new EngineProxy(cs, serverName);
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                return null;
            }
        }

        public ServiceStatus GetStatus()
        {
            return EngineParams.Get(connectionString, "EngineStatus_" + serverName) == "Started" ? ServiceStatus.Started : ServiceStatus.Stopped;
        }

        public bool EngineStart(ref string errorMessage)
        {
            return SetStatus("Started", ref errorMessage);
        }

        public bool EngineStop(ref string errorMessage)
        {
            return SetStatus("Stopped", ref errorMessage);
        }

        bool SetStatus(string status, ref string errorMessage)
        {
            try
            {
                EngineParams.Set(connectionString, "EngineStatus_" + serverName, "EngineStatus", status);
                return true;
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                return false;
            }
        }

        /// <summary>The MOM server the engine talks to: the default one of its workflow database.</summary>
        public string GetMOMServer()
        {
            return EngineParams.Get(connectionString, "MOMServer");
        }

        /// <summary>Links the engine to a workflow database server (an empty name unlinks it).</summary>
        public bool SetEngineeLinkWFServer(DBServerInfo info)
        {
            try
            {
                EngineParams.Set(connectionString, "EngineWFServer_" + serverName, "EngineWFServer", info == null ? "" : info.ServerName);
                return true;
            }
            catch (SqlException)
            {
                return false;
            }
        }

        /// <summary>The process instance of this PIID, or null when there is none.</summary>
        public object GetProcessByID(string piid)
        {
            using (var cn = new SqlConnection(connectionString))
            using (var cmd = new SqlCommand("select PDID,FlagCode,Instance from WF_ActiveFlow where PIID=@piid", cn))
            {
                cmd.Parameters.AddWithValue("@piid", piid ?? "");
                cn.Open();
                using (var r = cmd.ExecuteReader())
                {
                    if (!r.Read()) return null;
                    var p = new Process { ID = piid, PDID = r.IsDBNull(0) ? "" : r.GetValue(0).ToString() };
                    p.State = r.IsDBNull(1) ? 0 : Convert.ToInt32(r.GetValue(1));
                    if (!r.IsDBNull(2))
                        ReadInstance(p, Unpack((byte[])r.GetValue(2)));
                    return p;
                }
            }
        }

        /// <summary>The instance bytes, inflated when they are a zlib stream (as the WFNativeLib stand-in compresses).</summary>
        static byte[] Unpack(byte[] data)
        {
            if (data.Length < 6 || (data[0] & 0x0F) != 8 || ((data[0] << 8) | data[1]) % 31 != 0)
                return data;
            using (var z = new DeflateStream(new MemoryStream(data, 2, data.Length - 2), CompressionMode.Decompress))
            using (var result = new MemoryStream())
            {
                z.CopyTo(result);
                return result.ToArray();
            }
        }

        static void ReadInstance(Process p, byte[] xml)
        {
            if (xml.Length == 0) return;
            var doc = new XmlDocument();
            doc.LoadXml(Encoding.UTF8.GetString(xml).TrimStart('\uFEFF'));
            XmlElement root = doc.DocumentElement;
            int state;
            if (int.TryParse(root.GetAttribute("State"), out state)) p.State = state;
            var variables = new System.Collections.Generic.List<IVariable>();
            foreach (XmlElement v in root.SelectNodes("Variable"))
            {
                Type t = Type.GetType(v.GetAttribute("Type")) ?? typeof(string);
                object value = v.GetAttribute("Value");
                try { value = Convert.ChangeType(value, t, System.Globalization.CultureInfo.InvariantCulture); }
                catch (Exception) { }
                variables.Add(new Variable(v.GetAttribute("Name"), new VariableType(t), value));
            }
            p.Variables = variables.ToArray();
            ReadActivities(root, p.Sequence);
            foreach (XmlElement s in root.SelectNodes("Step"))
                p.ExecutionMap.Add(s.GetAttribute("ID"));
        }

        static void ReadActivities(XmlElement parent, StructureActivity into)
        {
            foreach (XmlElement a in parent.SelectNodes("Activity"))
            {
                Activity act;
                if (a.SelectSingleNode("Activity") != null)
                {
                    var s = new StructureActivity();
                    ReadActivities(a, s);
                    act = s;
                }
                else
                    act = new BasicActivity();
                act.ID = a.GetAttribute("ID");
                act.Name = a.GetAttribute("Name");
                int state;
                int.TryParse(a.GetAttribute("State"), out state);
                act.State = state;
                into.Activities.Add(act);
            }
        }

        /// <summary>Suspends an instance (WF_ActiveFlow.StatusCode 1).</summary>
        public bool ProcessInstancePause(string piid)
        {
            return Execute("update WF_ActiveFlow set StatusCode=1 where PIID=@piid", piid);
        }

        /// <summary>Resumes a suspended instance (WF_ActiveFlow.StatusCode 0).</summary>
        public bool ProcessInstanceResume(string piid)
        {
            return Execute("update WF_ActiveFlow set StatusCode=0 where PIID=@piid", piid);
        }

        /// <summary>Terminates an instance (WF_ActiveFlow.FlagCode 2).</summary>
        public bool ProcessInstanceStop(string piid)
        {
            return Execute("update WF_ActiveFlow set FlagCode=2 where PIID=@piid", piid);
        }

        /// <summary>Removes an instance.</summary>
        public bool KillProcessInstance(string piid)
        {
            return Execute("delete from WF_ActiveFlow where PIID=@piid", piid);
        }

        bool Execute(string sql, string piid)
        {
            using (var cn = new SqlConnection(connectionString))
            using (var cmd = new SqlCommand(sql, cn))
            {
                cmd.Parameters.AddWithValue("@piid", piid ?? "");
                cn.Open();
                return cmd.ExecuteNonQuery() > 0;
            }
        }
    }

    /// <summary>A session with the workflow database server: its default MOM server and engine.</summary>
    public class WorkflowDBServerProxy
    {
        readonly string connectionString;

        WorkflowDBServerProxy(string connectionString)
        {
            this.connectionString = connectionString;
        }

        /// <summary>Connects to the workflow database; null (with the reason in errorMessage) when it cannot.</summary>
        public static WorkflowDBServerProxy Login(string connectionString, ref string errorMessage)
        {
            try
            {
                string cs = EngineParams.SqlConnectionString(connectionString);
                using (var cn = new SqlConnection(cs))
                    cn.Open();
                return new WorkflowDBServerProxy(cs);
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                return null;
            }
        }

        /// <summary>The default MOM server, "" when none is set; a failure is told through errorMessage.</summary>
        public string GetDefaultMOMServerName(ref string errorMessage)
        {
            try
            {
                return EngineParams.Get(connectionString, "MOMServer");
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                return "";
            }
        }

        public bool SetDefaultMOMServerName(string name)
        {
            EngineParams.Set(connectionString, "MOMServer", "MOMServer", name);
            return true;
        }

        /// <summary>The engine registered in the workflow database (the first in use), "" when none is.</summary>
        public string GetEngineServerName(ref string errorMessage)
        {
            try
            {
                using (var cn = new SqlConnection(connectionString))
                using (var cmd = new SqlCommand("select servername from wf_engine where inuse is null or inuse=1 order by servername", cn))
                {
                    cn.Open();
                    object v = cmd.ExecuteScalar();
                    return v == null || v == DBNull.Value ? "" : v.ToString();
                }
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                return "";
            }
        }
    }
}
