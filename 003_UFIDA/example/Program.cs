// Example: the COM caller's part. It creates MessageClient and posts one message down each route:
// client mail (type 1), the internet server's enterprise account (5), public account (4) and push (7),
// the mobile-app plug-in (8) and the server queue (6, saved in MsgCenter.db); then it plays the server's part for
// the queued type 6 message: the senders CreateSenderFormMsg builds for it, then SendMessage.
// Usage: mono MessageClientExample.exe INTERNET_SERVER(host:port) MAIL_TO
// The install path comes from the registry, the mail setup from ufmailForClient.ini, the plug-in's address
// from MA_PUSH_URL, the IM server's from UTUServer in <install>\AppServer\SelsaRo.U8.Framework.Login.BO.config;
// MsgCenter.db is made from sql/MsgCenter.sql when the install has none.
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using UFIDA.U8.Pub.MessageCenter;

class Program
{
    const string Ns = "xmlns='UFIDA.U8.Pub.MessageCenter'";

    static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: MessageClientExample INTERNET_SERVER(host:port) MAIL_TO");
            return 2;
        }
        string server = args[0], mailTo = args[1];
        if (MessageDispatcher.GetU8SetupPath() == "")
        {
            Console.Error.WriteLine("no install path: run bash .ci/set-install-path.sh DIR first");
            return 2;
        }
        string db = Path.Combine(MessageDispatcher.GetU8SetupPath(), "MessageCenter", "MsgCenter.db");
        if (!File.Exists(db))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(db));
            using (var c = new SQLiteConnection("Data Source=" + db))
            {
                c.Open();
                var cmd = c.CreateCommand();
                cmd.CommandText = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sql", "MsgCenter.sql"));
                cmd.ExecuteNonQuery();
            }
        }

        string content = "<Message " + Ns + "><Content>Order 42 is approved.</Content></Message>";
        string attached = "note.txt[" + Convert.ToBase64String(Encoding.UTF8.GetBytes("see the order")) + "]";
        IMessageClient client = new MessageClient();
        Post(client, 1, "client mail", "<MessageHeader " + Ns + "><Receiver><Assigned><Mail>" + mailTo + "</Mail></Assigned></Receiver>"
            + "<Sender>erp@example.com</Sender><SenderType>mail</SenderType><Subject>Order 42</Subject><Attached>" + attached
            + "</Attached></MessageHeader>", content);
        Post(client, 5, "enterprise account", "<MessageHeader " + Ns + "><EISServer>" + server + "</EISServer><account>001</account>"
            + "<FunctionID>SA01</FunctionID></MessageHeader>", "<Message " + Ns + "><Receiver>demo</Receiver><Content>Order 42</Content></Message>");
        Post(client, 4, "public account", "<MessageHeader " + Ns + "><EISServer>" + server + "</EISServer><userid>member7</userid>"
            + "<filter_type>1</filter_type></MessageHeader>", content);
        Post(client, 7, "push", "<MessageHeader " + Ns + "><AppServer>" + server + "</AppServer></MessageHeader>",
            "<Push><EisPushMessage><title>Order 42</title></EisPushMessage></Push>");
        Post(client, 8, "mobile-app plug-in", "<MessageHeader " + Ns + "><Subject>Order 42</Subject></MessageHeader>", content);
        Post(client, 6, "server queue", "<MessageHeader " + Ns + "><Receiver><Assigned><IM>demo</IM></Assigned></Receiver>"
            + "<Sender>demo</Sender><SenderType>IM</SenderType><Subject>Order 42</Subject></MessageHeader>", content);

        MsgEntity queued = new SQLDAOFactory().GetMessageDAO().GetAllMessages().Cast<MsgEntity>().Last(m => m.TypeId == 6);
        foreach (IMessageSender sender in new MessageSenderForClient().CreateSenderFormMsg(queued))
        {
            sender.SendMessage();
            Console.WriteLine("type 6 (server's part): message {0} sent by {1}", queued.Id, sender.GetType().Name);
        }
        return 0;
    }

    static void Post(IMessageClient client, int typeId, string route, string header, string content)
    {
        try
        {
            client.PostMessage(typeId, header, content);
            Console.WriteLine("type {0} ({1}): posted", typeId, route);
        }
        catch (Exception ex)
        {
            Console.WriteLine("type {0} ({1}): {2}", typeId, route, ex.Message);
        }
    }
}
