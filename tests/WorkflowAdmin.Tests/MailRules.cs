using UFIDA.U8.WorkFlow.Admin.Engine;
using UFIDA.U8.Workflow.Admin.UI;
using Xunit;

namespace WorkflowAdmin.Tests
{
    // ReSetResendSetDelayTimeByRules, the background mail service's entry (no caller here): it makes the mail-log
    // tables and their default rules when they are missing.
    [Collection("admin")]
    public class MailRulesTests
    {
        [Fact]
        public void RulesRunMakesTheMailLogTables()
        {
            using (var folder = new MailLogFolder())
            {
                EngineLogBook.SqLiteExecuteNonQuery("drop table SendMailConfig;drop table SendMailUserNotFoundMessageTable");
                new AuditLogList("", "4", 4, "").ReSetResendSetDelayTimeByRules();
                Assert.Equal(1, EngineLogBook.SqLiteExecuteGetID("select count(*) from SendMailConfig", ""));
                Assert.Equal(148, EngineLogBook.SqLiteExecuteGetID("select ishourcount from SendMailConfig", ""));
                Assert.Equal(0, EngineLogBook.SqLiteExecuteGetID("select count(*) from SendMailUserNotFoundMessageTable", ""));
            }
        }
    }
}
