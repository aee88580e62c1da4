using System;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using System.IO;
using FenviRia.TurboDB;

namespace FenviRia.TurboDB {
  [
  ToolboxItem(false)
  ]
  internal sealed class TurboDBCommandBuilderImpl: IDisposable {
    private TurboDBDataAdapter dataAdapter = null;
    private TurboDBCommand deleteCommand = null;
    private TurboDBCommand insertCommand = null;
    private TurboDBCommand updateCommand = null;

    public TurboDBCommandBuilderImpl() {}
    public TurboDBDataAdapter DataAdapter {
      get { return dataAdapter; }
      // Unhooks the previous adapter first, so it stops raising RowUpdating into this builder.
      // Setting a new adapter rebuilds all three commands at once. This needs the adapter's
      // SelectCommand and Connection.
      set {
        if (dataAdapter != null) {
          UnregisterDataAdapter();
        }
        if (value == null) {
          dataAdapter = null;
        } else {
          RegisterDataAdapter(value);
        }
      }
    }

    internal void RegisterDataAdapter(TurboDBDataAdapter dataAdapter) {
       this.dataAdapter = dataAdapter;
       dataAdapter.RowUpdating += new TurboDBRowUpdatingEventHandler(OnRowUpdating);
       RefreshSchema();
    }
    private void UnregisterDataAdapter() {
      // A new delegate for the same method removes the existing subscription, since delegate
      // equality compares the target and the method.
      dataAdapter.RowUpdating -= new TurboDBRowUpdatingEventHandler(OnRowUpdating);
      deleteCommand = null;
      insertCommand = null;
      updateCommand = null;
    }

    public static void DeriveParameters(TurboDBCommand command) {
    }

    /// <include file='doc\TurboDBCommandBuilder.uex' path='docs/doc[@for="TurboDBCommandBuilder.GetDeleteCommand"]/*' />
    public TurboDBCommand GetDeleteCommand() {
      return deleteCommand;
    }

    /// <include file='doc\TurboDBCommandBuilder.uex' path='docs/doc[@for="TurboDBCommandBuilder.GetInsertCommand"]/*' />
    public TurboDBCommand GetInsertCommand() {
      return insertCommand;
    }

    /// <include file='doc\TurboDBCommandBuilder.uex' path='docs/doc[@for="TurboDBCommandBuilder.GetUpdateCommand"]/*' />
    public TurboDBCommand GetUpdateCommand() {
      return updateCommand;
    }

    private void RetrieveParameterValues(IDbCommand command, DataRow row) {
      foreach(IDbDataParameter dataParam in command.Parameters) {
        dataParam.Value = row[dataParam.SourceColumn, dataParam.SourceVersion];
      }
    }

    /// <summary>
    /// Fills in a command only when the adapter has none for this statement, and loads its
    /// parameter values from the row just before it executes. Other statement types are left alone.
    /// </summary>
    internal void OnRowUpdating(object sender, RowUpdatingEventArgs e) {
      switch(e.StatementType) {
        case StatementType.Delete:
          if (e.Command == null) {
            e.Command = deleteCommand;
            RetrieveParameterValues(e.Command, e.Row);
          }
          break;
        case StatementType.Update:
          if (e.Command == null) {
            e.Command = updateCommand;
            RetrieveParameterValues(e.Command, e.Row);
          }
          break;
        case StatementType.Insert:
          if (e.Command == null) {
            e.Command = insertCommand;
            RetrieveParameterValues(e.Command, e.Row);
          }
          break;
      }
    }

    /// <summary>
    /// Picks the columns that identify a row, in priority order. The first row-version column or
    /// unique column found wins and stops the scan. Otherwise all key columns are joined, e.g. "A,
    /// B". Returns "" when none exist, which RefreshSchema rejects.
    /// </summary>
    private string FindIdFields(DataTable schemaTable) {
      string idField = "";
      int idFieldType = 0;
      foreach(DataRow row in schemaTable.Rows) {
        if ((bool)row["IsRowVersion"]) {
          idFieldType = 3;
          idField = (string)row["ColumnName"];
          break;
        } else if ((bool)row["IsUnique"]) {
          idFieldType = 2;
          idField = (string)row["ColumnName"];
          break;
        } else if ((bool)row["IsKey"]) {
          // Key columns are appended only while no row-version or unique column has been chosen.
          // Both of those branches break the loop anyway.
          if (idFieldType == 0) {
            idFieldType = 1;
            idField = (string)row["ColumnName"];
          } else if (idFieldType == 1) {
            idField += ", " + row["ColumnName"];
          }
        }
      }
      return idField;
    }

    public void RefreshSchema() {
      // The schema is read on a separate connection copied from the select command's connection,
      // so the adapter's own connection is never opened or left in a different state.
      // StealPasswordEvent gives the copy the original's password handling.
      TurboDBConnection connSchema = new TurboDBConnection((TurboDBConnection) dataAdapter.SelectCommand.Connection);
      connSchema.StealPasswordEvent((TurboDBConnection) dataAdapter.SelectCommand.Connection);
      TurboDBCommand selSchema = new TurboDBCommand(dataAdapter.SelectCommand);
      selSchema.Connection = connSchema;
      connSchema.Open();
      IDataReader rdrSchema = selSchema.ExecuteReader();
      DataTable dtSchema = rdrSchema.GetSchemaTable();
      rdrSchema.Close();
      selSchema.Dispose();
      connSchema.Dispose();

      String tableName = "";
      // Every schema row must name the same base table, compared ignoring case. The commands can
      // target only one table, so a join result throws here. Note that an empty schema leaves
      // tableName as "".
      foreach(DataRow r in dtSchema.Rows)
      {
        if (tableName == "")
          tableName = r["BaseTableName"].ToString();
        else if (String.Compare(tableName, r["BaseTableName"].ToString(),true) != 0)
          throw new Exception("Cannot build commands for result set with more than one base table.");
      }
      // Names ending in ".dat" are reduced to the bare file name, e.g. "C:\db\Orders.dat" becomes
      // Orders. Any other name is wrapped in double quotes as an identifier.
      if (String.Compare(System.IO.Path.GetExtension(tableName),".dat",true) != 0)
        tableName = '"'+tableName+'"';
      else
        tableName= System.IO.Path.GetFileNameWithoutExtension(tableName);

      string idField = FindIdFields(dtSchema);
      if (idField == "") {
        throw new Exception("Cannot build commands for table without key information.");
      }

      // DeleteCommand
      if (dataAdapter.DeleteCommand == null) {
        deleteCommand = new TurboDBCommand();
        deleteCommand.Connection = dataAdapter.SelectCommand.Connection;
      } else {
        deleteCommand = dataAdapter.DeleteCommand;
      }
      // An existing adapter command is reused, but its parameters and text are fully replaced. Any
      // hand-written command text is overwritten.
      deleteCommand.Parameters.Clear();
      deleteCommand.CommandText = "DELETE FROM "+tableName+" WHERE ";

      // for each column, add a check for the original value in the where clause, and add a param for it
      foreach (DataRow row in dtSchema.Rows) {
        // Blob, Memo and WideMemo columns are left out of the WHERE match, so changes to them
        // alone are not detected when rows are matched.
        if (((TurboDBType)row["TurboDBType"] != TurboDBType.Blob)&&((TurboDBType)row["TurboDBType"] != TurboDBType.Memo)&&((TurboDBType)row["TurboDBType"] != TurboDBType.WideMemo))
        {
          // Each comparison is "col = :Original_col OR col IS NULL AND :Original_col IS NULL", so
          // a row whose original value was null still matches. A plain "=" against null never
          // matches, and the row would look changed by another user.
          deleteCommand.CommandText += "(" + tableName+"."+row["ColumnName"] + " = :Original_" + row["ColumnName"] + " OR " + tableName+"."+row["ColumnName"] + " IS NULL AND :Original_" + row["ColumnName"] + " IS NULL) AND ";
          TurboDBParameter param = new TurboDBParameter("Original_"+row["ColumnName"],(TurboDBType) row["TurboDBType"]);
          param.Size = (Int32) row["ColumnSize"];
          param.SourceColumn = row["BaseColumnName"].ToString();
          // Delete and the update WHERE clause bind to Original values. Insert and update SET bind
          // to Current values. Both read the row by BaseColumnName.
          param.SourceVersion = System.Data.DataRowVersion.Original;
          deleteCommand.Parameters.Add(param);
        }
      }
      // Drops the trailing " AND " (5 chars) left by the loop. If every column is Blob, Memo or
      // WideMemo, no clause is added and this cuts into "WHERE " itself, leaving "DELETE FROM t
      // W".
      deleteCommand.CommandText = deleteCommand.CommandText.Substring(0, deleteCommand.CommandText.Length - 5);
      DeriveParameters(deleteCommand);

      // InsertCommand
      if (dataAdapter.InsertCommand == null)
      {
        insertCommand = new TurboDBCommand();
        insertCommand.Connection = dataAdapter.SelectCommand.Connection;
      }
      else
      {
        insertCommand = dataAdapter.InsertCommand;
      }
      insertCommand.Parameters.Clear();
      insertCommand.CommandText = "INSERT INTO "+tableName+" (";
      foreach (DataRow row in dtSchema.Rows) {
        // AutoInc columns are skipped in INSERT and in UPDATE SET because the database assigns
        // their values. The column list and VALUES list must skip the same columns so they stay
        // aligned.
        if ((TurboDBType) row["TurboDBType"] != TurboDBType.AutoInc)
          insertCommand.CommandText += tableName+"."+row["ColumnName"].ToString() + ", ";
      }
      // Trims the trailing ", " (2 chars) from the column list. If every column is AutoInc, this
      // instead cuts the " (" and yields malformed SQL.
      insertCommand.CommandText = insertCommand.CommandText.Substring(0, insertCommand.CommandText.Length - 2) + ") VALUES(";
      foreach (DataRow row in dtSchema.Rows)
        if ((TurboDBType) row["TurboDBType"] != TurboDBType.AutoInc) {
        insertCommand.CommandText += ":Current_" + row["ColumnName"].ToString() + ", ";
        TurboDBParameter param = new TurboDBParameter("Current_"+row["ColumnName"].ToString(),(TurboDBType) row["TurboDBType"]);
        param.Size = (Int32) row["ColumnSize"];
        param.SourceColumn = row["BaseColumnName"].ToString();
        param.SourceVersion = System.Data.DataRowVersion.Current;
        insertCommand.Parameters.Add(param);
      }
      insertCommand.CommandText = insertCommand.CommandText.Substring(0, insertCommand.CommandText.Length - 2) + ")";


      // UpdateCommand
      if (dataAdapter.UpdateCommand == null) {
        updateCommand = new TurboDBCommand();
        updateCommand.Connection = dataAdapter.SelectCommand.Connection;
      } else {
        updateCommand = dataAdapter.UpdateCommand;
      }
      updateCommand.Parameters.Clear();
      updateCommand.CommandText = "UPDATE "+tableName+" SET ";
      // for each column, add a spot for the current value in the update clause, and add a param for it
      foreach (DataRow row in dtSchema.Rows) {
        if ((TurboDBType) row["TurboDBType"] != TurboDBType.AutoInc)
        {
          updateCommand.CommandText += tableName+"."+row["ColumnName"].ToString() + " = :Current_" + row["ColumnName"].ToString() + ", ";
          TurboDBParameter param = new TurboDBParameter("Current_"+row["ColumnName"].ToString(),(TurboDBType) row["TurboDBType"]);
          param.Size = (Int32) row["ColumnSize"];
          param.SourceColumn = row["BaseColumnName"].ToString();
          param.SourceVersion = System.Data.DataRowVersion.Current;
          updateCommand.Parameters.Add(param);
        }
      }
      updateCommand.CommandText = updateCommand.CommandText.Substring(0, updateCommand.CommandText.Length - 2)+" WHERE ";
      // for each column, add a check for the original value in the where clause, and add a param for it
      foreach (DataRow row in dtSchema.Rows) {
        if (((TurboDBType)row["TurboDBType"] != TurboDBType.Blob)&&((TurboDBType)row["TurboDBType"] != TurboDBType.Memo)&&((TurboDBType)row["TurboDBType"] != TurboDBType.WideMemo))
        {
          updateCommand.CommandText += "(" + tableName+"."+row["ColumnName"] + " = :Original_" + row["ColumnName"] + " OR " +tableName+"."+row["ColumnName"] + " IS NULL AND :Original_" + row["ColumnName"] + " IS NULL) AND ";
          TurboDBParameter param = new TurboDBParameter("Original_"+row["ColumnName"].ToString(), (TurboDBType)row["TurboDBType"]);
          param.Size = (Int32) row["ColumnSize"];
          param.SourceColumn = row["BaseColumnName"].ToString();
          param.SourceVersion = System.Data.DataRowVersion.Original;
          updateCommand.Parameters.Add(param);
        }
      }
      // Same 5-char trim of the last " AND ". An all-Blob/Memo/WideMemo table leaves no WHERE
      // conditions, so this would cut into " WHERE " instead.
      updateCommand.CommandText = updateCommand.CommandText.Substring(0, updateCommand.CommandText.Length - 5);
    }

    public void Dispose() {
      if (dataAdapter != null) {
        UnregisterDataAdapter();
        dataAdapter = null;
      }
    }
  }
}
