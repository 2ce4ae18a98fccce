/*
 * Tests the access repair tool by calling Form1's click handlers, and the SQLite copy through
 * FileManageAccessSync, on files built from the schema script beside the test assembly plus rows
 * inserted per test. Each test reads the tables back as strings such as "1:a.txt" and compares
 * whole tables at once. Only J5 changes the install-path registry key, and it puts back the
 * earlier value afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FileManageAccessRepairTool;
using FileManageAccessRepairToolToSqllite;
using Microsoft.Win32;
using Xunit;

namespace FileManageAccessRepair.Tests
{
    // The repair tool through Form1's click handlers, the SQLite copy through SyncAllTableInfos, on .mdb/.db files made from
    // the shipped schema (the .mdb files are SQLite files read through the OleDb stand-in).
    [Collection("registry")]
    public class FileManageAccessRepairTests : IDisposable
    {
        /// <summary>
        /// J5 points this key at the test's install folder so that SyncAllTableInfos finds the
        /// files there; the earlier value is saved and restored.
        /// </summary>
        const string KeyPath = @"SOFTWARE\Selsaro\WF\V8.700\Install\CurrentInstPath";
        /// <summary>
        /// Gives each main row as "id:FileName" in id order, so one array compares the whole table.
        /// </summary>
        const string Main = "select id || ':' || FileName from MainFileInfoTable order by id";
        /// <summary>
        /// Gives each sub row as its five columns joined by ':'; ordering by id and then Year keeps
        /// the order fixed when one id has several years.
        /// </summary>
        const string Sub = "select id || ':' || [database] || ':' || Account || ':' || [Year] || ':' || isRefed from SubFileTable order by id, [Year]";
        /// <summary>
        /// A fresh folder for each test instance, deleted with everything in it by Dispose.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "fmrepair-" + Guid.NewGuid().ToString("N"));

        public FileManageAccessRepairTests() => Directory.CreateDirectory(root);

        public void Dispose() => Directory.Delete(root, true);

        /// <summary>
        /// Builds a database at a path under root from the schema script, followed by any extra
        /// statements; with the default empty rows the tables start empty.
        /// </summary>
        string Db(string name, string rows = "")
        {
            string path = Path.Combine(root, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string schema = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UfFileManager.sql"));
            // The schema and the inserts run as one command text, so the tables exist before the
            // rows go in.
            Exec(path, schema + rows);
            return path;
        }

        static void Exec(string path, string sql)
        {
            using (var c = new SQLiteConnection("Data Source=" + path))
            {
                c.Open();
                using (var cmd = c.CreateCommand()) { cmd.CommandText = sql; cmd.ExecuteNonQuery(); }
            }
        }

        /// <summary>
        /// Reads only the first column of each result row, which the Main and Sub queries build as
        /// one joined string.
        /// </summary>
        static string[] Rows(string path, string sql)
        {
            var rows = new List<string>();
            using (var c = new SQLiteConnection("Data Source=" + path))
            {
                c.Open();
                using (var cmd = c.CreateCommand())
                {
                    cmd.CommandText = sql;
                    using (var r = cmd.ExecuteReader()) while (r.Read()) rows.Add(r[0].ToString());
                }
            }
            return rows.ToArray();
        }

        /// <summary>
        /// Writes a text file under root, making its folders first; used for the files the tool
        /// registers.
        /// </summary>
        string Put(string name, string text)
        {
            string path = Path.Combine(root, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        // Sets the form's text boxes, runs a button's click handler and closes the message box that
        // ends it (a timer on the dialog's own message loop); returns the texts of the dialogs closed.
        static List<string> Click(string handler, params (string box, string text)[] boxes)
        {
            var closed = new List<string>();
            using (var form = new Form1())
            using (var timer = new Timer { Interval = 50 })
            {
                foreach (var (box, text) in boxes)
                    ((TextBox)typeof(Form1).GetField(box, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Text = text;
                timer.Tick += (s, e) =>
                {
                    // Every open form except Form1 is a dialog the handler opened; ToArray copies
                    // the list first because closing a dialog changes OpenForms.
                    foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f != form).ToArray())
                    {
                        // Joins the dialog's control texts, its title and the message box text
                        // from the private msgbox_text field, which is null when the type has no
                        // such field.
                        closed.Add(string.Join("|", dialog.Controls.Cast<Control>().Select(c => c.Text).Append(dialog.Text)
                            .Append((string)dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(dialog))));
                        dialog.Close();
                    }
                };
                timer.Start();
                // The handler gets a null sender; unwrapping TargetInvocationException lets the
                // handler's own exception fail the test.
                try { typeof(Form1).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty }); }
                catch (TargetInvocationException e) { throw e.InnerException; }
            }
            return closed;
        }

        [Fact]
        public void J2_ImportCopiesOldRowsWithTheirIdsWhereFree()
        {
            string old = Db("old.mdb", "insert into MainFileInfoTable values (1,'a.txt','admin',5,0),(3,'b.txt','admin',6,1),(4,'c.txt','admin',7,0),(6,'d.txt','admin',8,0);"
                + "insert into SubFileTable values (1,'(default)@001','001',2020,1),(3,'(default)@001','001',2020,1),(4,'(default)@001','001',2021,1),(6,'(default)@001','001',2022,1);");
            string neu = Db("new.mdb", "insert into MainFileInfoTable values (1,'a.txt','admin',5,0),(4,'clash.doc','admin',9,0);");

            // Old ids 1, 3, 4 and 6 go into a new file that already holds ids 1 (a.txt) and 4
            // (clash.doc).
            var dialogs = Click("button1_Click", ("oldAccessText", old), ("newAccessText", neu));
            // A second import finds every file by name (c.txt at 5) and adds nothing.
            Click("button1_Click", ("oldAccessText", old), ("newAccessText", neu));

            // c.txt's id 4 is clash.doc's in the new file: c.txt gets a new id and its sub row follows it.
            Assert.Single(dialogs);
            // a.txt is already there under id 1, so it is not added again; b.txt and d.txt keep 3
            // and 6 because those ids are free.
            Assert.Equal(new[] { "1:a.txt", "3:b.txt", "4:clash.doc", "5:c.txt", "6:d.txt" }, Rows(neu, Main));
            // The old sub row of id 4 moves to 5 with c.txt; the rows of 1, 3 and 6 keep their
            // ids.
            Assert.Equal(new[] { "1:(default)@001:001:2020:1", "3:(default)@001:001:2020:1", "5:(default)@001:001:2021:1", "6:(default)@001:001:2022:1" }, Rows(neu, Sub));

            // An old database that isn't there: the message says the copy failed instead of 成功！.
            Assert.Contains("失败", Assert.Single(Click("button1_Click", ("oldAccessText", Path.Combine(root, "missing.mdb")), ("newAccessText", neu))));
        }

        [Fact]
        public void J3_FileImportRegistersTheFolderTopLevelFilesOnce()
        {
            string neu = Db("new.mdb", "insert into MainFileInfoTable values (1,'a.txt','admin',5,0);");
            Put(@"files/a.txt", "old");
            Put(@"files/d.txt", "12345");
            Put(@"files/sub/e.txt", "in a subfolder");

            // Only d.txt is new: a.txt is already registered by name, and sub/e.txt lies in a
            // subfolder.
            var dialogs = Click("buttonFileImport_Click", ("textBoxFileDir", Path.Combine(root, "files")), ("textBoxNew", neu));

            Assert.Single(dialogs);
            Assert.Equal(new[] { "1:a.txt", "2:d.txt" }, Rows(neu, Main));
            // The added row gets the next id (2), owner demo, size 5 (the five bytes of "12345")
            // and status 0.
            Assert.Equal(new[] { "demo:5:0" }, Rows(neu, "select OwnerName || ':' || FileSize || ':' || FileStatus from MainFileInfoTable where id = 2"));
        }

        [Fact]
        public void J4_SyncGivesEveryMainIdWithoutOneASubRow()
        {
            string neu = Db("new.mdb", "insert into MainFileInfoTable values (1,'a.txt','admin',5,0),(2,'b.txt','admin',6,0);"
                + "insert into SubFileTable values (1,'(default)@002','002',2019,1);");

            // Main id 1 already has a sub row (002, 2019); only id 2 gets a new one, made from the
            // text boxes with isRefed 0.
            var dialogs = Click("button2_Click", ("textBoxNew", neu), ("textBoxDATABASE", "(default)@001"), ("textBoxACCOUNT", "001"), ("textBoxYEAR", "2021"));

            Assert.Single(dialogs);
            Assert.Equal(new[] { "1:(default)@002:002:2019:1", "2:(default)@001:001:2021:0" }, Rows(neu, Sub));
        }

        [Fact]
        public void J5_SyncAllCopiesTheAccessTablesAndTheAccessoriesIntoSqlite()
        {
            string dir = Path.Combine(root, "install", "FileManager", "UFFileManagerServices");
            // The Access file the sync reads sits in the install folder's
            // FileManager/UFFileManagerServices, next to the empty .db file it fills and the
            // Accessories folder.
            Db(@"install/FileManager/UFFileManagerServices/UfFileManager.mdb",
                "insert into MainFileInfoTable values (1,'a.txt','admin',5,0),(4,'b.txt','admin',6,0);"
                + "insert into SubFileTable values (1,'(default)@001','001',2020,1),(4,'(default)@001','001',2020,0);");
            string db = Db(@"install/FileManager/UFFileManagerServices/UfFileManager.db");
            Put(@"install/FileManager/UFFileManagerServices/Accessories/a.txt", "a");
            Put(@"install/FileManager/UFFileManagerServices/Accessories/d.txt", "dd");
            Put(@"install/FileManager/UFFileManagerServices/Accessories/sub/e.txt", "e");

            // The key's current value is saved so the finally block can restore it, or remove the
            // key if there was none.
            object saved;
            using (var key = Registry.LocalMachine.OpenSubKey(KeyPath)) saved = key?.GetValue("");
            try
            {
                using (var key = Registry.LocalMachine.CreateSubKey(KeyPath)) key.SetValue("", Path.Combine(root, "install"));
                new FileManageAccessSync().SyncAllTableInfos();
            }
            finally
            {
                if (saved != null) using (var key = Registry.LocalMachine.CreateSubKey(KeyPath)) key.SetValue("", saved);
                else Registry.LocalMachine.DeleteSubKeyTree(KeyPath, false);
            }

            // Both main rows keep their ids; of the accessory files only d.txt is new, taking 5
            // after the highest id 4; sub/e.txt is skipped.
            Assert.Equal(new[] { "1:a.txt", "4:b.txt", "5:d.txt" }, Rows(db, Main));
            // The sub rows are copied unchanged, with their ids and isRefed values.
            Assert.Equal(new[] { "1:(default)@001:001:2020:1", "4:(default)@001:001:2020:0" }, Rows(db, Sub));
        }

        [Fact]
        public void SubRowsFollowTheirFileWhenItsIdIsTakenOrItsNameIsThere()
        {
            string mdb = Db("UfFileManager.mdb", "insert into MainFileInfoTable values (2,'b.txt','admin',6,0),(5,'c.txt','admin',7,0);"
                + "insert into SubFileTable values (2,'(default)@001','001',2020,1),(5,'(default)@001','001',2021,0);");
            string db = Db("UfFileManager.db", "insert into MainFileInfoTable values (2,'other.txt','admin',9,0),(7,'c.txt','admin',7,0);"
                + "insert into SubFileTable values (7,'(default)@001','001',2021,0);");

            // Main rows must be synced first: the sub sync moves each sub row to the id its file
            // ended up with in the .db.
            var sync = new FileManageAccessSync();
            sync.SyncMainFileInfoTable(mdb, db);
            sync.SyncSubFileTable(mdb, db);

            // b.txt's id 2 belongs to other.txt, so b.txt takes 8 (highest id 7 plus one); c.txt
            // is found by name at 7 and is not added again.
            Assert.Equal(new[] { "2:other.txt", "7:c.txt", "8:b.txt" }, Rows(db, Main));
            // b.txt's sub row follows it to 8; c.txt's 2021 row already exists under 7 and is not
            // copied twice.
            Assert.Equal(new[] { "7:(default)@001:001:2021:0", "8:(default)@001:001:2020:1" }, Rows(db, Sub));
        }
    }
}
