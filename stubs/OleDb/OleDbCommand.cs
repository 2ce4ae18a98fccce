// Stand-in for System.Data.OleDb.OleDbCommand: runs its text on the connection's inner database.
// Positional '?' markers become @p0, @p1... bound from the parameters in the order they were
// added (extra parameters are ignored, as Jet does). For Jet files the Access SQL that SQLite
// lacks is translated first (see JetSql.cs).
using System.Data.Common;
using System.Text;

namespace System.Data.OleDb
{
    public sealed class OleDbCommand : DbCommand
    {
        private readonly OleDbParameterCollection parameters = new OleDbParameterCollection();

        public OleDbCommand() { }

        public OleDbCommand(string cmdText)
        {
            CommandText = cmdText;
        }

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            CommandText = cmdText;
            Connection = connection;
        }

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; } = 30;
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        public new OleDbConnection Connection { get; set; }
        public new OleDbParameterCollection Parameters => parameters;
        protected override DbConnection DbConnection { get => Connection; set => Connection = (OleDbConnection)value; }
        protected override DbParameterCollection DbParameterCollection => parameters;
        protected override DbTransaction DbTransaction { get; set; }

        /// <summary>
        /// Cancel does nothing in this stub; the public OleDbCommand.Cancel asks the provider to
        /// stop the command that is running.
        /// </summary>
        public override void Cancel() { }
        /// <summary>
        /// Prepare does nothing here and does not check the connection; the public
        /// OleDbCommand.Prepare throws InvalidOperationException when the connection is not set or
        /// not open.
        /// </summary>
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() => new OleDbParameter();

        public override int ExecuteNonQuery() => Run(c => c.ExecuteNonQuery());

        public override object ExecuteScalar() => Run(c => OleDbDataReader.FromJet(c.ExecuteScalar(), Connection.IsJet));

        public new OleDbDataReader ExecuteReader() => ExecuteReader(CommandBehavior.Default);

        // The rows are read at once, so the file or server is free for other commands while the
        // caller walks them; CloseConnection closes this command's connection with the reader.
        public new OleDbDataReader ExecuteReader(CommandBehavior behavior)
        {
            return Run(c =>
            {
                using (DbDataReader r = c.ExecuteReader())
                    return new OleDbDataReader(r, Connection.IsJet, (behavior & CommandBehavior.CloseConnection) != 0 ? Connection : null);
            });
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => ExecuteReader(behavior);

        private T Run<T>(Func<DbCommand, T> run)
        {
            if (Connection == null || Connection.State != ConnectionState.Open)
                throw new InvalidOperationException("The command needs an open connection.");
            DbCommand c = Connection.Inner.CreateCommand();
            c.CommandTimeout = CommandTimeout;
            c.CommandType = CommandType;
            c.Transaction = DbTransaction;
            try
            {
                string text = Connection.IsJet ? JetSql.Translate(CommandText, c) : CommandText;
                int markers = 0;
                var sql = new StringBuilder();
                char quote = '\0';
                foreach (char ch in text)
                {
                    if (quote != '\0') { if (ch == quote) quote = '\0'; }
                    else if (ch == '\'' || ch == '"') quote = ch;
                    else if (ch == '[') quote = ']';
                    else if (ch == '?') { sql.Append("@p" + markers++); continue; }
                    sql.Append(ch);
                }
                c.CommandText = sql.ToString();
                if (markers > parameters.Count)
                    throw new OleDbException("No value given for one or more required parameters.");
                bool positional = markers > 0 || Connection.IsJet;
                for (int i = 0; i < (positional ? markers : parameters.Count); i++)
                {
                    DbParameter p = c.CreateParameter();
                    p.ParameterName = positional ? "@p" + i : parameters[i].ParameterName;
                    object value = parameters[i].Value ?? DBNull.Value;
                    p.Value = value is Enum ? Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType())) : value;
                    c.Parameters.Add(p);
                }
                return run(c);
            }
            catch (DbException e) when (!(e is OleDbException))
            {
                throw new OleDbException(e.Message, e);
            }
        }
    }
}
