/*
 * Checks the input rules of the profile dialog FrmAddComplex: the code must be present and unique,
 * the timeout must be in range, some characters are forbidden in the code and password, and a
 * password change is refused under Windows authentication. No focus change happens here, so the
 * tests call the private Validating handlers directly through Ui.Call, with a null sender and a
 * fresh CancelEventArgs. Error marks are read back from the dialog's ErrorProvider. Message boxes
 * are answered in the order Ui.Run queues them.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using SelsaRo.U8.Framework.DataSourceConfig.BO;
using SelsaRo.U8.Framework.DataSourceConfig.UI;
using Xunit;

namespace DataSourceConfig.Tests
{
    public class FrmAddComplexTests : IDisposable
    {
        /// <summary>
        /// A fresh install per test, so profile A in the first test is the only profile stored.
        /// </summary>
        readonly Install install = new Install();

        public void Dispose() { install.Dispose(); }

        static string Error(Form d, string box)
        {
            // GetError returns an empty string when the box has no error, which the timeout test
            // asserts at the end.
            return Ui.Field<ErrorProvider>(d, "errorProvider").GetError(Ui.Field<TextBox>(d, box));
        }

        // A new profile needs a code, and one that no other profile has.
        [Fact]
        public void TheCodeMustBeNonEmptyAndUnique()
        {
            // Profile A is stored before the dialog opens, so entering code A later is a
            // duplicate.
            new ConfigFromXML().SaveConfig2XML(new DataSourceInfo { DataSourceCode = "A", ServerName = "s", ConnectTimeout = 30 });
            var f = new ConnectionProfiles();
            f.Show();
            Ui.Run(() => Ui.Call(f, "MenuCommand", "Add"),
                d =>
                {
                    // A code of a single space counts as empty: submitting shows NullDsiName, the
                    // first queued box.
                    Ui.Fill(d, " ", "srv", "sa", "pw", "30");
                    Ui.Click(d, "cmdSubmit");
                    Ui.Fill(d, "A", null, null, null, null);
                    // Validating with the duplicate code sets the error mark and shows
                    // CodeExisted1, the second queued box.
                    Ui.Call(d, "txtDataSourceCode_Validating", null, new CancelEventArgs());
                    Assert.Equal("U8.AA.AppServerConfig.CodeExisted2", Error(d, "txtDataSourceCode"));
                    // Submitting with the duplicate shows CodeExisted1 again, the third box, and
                    // the dialog stays open.
                    Ui.Click(d, "cmdSubmit");
                    Assert.True(d.Visible);
                    Ui.Fill(d, "", null, null, null, null); // leaving the box checks it again
                    Ui.Click(d, "cmdCancel");
                },
                Ui.Box("U8.AA.AppServerConfig.NullDsiName"),
                Ui.Box("U8.AA.AppServerConfig.CodeExisted1"),
                Ui.Box("U8.AA.AppServerConfig.CodeExisted1"));
            // Cancelling saved nothing: there is still one profile, and its server is still s.
            Assert.Single(new ConfigFromXML().GetConfigFromXML().Keys);
            Assert.Equal("s", ((DataSourceInfo)new ConfigFromXML().GetConfigFromXML()["A"]).ServerName);
            f.Dispose();
        }

        // The timeout must be a whole number from 0 to 9999; the error mark stays until it is.
        [Fact]
        public void TheTimeoutMustBeAWholeNumberUpTo9999()
        {
            var d = new FrmAddComplex();
            d.Show();
            // Reused after each Fill to run the timeout check without a focus change.
            Action validate = () => Ui.Call(d, "txtTimeOut_Validating", null, new CancelEventArgs());
            // 10000 is one above the largest allowed value.
            Ui.Fill(d, null, null, null, null, "10000");
            Ui.Run(validate, Ui.Box("U8.AA.AppServerConfig.TimeoutTooLarge"));
            Assert.Equal("U8.AA.AppServerConfig.TimeoutTooLarge", Error(d, "txtTimeOut"));
            Ui.Fill(d, null, null, null, null, "abc");
            Ui.Run(validate, Ui.Box("U8.AA.AppServerConfig.InvalidNumeric"));
            Assert.Equal("U8.AA.AppServerConfig.InvalidNumeric", Error(d, "txtTimeOut"));
            Ui.Fill(d, "T", "srv", null, null, null);
            // With code and server filled, submit and set-password each run into the non-numeric
            // timeout and show InvalidNumeric, once for each button.
            Ui.Run(() => { Ui.Click(d, "cmdSubmit"); Ui.Click(d, "btnSetPassword"); },
                Ui.Box("U8.AA.AppServerConfig.InvalidNumeric"), Ui.Box("U8.AA.AppServerConfig.InvalidNumeric"));
            Ui.Fill(d, null, null, null, null, "9999");
            // No handlers are queued here, so any message box would make Ui.Run fail with an
            // unexpected window.
            Ui.Run(validate);
            Assert.Equal("", Error(d, "txtTimeOut"));
            d.Dispose();
        }

        // Codes may not hold *_%'|?<>&#@ and passwords no double quote: the text is cut at such a character.
        [Fact]
        public void ForbiddenCharactersCutTheText()
        {
            var d = new FrmAddComplex();
            d.Show();
            // Setting Text alone makes the boxes cut the text at * and at ", with no typing.
            Ui.Fill(d, "ab*cd", null, null, "pq\"rs", null);
            Assert.Equal("ab", Ui.Field<TextBox>(d, "txtDataSourceCode").Text);
            Assert.Equal("pq", Ui.Field<TextBox>(d, "txtPwd").Text);
            d.Dispose();
        }

        // With Windows authentication there is no SQL password to change: the dialog refuses.
        [Fact]
        public void WindowsAuthenticationRefusesAPasswordChange()
        {
            var d = new FrmAddComplex();
            d.Show();
            Ui.Fill(d, "W", "srv", null, null, null);
            // Windows authentication is selected after the server is filled, so the refusal comes
            // from the authentication mode.
            Ui.Field<RadioButton>(d, "rbWindows").Checked = true;
            Ui.Run(() => Ui.Click(d, "btnSetPassword"), Ui.Box("U8.AA.AppServerConfig.NotAllowedModifyPass"));
            d.Dispose();
        }
    }
}
