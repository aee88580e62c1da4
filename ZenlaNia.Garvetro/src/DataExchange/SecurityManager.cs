/*
 * Turns on unsafe HTTP header parsing for the process by reflecting into a non-public settings
 * type of the System.Net configuration assembly and setting its private useUnsafeHeaderParsing
 * field to true. The outcome is cached in a static nullable, so the reflection runs at most once.
 * A missing type, section or field, or any exception, yields false, which is cached as well and
 * never retried.
 */
using System;
using System.Net.Configuration;
using System.Reflection;
using Gibraltar.Agent;

namespace ZenlaNia.Garvetro.DataExchange
{
    internal class SecurityManager
    {
        #region Fields

        /// <summary>
        /// Null until the first call; afterwards holds that call's outcome, which every later call
        /// returns.
        /// </summary>
        static bool? _allowUnsafeHeaderParsing;

        #endregion

        #region Methods

        internal static bool AllowUnsafeHeaderParsing()
        {
            if (_allowUnsafeHeaderParsing.HasValue)
            {
                return _allowUnsafeHeaderParsing.Value;
            }

            try
            {
                Assembly assembly = Assembly.GetAssembly(typeof(SettingsSection));
                if (assembly != null)
                {
                    Type settingsSectionType = assembly.GetType("System.Net.Configuration.SettingsSectionInternal");
                    if (settingsSectionType != null)
                    {
                        // Section is a non-public static property, so it is read with no target
                        // and no arguments; its instance is the object whose field gets changed.
                        object section = settingsSectionType.InvokeMember("Section", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.GetProperty, null, null, new object[0]);
                        if (section != null)
                        {
                            FieldInfo field = settingsSectionType.GetField("useUnsafeHeaderParsing", BindingFlags.Instance | BindingFlags.NonPublic);
                            if (field != null)
                            {
                                field.SetValue(section, true);
                                _allowUnsafeHeaderParsing = true;
                                return _allowUnsafeHeaderParsing.Value;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warning(ex, string.Empty, ex.Message);
            }

            // Every path that did not set the field ends here.
            _allowUnsafeHeaderParsing = false;
            return _allowUnsafeHeaderParsing.Value;
        }

        #endregion
    }
}
