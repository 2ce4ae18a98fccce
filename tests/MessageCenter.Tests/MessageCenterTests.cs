/*
 * Exercises message posting against a shared installation fixture, checking the effects in the
 * install's message table, the third-party database, and the SMTP and HTTP sink folders. Headers
 * and bodies are built as raw XML strings by the static helpers, then posted through MessageClient
 * or MessageSenderForClient, or handed directly to the DAO and IMSender. Each test instance gets
 * its own hex id, which is mixed into subjects, receivers and contents so that queries and sink
 * searches match only that test's rows and captured requests. Some tests set process-wide state:
 * the ambient platform context, the login settings variable and the email registry.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using SelsaRo.U8.Framework.Login.UI;
using SelsaRo.U8.Framework.LoginContext;
using UFIDA.U8.Framework.Lib.Context;
using UFIDA.U8.Pub.MessageCenter;
using Xunit;

namespace MessageCenter.Tests
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel, which matters here because they share
    /// the install's database, its sink folders and the ambient context.
    /// </summary>
    [Collection("install")]
    public class MessageCenterTests
    {
        /// <summary>
        /// The default namespace is put on every header and body root; without it the elements
        /// would be in no namespace.
        /// </summary>
        const string Ns = "xmlns='UFIDA.U8.Pub.MessageCenter'";
        readonly Install install;
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets a new id. The "N" format
        /// gives 32 hex digits with no hyphens, so the id can go straight into XML text, mail
        /// addresses and SQL parameters.
        /// </summary>
        readonly string id = Guid.NewGuid().ToString("N");

        public MessageCenterTests(Install install)
        {
            this.install = install;
        }

        /// <summary>
        /// The inner text is not escaped, so callers pass ready XML fragments. For example,
        /// Header("&lt;Subject&gt;a&lt;/Subject&gt;") gives a MessageHeader root in the namespace
        /// that wraps that Subject element.
        /// </summary>
        static string Header(string inner) => "<MessageHeader " + Ns + ">" + inner + "</MessageHeader>";
        static string Body(string text) => "<Message " + Ns + "><Content>" + text + "</Content></Message>";
        object[][] Saved(string subject) => Install.Execute(install.Db, "select typeid, sendertype, token, attached from messageTable where subject = @p0", subject);

        // MessageClient.PostMessage routes type 1 to the client's mail, the internet types to the internet
        // server (the address from the header or from the sign-in behind the header's token), the rest to the server.
        [Fact]
        public void MessageClientPostsDownEachRoute()
        {
            IMessageClient client = new MessageClient();
            // The mail setting is reset before the first type-1 post, because the asserts below
            // depend on which route the first and the second post take.
            MailSender.SetEmailRegistry("SendMailByNetMessageSenderForClient", "");
            string mailHeader = Header("<Receiver><Assigned><Mail>routed-" + id + "@example.com</Mail></Assigned></Receiver>"
                + "<Sender>erp@example.com</Sender><SenderType>mail</SenderType><Subject>routed</Subject>");
            client.PostMessage(1, mailHeader, Body("first"));  // the first use goes through ufmailForClient
            client.PostMessage(1, mailHeader, Body("second")); // then through SmtpClient
            // The envelope recipient carries this test's id, so only these two mails match.
            string[] mails = Install.Received("SMTP_SINK_DIR", "X-Envelope-To: routed-" + id + "@example.com");
            Assert.Equal(2, mails.Length);
            // Only one of the two routes adds an X-Mailer header, so exactly one of the two
            // captured mails carries it.
            Assert.Single(mails, m => m.Contains("X-Mailer:"));
            // Mail delivered by the client is not kept in messageTable.
            Assert.Empty(Saved("routed"));

            client.PostMessage(5, Header("<EISServer>" + Install.Http + "</EISServer><account>001</account>"),
                "<Message " + Ns + "><Receiver>" + id + "</Receiver><Content>x</Content></Message>");
            // accountID comes from the header's account, and cToUser comes from the body's
            // Receiver.
            Assert.Single(Install.Received("HTTP_SINK_DIR", "\"accountID\":\"001\",\"cToUser\":\"" + id + "\""));
            // No internet server in the header or the sign-in: the caller is told to configure one.
            Assert.Equal("请配置互联网服务器！", Assert.Throws<Exception>(() => client.PostMessage(5, Header("<account>001</account>"), Body("x"))).Message);
            // The internet server down: the standard sender it falls back to reports it too.
            Assert.Equal("Netnotconnect_Client", Assert.Throws<Exception>(() => client.PostMessage(5, Header("<EISServer>127.0.0.1:1</EISServer>"), Body("x"))).Message);
            // Type 4 with an unreachable server fails the same way as type 5. Port 1 on loopback
            // refuses the connection.
            Assert.Equal("Netnotconnect_Client", Assert.Throws<Exception>(() => client.PostMessage(4, Header("<EISServer>127.0.0.1:1</EISServer>"), Body("x"))).Message);

            string settings = Path.Combine(install.Root, "login.xml");
            // The settings file gives the demo user a password and names the HTTP sink as the
            // mobile-web server that the sign-in supplies.
            File.WriteAllText(settings, "<settings><add key='Password.demo' value='pw'/><add key='ServerEx.ServerType_MobileWeb' value='"
                + Install.Http + "'/></settings>");
            Environment.SetEnvironmentVariable("U8LOGIN_SETTINGS", settings);
            // The variable only points at the file; Reload makes the settings read it.
            LoginSettings.Reload();
            var login = new clsLogin();
            Assert.True(login.login("MC", "demo", "pw", "app", "2026-01-05", "srv@001", ""));
            // The header has no EISServer, so the internet server and the account come from the
            // sign-in whose uuid is sent as UserToken.
            client.PostMessage(4, Header("<UserToken>" + login.GetLoginInfo().uuid + "</UserToken><userid>" + id + "</userid>"), Body("x"));
            // The needle ends in a backslash and a quote: the userid appears inside an escaped
            // JSON string in the captured request.
            string posted = Assert.Single(Install.Received("HTTP_SINK_DIR", id + "\\\""));
            Assert.StartsWith("POST /eis/api/msg/PostMessage/?typeId=4", posted);
            // The accountid is the sign-in's data source, not a header value.
            Assert.Contains("\"accountid\":\"srv@001\"", posted);

            client.PostMessage(6, Header("<Receiver><Assigned><IM>demo</IM></Assigned></Receiver><SenderType>IM</SenderType><Subject>"
                + id + "</Subject>"), Body("to the server"));
            // Convert.ToInt64 accepts whatever integer type the database returns for typeid.
            Assert.Equal(6L, Convert.ToInt64(Assert.Single(Saved(id))[0]));
        }

        // MessageSenderForClient.PostMessage by type: 6 to the server's queue, 1 saved when the client can't
        // mail it, 8 to the mobile-app plug-in, 7 pushed to the app server.
        [Fact]
        public void PostMessageQueuesSavesPlugsInAndPushesByType()
        {
            var sender = new MessageSenderForClient();
            // These ambient values are copied into the token column of the queued row.
            UFPlatformContext.Current.Token = "tok-" + id;
            UFPlatformContext.Current.UserData = new UserData { cSubID = "MC", AppServer = "app", DataSource = "srv@001" };
            // The finally block clears the ambient context, so the later posts in this test, and
            // other tests, run without a token.
            try
            {
                Assert.Equal("True", sender.PostMessage(6, Header("<Receiver><Assigned><IM>demo</IM></Assigned></Receiver>"
                    + "<SenderType>IM</SenderType><Subject>" + id + "</Subject>"), Body("queued")));
                object[] row = Assert.Single(Saved(id));
                // The saved sender type is 8 for type 6, the same value the DAO test reads from
                // message type 6.
                Assert.Equal(8L, Convert.ToInt64(row[1]));
                Assert.Contains("<DataSource>srv@001</DataSource><WorkSerial></WorkSerial><UserToken>tok-" + id + "</UserToken>", (string)row[2]);
            }
            finally
            {
                UFPlatformContext.Current.Token = null;
                UFPlatformContext.Current.UserData = null;
            }

            // An empty Receiver gives the client no address. The post returns this exact string,
            // and the message is saved both here and in the third-party database.
            Assert.Equal("Send To Apperver", sender.PostMessage(1, Header("<Receiver/><SenderType>mail</SenderType><Subject>" + id + "-1</Subject>"), Body("no address")));
            Assert.Single(Saved(id + "-1"));
            Assert.Single(Install.Execute(install.ThirdPartyDb, "select id from messageTable where subject = @p0", id + "-1"));

            Assert.Equal("True", sender.PostMessage(8, Header("<Subject>plug-in</Subject>"), Body("plug-in " + id)));
            Assert.StartsWith("POST /ma/push", Assert.Single(Install.Received("HTTP_SINK_DIR", "plug-in " + id)));

            string answer = sender.PostMessage(7, Header("<AppServer>" + Install.Http + "</AppServer>"),
                "<Push><EisPushMessage><id>" + id + "</id></EisPushMessage></Push>");
            // The answer is the app server's response body, which the HTTP sink fills with an
            // errcode field.
            Assert.Contains("errcode", answer);
            // Unlike MessageClient's types 4 and 5, an unreachable app server here is returned as
            // a string, not thrown.
            Assert.Equal("Netnotconnect_Client", sender.PostMessage(7, Header("<AppServer>127.0.0.1:1</AppServer>"), "<Push><EisPushMessage/></Push>"));
            // Only the first push reached the sink. Its body is the inner XML of EisPushMessage,
            // without the Push wrapper.
            Assert.Equal("POST /U8Auditwebsite/mapush.ashx\n<id>" + id + "</id>", Assert.Single(Install.Received("HTTP_SINK_DIR", "<id>" + id)));
        }

        // The server's part for an IM message: CreateSenderFormMsg gives it an IMSender through the shipped IM style,
        // which hands the notice to the IM server of the app server's settings, audit notices as type 602.
        [Fact]
        public void IMSenderSendsToTheConfiguredIMServer()
        {
            // The settings file sits under the install's AppServer folder, and its UTUServer key
            // points at the HTTP sink.
            string config = Path.Combine(install.Dir, "AppServer", "SelsaRo.U8.Framework.Login.BO.config");
            Directory.CreateDirectory(Path.GetDirectoryName(config));
            File.WriteAllText(config, "<configuration><u8appserversettings xmlns='http://www.selsaro.com.cn/U8/Configuration'>"
                + "<add key='UTUServer' value='" + Install.Http + "'/></u8appserversettings></configuration>");
            // The subject contains "]]>" and the IM receiver contains "<", so the asserts below
            // can check how each is escaped. In the arguments, 6 is the type and 8 is the sender
            // type.
            var msg = new MsgEntity(6, "S]]>" + id, "<Message " + Ns + "><Type>Audit</Type><Content>" + id + "</Content></Message>", 0, "demo",
                new ReceiverType { Assigned = new AssignedType { IM = new[] { "a<b" } } }.ToString(), 8, "001", "2026", "", "");
            // For this message the sender list holds exactly one entry, an IMSender.
            IMessageSender sender = Assert.IsType<IMSender>(Assert.Single(new MessageSenderForClient().CreateSenderFormMsg(msg)));
            sender.SendMessage();
            string got = Assert.Single(Install.Received("HTTP_SINK_DIR", "<Content>" + id));
            // An Audit body is sent as MessageType 602.
            Assert.StartsWith("POST /utu/message?UserID=asuser&MessageType=602", got);
            Assert.Contains("<IM>a&lt;b</IM>", got);
            // CDATA cannot hold "]]>", so the subject "S]]>id" is split into "<![CDATA[S]]]]>"
            // followed by "<![CDATA[>id]]>".
            Assert.Contains("<Subject><![CDATA[S]]]]><![CDATA[>" + id + "]]></Subject>", got);

            sender.Message = new MailMsg();
            // An IMSender given a MailMsg refuses to send it.
            Assert.Throws<ApplicationException>(() => sender.SendMessage());
        }

        // The SQLite DAO saves, lists, reads and deletes messages and styles.
        [Fact]
        public void DaoSavesReadsAndDeletesMessagesAndStyles()
        {
            IMessageDAO dao = new SQLDAOFactory().GetMessageDAO();
            // The constructor order, as the read-back below shows, is type, subject, content,
            // style, sender, receiver, sender type, account, year, language and attachments.
            var msg = new MsgEntity(1, id, "<m/>", 3, "demo", "<r/>", 2, "001", "2026", "zh-CN", "a.txt") { UserToken = "tok" };
            // SaveOrUpdate returns the same instance, not a copy.
            Assert.Same(msg, dao.SaveOrUpdate(msg));
            // The new Id is only known after reading back, so the row is found by its unique
            // subject.
            int newId = dao.GetAllMessages().Cast<MsgEntity>().Single(m => m.Subject == id).Id;
            MsgEntity read = dao.GetMessageById(newId);
            Assert.Equal(new object[] { 1, "<m/>", 3, "demo", "<r/>", (byte)2, "zh-CN", "001", "2026", "a.txt", "tok", "Mail" },
                new object[] { read.TypeId, read.Context, read.StyleId, read.Sender, read.Receiver, read.SenderType, read.Lang, read.Account, read.Year, read.Attached, read.UserToken, read.MsgType.Name });
            // Saving a message also writes a row to the third-party database.
            Assert.Single(Install.Execute(install.ThirdPartyDb, "select id from messageTable where subject = @p0", id));

            dao.SaveOrUpdate(new MsgStyleEntity { Name = "s" + id, Style = "<x/>", TypeId = 99, SenderType = 4 });
            MsgStyleEntity style = dao.GetMsgStyleBySenderType(99, 4);
            Assert.Equal("<x/>", style.Style);
            Assert.Equal("s" + id, dao.GetMsgStyleById(style.Id).Name);
            Assert.Equal((byte)8, dao.GetMsgTypeById(6).SenderType);

            dao.Delete(read);
            // A deleted id yields an entity whose Id is 0, not null.
            Assert.Equal(0, dao.GetMessageById(newId).Id);
        }

        // A header against MessageHeader.xsd, or a body against its type's schema, is refused and nothing is
        // saved; the next good message still goes through.
        [Fact]
        public void BadHeaderOrBodyIsRejected()
        {
            var sender = new MessageSenderForClient();
            // A Sender after the Subject breaks the order that the first test's mail header
            // follows.
            Assert.Throws<ApplicationException>(() => sender.PostMessage(6, Header("<Receiver/><Subject>" + id + "</Subject><Sender>x</Sender>"), Body("x")));
            // An element the schema doesn't know.
            Assert.Throws<ApplicationException>(() => sender.PostMessage(6, Header("<Receiver/><Subject>" + id + "</Subject><Where>x</Where>"), Body("x")));
            // The Receiver is missing.
            Assert.Throws<ApplicationException>(() => sender.PostMessage(6, Header("<Subject>" + id + "</Subject>"), Body("x")));
            // The header is valid, but the body has Text instead of Content.
            Assert.Throws<ApplicationException>(() => sender.PostMessage(6, Header("<Receiver/><Subject>" + id + "</Subject>"), "<Message " + Ns + "><Text>x</Text></Message>"));
            // A header past 10 MB (large attachments) skips its own check, not the body's.
            string big = "<Attached>big.bin[" + Convert.ToBase64String(new byte[8 << 20]) + "]</Attached>";
            // 8 << 20 is 8,388,608 bytes, which is 11,184,812 base64 characters. That is past 10
            // MB, so the header check is skipped, but the Text body is still refused.
            Assert.Throws<ApplicationException>(() => sender.PostMessage(6, Header("<Receiver/><Subject>" + id + "</Subject>" + big), "<Message " + Ns + "><Text>x</Text></Message>"));
            // None of the refused posts left a row.
            Assert.Empty(Saved(id));
            Assert.Equal("True", sender.PostMessage(6, Header("<Receiver/><Subject>" + id + "</Subject>"), Body("good")));
            Assert.Single(Saved(id));
        }

        // Attachments ("name[base64]", comma-separated) are decoded into MessageCenter\attach of the install;
        // text files are rewritten as UTF-8 with a byte order mark; entries without content are skipped.
        [Fact]
        public void AttachmentsAreDecodedUnderTheInstallPath()
        {
            // The bytes 0 and 255 show that binary content is written back unchanged.
            byte[] bin = { 0, 1, 2, 255 };
            // The middle entry, "broken", has no bracketed content. The text entry holds a
            // non-ASCII character so the encoding shows.
            string attached = "p" + id + ".bin[" + Convert.ToBase64String(bin) + "],broken,t" + id + ".txt["
                + Convert.ToBase64String(Encoding.UTF8.GetBytes("h\u00e9llo")) + "]";
            new MessageSenderForClient().PostMessage(6, Header("<Receiver/><Subject>" + id + "</Subject><Attached>" + attached + "</Attached>"), Body("x"));
            string folder = Path.Combine(install.Dir, "MessageCenter", "attach");
            Assert.Equal(bin, File.ReadAllBytes(Path.Combine(folder, "p" + id + ".bin")));
            // The text file starts with the three UTF-8 preamble bytes, followed by the original
            // UTF-8 bytes.
            Assert.Equal(new UTF8Encoding(true).GetPreamble().Concat(Encoding.UTF8.GetBytes("h\u00e9llo")), File.ReadAllBytes(Path.Combine(folder, "t" + id + ".txt")));
            // The saved attachment list has two entries, because "broken" is dropped.
            Assert.Equal(2, ((string)Assert.Single(Saved(id))[3]).Split(',').Length);
        }
    }
}
