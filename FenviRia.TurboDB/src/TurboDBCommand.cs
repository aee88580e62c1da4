/*
 * Exposes a TurboDB command as an IDbCommand component by forwarding every property and execution
 * call to a private TurboDBCommandImpl created in each constructor. Command text and connection
 * are passed through to that object. Parameters live in the implementation's
 * TurboDBParameterCollection, reached through both the typed Parameters property and the
 * IDbCommand interface. The wrapper itself adds designer metadata, casts of IDbCommand values to
 * TurboDB types, and cloning through a copy constructor.
 */
#region using directives
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
#endregion

namespace FenviRia.TurboDB
{
    [ToolboxBitmap(typeof(TurboDBCommand))]
    [DesignTimeVisible(true)]
    [Designer("FenviRia.TurboDB.Design.TurboDBCommandDesigner, FenviRia.TurboDB.Design")]
    public sealed class TurboDBCommand : Component, ICloneable, IDbCommand
    {
        /// <summary>
        /// Created in every constructor and never replaced, so each wrapper owns one
        /// implementation, which Dispose disposes.
        /// </summary>
        private TurboDBCommandImpl implementation;

        public TurboDBCommand()
        {
            this.implementation = new TurboDBCommandImpl();
        }

        public TurboDBCommand(string cmdText)
        {
            this.implementation = new TurboDBCommandImpl(cmdText);
        }

        public TurboDBCommand(string cmdText, TurboDBConnection connection)
        {
            this.implementation = new TurboDBCommandImpl(cmdText, connection);
        }

        /// <summary>
        /// Copy constructor used by Clone; builds a new implementation from the other command's
        /// implementation instead of sharing it.
        /// </summary>
        public TurboDBCommand(TurboDBCommand value)
        {
            this.implementation = new TurboDBCommandImpl(value.implementation);
        }

        /// <summary>
        /// Disposes the implementation before the base component, then suppresses finalisation of
        /// this wrapper.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.implementation != null)
            {
                this.implementation.Dispose();
            }
            base.Dispose(disposing);
            GC.SuppressFinalize(this);
        }

        public object Clone()
        {
            return new TurboDBCommand(this);
        }

        public void Cancel()
        {
            // do nothing
        }

        /// <summary>
        /// The new parameter is not added to Parameters; callers add it themselves.
        /// </summary>
        public IDbDataParameter CreateParameter()
        {
            return new TurboDBParameter();
        }

        public int ExecuteNonQuery()
        {
            return this.implementation.ExecuteNonQuery();
        }

        /// <summary>
        /// Public overloads return the typed TurboDBDataReader; the explicit IDbCommand versions
        /// below return the same reader as IDataReader.
        /// </summary>
        public TurboDBDataReader ExecuteReader()
        {
            return this.implementation.DoExecuteReader(CommandBehavior.Default);
        }

        public TurboDBDataReader ExecuteReader(CommandBehavior behavior)
        {
            return this.implementation.DoExecuteReader(behavior);
        }

        public object ExecuteScalar()
        {
            return this.implementation.ExecuteScalar();
        }

        public void Prepare()
        {
            this.implementation.Prepare();
        }

        [EditorAttribute("FenviRia.TurboDB.Design.TurboDBQueryEditor, FenviRia.TurboDB.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
        [Category("Data")]
        [DefaultValue("")]
        [Description("Table name (CommandType == TableDirect) or SQL statement (CommandType == Text)")]
        public string CommandText
        {
            get
            {
                return this.implementation.CommandText;
            }
            set
            {
                this.implementation.CommandText = value;
            }
        }

        [DefaultValue(30)]
        [Description("No effect with a file-based database")]
        public int CommandTimeout
        {
            get
            {
                return this.implementation.CommandTimeout;
            }
            set
            {
                this.implementation.CommandTimeout = value;
            }
        }

        [Category("Data")]
        [Description("Indicates whether CommandText is just a table name (TableDirect) or a SQL statement (Text). StoredProcedure is not supported.")]
        [DefaultValue(CommandType.Text)]
        public CommandType CommandType
        {
            get
            {
                return this.implementation.CommandType;
            }
            set
            {
                this.implementation.CommandType = value;
            }
        }

        [Category("Behavior")]
        [Description("TurboDBConnection to use for this command")]
        [DefaultValue(null)]
        public IDbConnection Connection
        {
            get
            {
                return this.implementation.Connection;
            }
            set
            {
                // The cast rejects any IDbConnection that is not a TurboDBConnection with
                // InvalidCastException; null passes through.
                this.implementation.Connection = (TurboDBConnection)value;
            }
        }

        /// <summary>
        /// Returns the same collection as the typed Parameters property, seen through the
        /// interface.
        /// </summary>
        IDataParameterCollection IDbCommand.Parameters
        {
            get
            {
                return this.implementation.Parameters;
            }
        }

        public IDbTransaction Transaction
        {
            get
            {
                return this.implementation.Transaction;
            }
            set
            {
                // Same cast rule as Connection: a TurboDBTransaction or null is accepted, anything
                // else throws InvalidCastException.
                this.implementation.Transaction = (TurboDBTransaction)value;
            }
        }

        [Category("Behavior")]
        [DefaultValue(UpdateRowSource.Both)]
        [Description("Gibt an, wie Ergebnisse von Abfragebefehlen auf die aktualisierte Zeile angewendet werden.")]
        public UpdateRowSource UpdatedRowSource
        {
            get
            {
                return this.implementation.UpdatedRowSource;
            }
            set
            {
                this.implementation.UpdatedRowSource = value;
            }
        }

        [Category("Data")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("Liste der Parameter für das Kommando")]
        public TurboDBParameterCollection Parameters
        {
            get
            {
                return this.implementation.Parameters;
            }
        }

        IDataReader IDbCommand.ExecuteReader(CommandBehavior behavior)
        {
            return this.implementation.DoExecuteReader(behavior);
        }

        IDataReader IDbCommand.ExecuteReader()
        {
            return this.implementation.DoExecuteReader(CommandBehavior.Default);
        }

        [Browsable(false)]
        [DefaultValue(false)]
        public bool DesignTimeVisible
        {
            get
            {
                return this.implementation.DesignTimeVisible;
            }
            set
            {
                this.implementation.DesignTimeVisible = value;
            }
        }

        /// <summary>
        /// Lets other classes in the assembly reach the implementation directly, bypassing the
        /// wrapper.
        /// </summary>
        internal TurboDBCommandImpl Implementation
        {
            get
            {
                return this.implementation;
            }
        }

    }
}
