/*
 * Keeps the e-mail address and text used for orders, plus a second address and text, in the
 * settings store of the base class, each under a key equal to its property name. LoadC4Settings
 * fills all four from an XML reader.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
// using ZenlaNia.Garvetro.ProjectFiles; (a namespace that nothing defines; nothing of it is used here)

namespace ZenlaNia.Garvetro.Settings
{
    public class OrderSettings : GarvetroSettingsBase
    {
        #region Fields

        string _otherEMailText = string.Empty;

        #endregion

        #region Construct

        internal OrderSettings(GarvetroSettingsProvider provider) : base(provider) { }

        #endregion

        #region Properties

        /// <summary>
        /// The address is cleaned with the Path set of illegal characters before it is stored, so
        /// the getter returns the cleaned value.
        /// </summary>
        [DataMember]
        public string EMailAddress { get { return GetValue<string>(false, "EMailAddress"); } set { value = StringUtility.Clean(value, IllegalCharacters.Path); SetValue(value, "EMailAddress"); } }

        /// <summary>
        /// The text is cleaned through the Clean overload taking false before it is stored.
        /// </summary>
        [DataMember]
        public string EMailText { get { return GetValue<string>(false, "EMailText"); } set { SetValue(StringUtility.Clean(value, false), "EMailText"); } }

        [DataMember]
        public string OtherEMailAddress { get { return GetValue<string>(false, "OtherEMailAddress"); } set { value = StringUtility.Clean(value, IllegalCharacters.Path); SetValue(value, "OtherEMailAddress"); } }

        [DataMember]
        public string OtherEMailText { get { return GetValue<string>(false, "OtherEMailText"); } set { SetValue(StringUtility.Clean(value, false), "OtherEMailText"); } }

        #endregion

        #region private methods

        /// <summary>
        /// Reads to the end of the reader and assigns matched elements through the property
        /// setters, so loaded values are cleaned the same way; names must match exactly, and other
        /// elements are ignored.
        /// </summary>
        internal void LoadC4Settings(XmlReader r, Version version)
        {
            while (r.Read())
            {
                // Only element nodes are examined; text, end tags and other nodes are passed over.
                if (r.NodeType != XmlNodeType.Element)
                    continue;

                switch (r.Name)
                {
                    case "EMailAddress":
                        this.EMailAddress = r.ReadElementContentAsString();
                        break;
                    case "EMailText":
                        this.EMailText = r.ReadElementContentAsString();
                        break;
                    case "OtherEMailAddress":
                        this.OtherEMailAddress = r.ReadElementContentAsString();
                        break;
                    case "OtherEMailText":
                        this.OtherEMailText = r.ReadElementContentAsString();
                        break;
                    default:
                        break;
                }
            }
        }

        #endregion
    }
}
