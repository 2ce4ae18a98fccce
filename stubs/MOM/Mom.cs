// Stand-in for the MOM (message-oriented middleware) client assemblies (SelsaRo.AIF.MOM.*), which are not
// available here. There is no middleware server: a plain stand-in keeps the integration catalog (entity tags,
// application types, message types, application tags with their protocol, subscriptions) in the table
// MOM_Catalog (sql/UFDATA.sql) of the database it is given. A MOM server reached by name (SOAP) is looked up in
// the program's appSettings: key "MOMServer.<name>" holds its catalog's connection string; a name without one
// does not answer. Only what the workflow admin calls.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Text;
using System.Windows.Forms;
using SelsaRo.AIF.MOM.BusinessEntityTreeView;
using SelsaRo.AIF.MOM.Common;
using SelsaRo.AIF.MOM.MOMIntegrationPortal;
using SelsaRo.AIF.MOM.MOMIntegrationPortal.API;
using SelsaRo.AIF.MOM.MOMProtocol;

namespace SelsaRo.AIF.MOM.Common
{
    public enum CommunicationType { Remoting = 0, Soap = 1 }
}

namespace SelsaRo.AIF.MOM.MOMProtocol
{
    /// <summary>One setting of a protocol (URL, proxy, credentials...).</summary>
    public class ProtocolParameter
    {
        public ProtocolParameter(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public string Value { get; set; }
        public string Description { get; set; }
        public bool Display { get; set; }
    }
}

namespace SelsaRo.AIF.MOM.BusinessEntityTreeView
{
    /// <summary>An integration point of the catalog: an application tag with its entity tag, application type
    /// and message type.</summary>
    public class BusinessEntity
    {
        public string EntityTag { get; set; }
        public string AppType { get; set; }
        public string MsgType { get; set; }
        public string AppTag { get; set; }
        public string Name { get; set; }
    }
}

namespace SelsaRo.AIF.MOM.MOMIntegrationPortal
{
    /// <summary>A connection to a MOM server's catalog.</summary>
    public interface IMOMIntegrationPortalForClient
    {
        void Open();
        void Close();
        bool IsOpen { get; }
        /// <summary>The catalog rows: ID, Kind, Code, Name, ParentID.</summary>
        IList<object[]> ReadCatalog();
    }

    /// <summary>The catalog table and its rows.</summary>
    internal class Catalog
    {
        readonly string connectionString;

        public Catalog(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
                throw new InvalidOperationException("No MOM database connection.");
            this.connectionString = connectionString;
        }

        SqlConnection Connect()
        {
            var cn = new SqlConnection(connectionString);
            cn.Open();
            return cn;
        }

        public int Find(string kind, string code, int parent)
        {
            using (var cn = Connect())
            using (var cmd = new SqlCommand("select ID from MOM_Catalog where Kind=@kind and Code=@code and ParentID=@parent", cn))
            {
                cmd.Parameters.AddWithValue("@kind", kind);
                cmd.Parameters.AddWithValue("@code", code ?? "");
                cmd.Parameters.AddWithValue("@parent", parent);
                object v = cmd.ExecuteScalar();
                return v == null || v == DBNull.Value ? -1 : Convert.ToInt32(v);
            }
        }

        /// <summary>Adds a row (or rewrites the one of the same kind, code and parent) and gives its id.</summary>
        public int Register(string kind, string code, string name, int parent, string detail)
        {
            int id = Find(kind, code, parent);
            using (var cn = Connect())
            {
                if (id < 0)
                {
                    object max = new SqlCommand("select max(ID) from MOM_Catalog", cn).ExecuteScalar();
                    id = (max == null || max == DBNull.Value ? 0 : Convert.ToInt32(max)) + 1;
                }
                else
                {
                    var del = new SqlCommand("delete from MOM_Catalog where ID=@id", cn);
                    del.Parameters.AddWithValue("@id", id);
                    del.ExecuteNonQuery();
                }
                var ins = new SqlCommand("insert into MOM_Catalog (ID,Kind,Code,Name,ParentID,Detail) values (@id,@kind,@code,@name,@parent,@detail)", cn);
                ins.Parameters.AddWithValue("@id", id);
                ins.Parameters.AddWithValue("@kind", kind);
                ins.Parameters.AddWithValue("@code", code ?? "");
                ins.Parameters.AddWithValue("@name", name ?? "");
                ins.Parameters.AddWithValue("@parent", parent);
                ins.Parameters.AddWithValue("@detail", detail ?? "");
                ins.ExecuteNonQuery();
            }
            return id;
        }

        public bool Remove(int id)
        {
            if (id < 0) return false;
            using (var cn = Connect())
            {
                var del = new SqlCommand("delete from MOM_Catalog where ID=@id or ParentID=@id", cn);
                del.Parameters.AddWithValue("@id", id);
                return del.ExecuteNonQuery() > 0;
            }
        }

        /// <summary>The id of an application type under its entity tag, or -1.</summary>
        public int AppTypeId(string entityTag, string appType)
        {
            int tag = Find("EntityTag", entityTag, 0);
            return tag < 0 ? -1 : Find("AppType", appType, tag);
        }

        public IList<object[]> Rows()
        {
            var rows = new List<object[]>();
            using (var cn = Connect())
            using (var r = new SqlCommand("select ID,Kind,Code,Name,ParentID from MOM_Catalog order by ID", cn).ExecuteReader())
                while (r.Read())
                    rows.Add(new object[] { Convert.ToInt32(r.GetValue(0)), r.GetValue(1).ToString(), r.GetValue(2).ToString(), r.GetValue(3).ToString(), Convert.ToInt32(r.GetValue(4)) });
            return rows;
        }
    }

    internal class DatabasePortal : IMOMIntegrationPortalForClient
    {
        readonly string connectionString;
        readonly string unreachable;

        public DatabasePortal(string connectionString, string unreachable)
        {
            this.connectionString = connectionString;
            this.unreachable = unreachable;
        }

        public bool IsOpen { get; private set; }

        public void Open()
        {
            if (unreachable != null) throw new InvalidOperationException(unreachable);
            new Catalog(connectionString).Rows();
            IsOpen = true;
        }

        public void Close()
        {
            IsOpen = false;
        }

        public IList<object[]> ReadCatalog()
        {
            if (!IsOpen) throw new InvalidOperationException("The MOM portal is not open.");
            return new Catalog(connectionString).Rows();
        }
    }
}

namespace SelsaRo.AIF.MOM.MOMIntegrationPortal.Proxy
{
    public static class MOMIPProxyFactory
    {
        /// <summary>A portal on the catalog of this database.</summary>
        public static IMOMIntegrationPortalForClient CreateMOMPortal(string connectionString)
        {
            return new DatabasePortal(connectionString, null);
        }

        /// <summary>A portal on the MOM server of this name (see the top of this file).</summary>
        public static IMOMIntegrationPortalForClient CreateMOMPortal(string serverName, CommunicationType type)
        {
            string cs = ConfigurationManager.AppSettings["MOMServer." + (serverName ?? "").Trim()];
            return new DatabasePortal(cs, string.IsNullOrEmpty(cs) ? "The MOM server " + serverName + " does not answer." : null);
        }
    }
}

namespace SelsaRo.AIF.MOM.MOMIntegrationPortal.API
{
    /// <summary>The address of a MOM server's service endpoint.</summary>
    public class ServiceEndpointConfiguration
    {
        public ServiceEndpointConfiguration(string serverName)
        {
            ServerName = serverName;
        }

        public string ServerName { get; private set; }
    }

    /// <summary>How an application tag is reached: a protocol and its parameters, some in groups.</summary>
    public class ProtocolConfiguration
    {
        readonly List<KeyValuePair<string, ProtocolParameter>> parameters = new List<KeyValuePair<string, ProtocolParameter>>();

        public ProtocolConfiguration(string protocol)
        {
            Protocol = protocol;
        }

        public string Protocol { get; private set; }

        public void AddProtocolParameter(ProtocolParameter parameter)
        {
            AddProtocolParameter(parameter, "");
        }

        public void AddProtocolParameter(ProtocolParameter parameter, string group)
        {
            parameters.Add(new KeyValuePair<string, ProtocolParameter>(group ?? "", parameter));
        }

        /// <summary>The configuration as XML, as the catalog keeps it.</summary>
        public string ToXml()
        {
            var sb = new StringBuilder();
            sb.Append("<Protocol Name=\"").Append(System.Security.SecurityElement.Escape(Protocol)).Append("\">");
            foreach (var p in parameters)
                sb.AppendFormat("<Parameter Group=\"{0}\" Name=\"{1}\" Value=\"{2}\" />", System.Security.SecurityElement.Escape(p.Key),
                    System.Security.SecurityElement.Escape(p.Value.Name), System.Security.SecurityElement.Escape(p.Value.Value ?? ""));
            return sb.Append("</Protocol>").ToString();
        }
    }

    /// <summary>Registers and removes the catalog entries of an application on a MOM server.
    /// Each Register gives the entry's id (above 0), or -1 with the reason in the out string.</summary>
    public class IntegrationCatalogDefinition
    {
        public IntegrationCatalogDefinition(string serverName)
        {
        }

        public string MOMDBConStr { get; set; }

        int Register(string kind, string code, string name, int parent, string detail, out string error)
        {
            error = "";
            try
            {
                return new Catalog(MOMDBConStr).Register(kind, code, name, parent, detail);
            }
            catch (Exception e)
            {
                error = e.Message;
                return -1;
            }
        }

        public int RegisterEntityTag(string code, string name, string description, out string error)
        {
            return Register("EntityTag", code, name, 0, description, out error);
        }

        public int RegisterApplictionType(string code, string name, string description, int entityTagId, out string error)
        {
            if (entityTagId <= 0) { error = "No entity tag."; return -1; }
            return Register("AppType", code, name, entityTagId, description, out error);
        }

        public int RegisterMessageType(string code, string name, string containerUrl, string description, int appTypeId, string schema, out string error)
        {
            if (appTypeId <= 0) { error = "No application type."; return -1; }
            return Register("MsgType", code, name, appTypeId, containerUrl, out error);
        }

        public int RegisterAppTag(string code, string name, ProtocolConfiguration address, string description, int appTypeId, int[] messageTypeIds, out string error)
        {
            if (appTypeId <= 0) { error = "No application type."; return -1; }
            string detail = (address == null ? "" : address.ToXml()) + "<MessageTypes>" + string.Join(",", Array.ConvertAll(messageTypeIds ?? new int[0], i => i.ToString())) + "</MessageTypes>";
            return Register("AppTag", code, name, appTypeId, detail, out error);
        }

        bool Unregister(string entityTag, string appType, string kind, string code, out string error)
        {
            error = "";
            try
            {
                var c = new Catalog(MOMDBConStr);
                int type = c.AppTypeId(entityTag, appType);
                return type > 0 && c.Remove(c.Find(kind, code, type));
            }
            catch (Exception e)
            {
                error = e.Message;
                return false;
            }
        }

        public bool UnRegisterAppTag(string entityTag, string appType, string appTag, out string error)
        {
            return Unregister(entityTag, appType, "AppTag", appTag, out error);
        }

        public bool UnRegisterMsgType(string entityTag, string appType, string msgType, out string error)
        {
            return Unregister(entityTag, appType, "MsgType", msgType, out error);
        }
    }

    /// <summary>One end of a subscription: an application tag of the catalog.</summary>
    public class IntegrationEntity
    {
        public string EntityTag { get; set; }
        public string AppType { get; set; }
        public string MsgType { get; set; }
        public string AppTag { get; set; }

        internal string Key { get { return EntityTag + "|" + AppType + "|" + MsgType + "|" + AppTag; } }
    }

    /// <summary>Subscribes one application tag to the messages of another.</summary>
    public class SubscriptionRegister
    {
        public SubscriptionRegister(string serverName)
        {
        }

        public string MOMDBConStr { get; set; }

        /// <summary>The subscription's id; null when either end is not in the catalog.</summary>
        public string Subscibe(IntegrationEntity publisher, IntegrationEntity subscriber, string filter, string description)
        {
            var c = new Catalog(MOMDBConStr);
            foreach (var e in new[] { publisher, subscriber })
            {
                int type = c.AppTypeId(e.EntityTag, e.AppType);
                if (type < 0 || c.Find("AppTag", e.AppTag, type) < 0) return null;
            }
            int id = c.Register("Subscription", publisher.Key + ">" + subscriber.Key, description, 0, filter);
            return id.ToString();
        }
    }
}

namespace SelsaRo.AIF.MOM.ServiceDirectoryReferences
{
    /// <summary>Finds integration points in a MOM catalog.</summary>
    public class ServiceDirectory
    {
        readonly string connectionString;

        public ServiceDirectory(string connectionString, bool local)
        {
            this.connectionString = connectionString;
        }

        /// <summary>The application tag of the catalog with these codes, or null.</summary>
        public BusinessEntity SelectIntegrationPoint(string entityTag, string appType, string msgType, string appTag)
        {
            var c = new Catalog(connectionString);
            int type = c.AppTypeId(entityTag, appType);
            if (type < 0 || c.Find("AppTag", appTag, type) < 0) return null;
            return new BusinessEntity { EntityTag = entityTag, AppType = appType, MsgType = msgType, AppTag = appTag, Name = appTag };
        }
    }

    /// <summary>A tree of a MOM catalog: entity tags, their application types, and under these the message
    /// types and application tags.</summary>
    public class BusinessEntityTreeViewControl : UserControl
    {
        readonly TreeView tree = new TreeView();
        bool loaded;

        public BusinessEntityTreeViewControl()
        {
            tree.Dock = DockStyle.Fill;
            tree.KeyUp += (s, e) => OnKeyUp(e);
            Controls.Add(tree);
        }

        public IMOMIntegrationPortalForClient MOMPortal { get; set; }

        /// <summary>The integration point picked in the tree, if any.</summary>
        public BusinessEntity BusEntity { get; set; }

        /// <summary>Fills the tree from the portal's catalog.</summary>
        public void Init()
        {
            loaded = false;
            tree.Nodes.Clear();
            if (MOMPortal == null) return;
            var nodes = new Dictionary<int, TreeNode>();
            var rows = MOMPortal.ReadCatalog();
            foreach (object[] row in rows)
                nodes[(int)row[0]] = new TreeNode(string.IsNullOrEmpty((string)row[3]) ? (string)row[2] : row[3] + " (" + row[2] + ")") { Tag = row[1] };
            foreach (object[] row in rows)
            {
                if ((string)row[1] == "Subscription") continue;
                TreeNode parent;
                if (nodes.TryGetValue((int)row[4], out parent)) parent.Nodes.Add(nodes[(int)row[0]]);
                else tree.Nodes.Add(nodes[(int)row[0]]);
            }
            tree.ExpandAll();
            loaded = true;
        }

        /// <summary>True when the tree was filled from an open portal.</summary>
        public bool CheckStatus()
        {
            return loaded && MOMPortal != null && MOMPortal.IsOpen;
        }
    }
}
