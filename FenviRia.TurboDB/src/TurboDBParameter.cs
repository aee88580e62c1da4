/*
 * Represents a named command parameter as a thin wrapper that keeps every property in a private
 * TurboDBParameterImpl, with constructors mirroring the implementation's overloads. For the forms
 * designer, the nested type converter turns a parameter into an InstanceDescriptor for the
 * ten-argument constructor. Designer-generated code can then recreate the parameter with all of
 * its settings in one call. Clone builds a new parameter from the same ten property values through
 * that constructor, giving the copy its own implementation.
 */
#region using directives
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Globalization;
#endregion

namespace FenviRia.TurboDB
{
    /// <summary>
    /// The converter named here is the nested TdbParameterConverter below.
    /// </summary>
    [TypeConverter(typeof(TurboDBParameter.TdbParameterConverter))]
    [LicenseProvider(typeof(TurboDBLicenseProvider))]
    public sealed class TurboDBParameter : MarshalByRefObject, IDbDataParameter, ICloneable
    {
        /// <summary>
        /// Set once by whichever constructor runs; every property reads and writes through it.
        /// </summary>
        private TurboDBParameterImpl implementation;

        [Category("Data")]
        public DbType DbType
        {
            get
            {
                return this.implementation.DbType;
            }
            set
            {
                this.implementation.DbType = value;
            }
        }

        [Category("Data")]
        public ParameterDirection Direction
        {
            get
            {
                return this.implementation.Direction;
            }
            set
            {
                this.implementation.Direction = value;
            }
        }

        /// <summary>
        /// The wrapper has no setter; among the constructors shown, the ten-argument one is the one
        /// that passes a nullable flag.
        /// </summary>
        [Category("Data")]
        public bool IsNullable
        {
            get
            {
                return this.implementation.IsNullable;
            }
        }

        [Category("Misc")]
        public string ParameterName
        {
            get
            {
                return this.implementation.ParameterName;
            }
            set
            {
                this.implementation.ParameterName = value;
            }
        }

        [Category("Data")]
        public string SourceColumn
        {
            get
            {
                return this.implementation.SourceColumn;
            }
            set
            {
                this.implementation.SourceColumn = value;
            }
        }

        [Category("Data")]
        public DataRowVersion SourceVersion
        {
            get
            {
                return this.implementation.SourceVersion;
            }
            set
            {
                this.implementation.SourceVersion = value;
            }
        }

        /// <summary>
        /// StringConverter makes the property grid edit Value as text, so a value entered there is
        /// stored as a string.
        /// </summary>
        [Category("Data")]
        [TypeConverter(typeof(StringConverter))]
        public object Value
        {
            get
            {
                return this.implementation.Value;
            }
            set
            {
                this.implementation.Value = value;
            }
        }

        /// <summary>
        /// Passes current values in the ten-argument constructor's order; changing that signature
        /// means changing this call and the converter's type list together.
        /// </summary>
        public object Clone()
        {
            return new TurboDBParameter(this.ParameterName, this.TurboDBType, this.Size,
                                        this.Direction, this.IsNullable, this.Precision,
                                        this.Scale, this.SourceColumn, this.SourceVersion,
                                        this.Value);
        }

        public override string ToString()
        {
            return this.implementation.ToString();
        }

        public TurboDBParameter()
        {
            this.implementation = new TurboDBParameterImpl();
        }

        public TurboDBParameter(object value)
        {
            this.implementation = new TurboDBParameterImpl(value);
        }

        public TurboDBParameter(string parameterName, object value)
        {
            this.implementation = new TurboDBParameterImpl(parameterName, value);
        }

        public TurboDBParameter(string parameterName, TurboDBType dbType)
        {
            this.implementation = new TurboDBParameterImpl(parameterName, dbType);
        }

        public TurboDBParameter(string parameterName, TurboDBType dbType, int size)
        {
            this.implementation = new TurboDBParameterImpl(parameterName, dbType, size);
        }

        public TurboDBParameter(string parameterName, TurboDBType dbType, int size,
                                string sourceColumn)
        {
            this.implementation = new TurboDBParameterImpl(parameterName, dbType, size,
                                                           sourceColumn);
        }

        /// <summary>
        /// Full constructor; Clone and the designer converter both depend on its exact parameter
        /// list and order.
        /// </summary>
        public TurboDBParameter(string parameterName, TurboDBType dbType, int size,
                                System.Data.ParameterDirection direction,
                                bool isNullable, byte precision, byte scale,
                                string sourceColumn, DataRowVersion sourceVersion,
                                object value)
        {
            this.implementation = new TurboDBParameterImpl(parameterName, dbType, size,
                                                           direction, isNullable,
                                                           precision, scale, sourceColumn,
                                                           sourceVersion, value);
        }

        /// <summary>
        /// Hidden from the property grid, yet still carried through the full constructor when
        /// serialized.
        /// </summary>
        [Browsable(false)]
        [Category("Data")]
        public byte Precision
        {
            get
            {
                return this.implementation.Precision;
            }
            set
            {
                this.implementation.Precision = value;
            }
        }

        [Category("Data")]
        public byte Scale
        {
            get
            {
                return this.implementation.Scale;
            }
            set
            {
                this.implementation.Scale = value;
            }
        }

        [Category("Data")]
        public int Size
        {
            get
            {
                return this.implementation.Size;
            }
            set
            {
                this.implementation.Size = value;
            }
        }

        [Category("Data")]
        public TurboDBType TurboDBType
        {
            get
            {
                return this.implementation.TurboDBType;
            }
            set
            {
                this.implementation.TurboDBType = value;
            }
        }

        public string GetValueAsString()
        {
            return this.implementation.GetValueAsString();
        }

        /// <summary>
        /// Internal; both results come back through out parameters, computed by the implementation.
        /// </summary>
        internal void GetValueAsParamString(out string paramValue, out int paramLength)
        {
            this.implementation.GetValueAsParamString(out paramValue, out paramLength);
        }

        /// <summary>
        /// Lets the designer serialize a parameter as a single constructor call instead of separate
        /// property assignments.
        /// </summary>
        internal class TdbParameterConverter : TypeConverter
        {

            public override bool CanConvertTo(ITypeDescriptorContext context,
                                              Type destinationType)
            {
                // Claiming InstanceDescriptor makes the designer request it; every other target
                // type falls back to the base TypeConverter.
                if (destinationType == typeof(InstanceDescriptor))
                {
                    return true;
                }
                else
                {
                    return base.CanConvertTo(context, destinationType);
                }
            }

            public override object ConvertTo(ITypeDescriptorContext context,
                                             CultureInfo culture, object value,
                                             Type destinationType)
            {
                if (destinationType == typeof(InstanceDescriptor))
                {
                    // Must list the ten-argument constructor's parameter types exactly and in
                    // order, or GetConstructor finds no match.
                    System.Type[] types = {typeof(string), typeof(TurboDBType), typeof(int),
                                              typeof(ParameterDirection), typeof(bool),
                                              typeof(byte), typeof(byte), typeof(string),
                                              typeof(DataRowVersion), typeof(object)};
                    System.Reflection.ConstructorInfo info =
                        typeof(TurboDBParameter).GetConstructor(types);
                    // The value must be a TurboDBParameter; any other object makes this cast throw
                    // InvalidCastException.
                    TurboDBParameter param = (TurboDBParameter)value;
                    // Arguments follow the same order as the types array above.
                    object[] arguments = new object[]{param.ParameterName,
                                                      param.TurboDBType,
                                                      param.Size,
                                                      param.Direction,
                                                      param.IsNullable,
                                                      param.Precision,
                                                      param.Scale,
                                                      param.SourceColumn,
                                                      param.SourceVersion,
                                                      param.Value};
                    return new InstanceDescriptor(info, arguments);
                }
                else
                {
                    return base.ConvertTo(context, culture, value, destinationType);
                }
            }

        }

        internal TurboDBParameterImpl Implementation
        {
            get
            {
                return this.implementation;
            }
        }

    }
}
