/*
 * Wraps an address string from a project as a resolved Uri, a classification
 * (ElectronicAddressInfo) and an attachment type, and derives display labels from them. The public
 * constructor cleans the address and classifies it through EvaluateAddress, which resolves
 * relative addresses against the project. The internal constructor takes a given classification
 * and builds the Uri for it, falling back to NotAnUri when that fails. Instances sort by
 * classification and then by address, ignoring case. The label methods map the classification, and
 * for file addresses the drive type, to resource strings.
 */
using System;
using System.IO;
using Gibraltar.Agent;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Citations;
using ZenlaNia.Resources;

namespace ZenlaNia.Garvetro
{
    public class ElectronicAddressUri : IComparable<ElectronicAddressUri>
    {
        internal ElectronicAddressUri(Project project, string address, ElectronicAddressInfo addressInfo, AttachmentType attachmentType = AttachmentType.Default)
        {
            // The properties are assigned before the try block, so they keep their values even if
            // building the Uri fails.
            Project = project;
            Address = address;
            AddressInfo = addressInfo;
            AttachmentType = attachmentType;
            try
            {
                switch (addressInfo)
                {
                    case ElectronicAddressInfo.AbsoluteFileUri:
                        AbsoluteUri = new Uri(address);
                        break;
                    case ElectronicAddressInfo.Attachment:
                        // Cover attachments resolve under the Covers folder and all others under
                        // the Attachments folder. For example, "a.pdf" becomes the Attachments
                        // folder path joined with "a.pdf".
                        var attachmentPath = (AttachmentType == AttachmentType.Cover) ? Path.Combine(Project.Addresses.GetFolderPath(GarvetroFolder.Covers), address) : Path.Combine(Project.Addresses.GetFolderPath(GarvetroFolder.Attachments), address);
                        AbsoluteUri = new Uri(attachmentPath);
                        break;
                    case ElectronicAddressInfo.RemoteUri:
                        // The RemoteUri hint is checked again: an address that cannot be parsed
                        // becomes NotAnUri, and a file URI becomes AbsoluteFileUri.
                        AbsoluteUri = UriUtility.CreateUri(address, true);
                        if (AbsoluteUri == null)
                        {
                            AddressInfo = ElectronicAddressInfo.NotAnUri;
                        }
                        else
                        {
                            if (AbsoluteUri.IsFile)
                                AddressInfo = ElectronicAddressInfo.AbsoluteFileUri;
                        }
                        break;
                    case ElectronicAddressInfo.RelativeFileUri:
                        // Without an attachments base URI a relative address cannot be resolved,
                        // so it becomes NotAnUri and AbsoluteUri stays null.
                        if (Project.Addresses.AttachmentsUri == null)
                            AddressInfo = ElectronicAddressInfo.NotAnUri;
                        else
                            AbsoluteUri = new Uri(Project.Addresses.AttachmentsUri, address);
                        break;
                }
            }
            catch
            {
                // Any exception while building the Uri, such as a malformed absolute address,
                // reclassifies the address. AbsoluteUri keeps whatever was assigned before the
                // failure.
                this.AddressInfo = ElectronicAddressInfo.NotAnUri;
            }
        }

        /// <summary>
        /// AttachmentType is not set here, so it keeps the enum's zero value.
        /// </summary>
        public ElectronicAddressUri(Project project, string address)
        {
            if (project == null) throw new ArgumentNullException("project");

            this.Project = project;
            // Cleaning happens before storage, so Address and comparisons use the cleaned text.
            address = StringUtility.Clean(address);
            this.Address = address;

            ElectronicAddressInfo addressInfo;
            this.AbsoluteUri = EvaluateAddress(project, address, out addressInfo);
            this.AddressInfo = addressInfo;
        }


        /// <summary>
        /// Null when the address is Empty, cannot be parsed, or cannot be resolved.
        /// </summary>
        public Uri AbsoluteUri { get; private set; }
        public string Address { get; private set; }
        public ElectronicAddressInfo AddressInfo { get; private set; }
        public AttachmentType AttachmentType { get; private set; }
        public Project Project { get; private set; }
        
        public int CompareTo(ElectronicAddressUri other)
        {
            // A null other sorts before any instance.
            if (other == null) return 1;
            // Orders by the enum's underlying values first, then by a culture-aware,
            // case-insensitive address comparison. So "A.pdf" and "a.pdf" compare equal within the
            // same classification.
            var result = AddressInfo.CompareTo(other.AddressInfo);
            if (result == 0)
                result = StringComparer.CurrentCultureIgnoreCase.Compare(Address, other.Address);

            return result;
        }

        public static Uri EvaluateAddress(Project project, string address, out ElectronicAddressInfo addressInfo)
        {
            // Null or empty addresses are classified Empty with a null Uri. Other strings are
            // parsed with CreateUri(address, false), and the overload below turns a null result
            // into NotAnUri.
            if (String.IsNullOrEmpty(address))
            {
                addressInfo = ElectronicAddressInfo.Empty;
                return null;
            }
            else
                return EvaluateAddress(project, UriUtility.CreateUri(address, false), out addressInfo);
        }
        
        /// <summary>       
        /// <exception cref="ArgumentNullException">The given project is null.</exception>
        /// </summary>
        public static Uri EvaluateAddress(Project project, Uri absoluteOrRelativeUri, out ElectronicAddressInfo addressInfo)
        {
            if (absoluteOrRelativeUri == null)
            {
                addressInfo = ElectronicAddressInfo.NotAnUri;
                return null;
            }
            else if (absoluteOrRelativeUri.IsAbsoluteUri)
            {
                if (absoluteOrRelativeUri.IsFile)
                {
                    try
                    {
                        // The FileInfo only probes the local path. If its constructor throws, the
                        // address is reclassified as NotAnUri.
                        var file = new FileInfo(UriUtility.GetLocalPathSafe(absoluteOrRelativeUri));
                        addressInfo = ElectronicAddressInfo.AbsoluteFileUri;
                    }
                    catch (PathTooLongException e)
                    {
                        // Path length failures are logged with the offending path; any other
                        // exception is logged with its message.
                        Log.Warning(e, string.Empty, "Path too long: {0}", absoluteOrRelativeUri.GetLocalPathSafe());
                        addressInfo = ElectronicAddressInfo.NotAnUri;
                    }
                    catch (Exception e)
                    {
                        Log.Warning(e, string.Empty, e.Message);
                        addressInfo = ElectronicAddressInfo.NotAnUri;
                    }
                }
                else
                {
                    // Any absolute URI that is not a file URI counts as remote.
                    addressInfo = ElectronicAddressInfo.RemoteUri;
                }
                // Absolute URIs are returned even when the file probe failed and the
                // classification is NotAnUri.
                return absoluteOrRelativeUri;
            }
            else
            {
                // The project is needed and checked only for relative URIs; absolute ones accept a
                // null project.
                if (project == null) throw new ArgumentNullException("project");

                // Both resolving a relative URI and classifying it are left to the project's
                // address settings.
                return project.Addresses.GetAbsoluteUri(absoluteOrRelativeUri, out addressInfo);
            }           
        }

        public string GetDomainName()
        {
            // Only remote addresses give a host name; every other classification gives an empty
            // string.
            if (AddressInfo == ElectronicAddressInfo.RemoteUri)
                return AbsoluteUri.Host;
            else
                return String.Empty;
        }

        public string GetLabel()
        {
            switch (AddressInfo)
            {
                // Attachments get their own prefix without any drive check.
                case ElectronicAddressInfo.Attachment:
                    return Strings.ElectronicAddressInfo_Attachments_LocationPrefix;

                case ElectronicAddressInfo.Empty:
                    return Strings.ElectronicAddressInfo_Empty_LocationPrefix;

                case ElectronicAddressInfo.RemoteUri:
                    return Strings.ElectronicAddressInfo_Remote_LocationPrefix;

                case ElectronicAddressInfo.AbsoluteFileUri:
                case ElectronicAddressInfo.RelativeFileUri:
                    try
                    {
                        // File addresses are labeled by the drive type of their local path, so a
                        // file on a network drive gets the LAN prefix.
                        switch (Path2.GetDriveType(AbsoluteUri.GetLocalPathSafe()))
                        {
                            case DriveType.CDRom:
                                return Strings.ElectronicAddressInfo_CDRom_LocationPrefix;

                            case DriveType.Fixed:
                                return Strings.ElectronicAddressInfo_Local_LocationPrefix;

                            case DriveType.Network:
                                return Strings.ElectronicAddressInfo_Lan_LocationPrefix;

                            case DriveType.Ram:
                                return Strings.ElectronicAddressInfo_Ram_LocationPrefix;

                            case DriveType.Removable:
                                return Strings.ElectronicAddressInfo_Removable_LocationPrefix;

                            default:
                                return Strings.ElectronicAddressInfo_UnknownDriveType_LocationPrefix;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception while finding the drive type is logged and gives the
                        // unknown-drive prefix.
                        Log.Warning(ex, string.Empty, ex.Message);
                        return Strings.ElectronicAddressInfo_UnknownDriveType_LocationPrefix;
                    }

                default:
                    // NotAnUri and any other classification get the not-a-URI prefix.
                    return Strings.ElectronicAddressInfo_NotAnUri_LocationPrefix;
            }
        }

        /// <summary>
        /// Uses the same mapping as GetLabel, but returns a row label whose long or short form is
        /// chosen by longVersion.
        /// </summary>
        public string GetGroupByRowLabel(bool longVersion = false)
        {
            switch (AddressInfo)
            {
                case ElectronicAddressInfo.Attachment:
                    return (longVersion ? Strings.ElectronicAddressInfo_Attachments_LocationLabel : Strings.ElectronicAddressInfo_Attachments_LocationLabel_short);

                case ElectronicAddressInfo.Empty:
                    return (longVersion ? Strings.ElectronicAddressInfo_Empty_LocationLabel_short : Strings.ElectronicAddressInfo_Empty_LocationLabel_short);

                case ElectronicAddressInfo.RemoteUri:
                    return (longVersion ? Strings.ElectronicAddressInfo_Remote_LocationLabel : Strings.ElectronicAddressInfo_Remote_LocationLabel_short);

                case ElectronicAddressInfo.AbsoluteFileUri:
                case ElectronicAddressInfo.RelativeFileUri:
                    try
                    {
                        switch (Path2.GetDriveType(AbsoluteUri.GetLocalPathSafe()))
                        {
                            case DriveType.CDRom:
                                return (longVersion ? Strings.ElectronicAddressInfo_CDRom_LocationLabel : Strings.ElectronicAddressInfo_CDRom_LocationLabel_short);

                            case DriveType.Fixed:
                                return (longVersion ? Strings.ElectronicAddressInfo_Local_LocationLabel : Strings.ElectronicAddressInfo_Local_LocationLabel_short);

                            case DriveType.Network:
                                return (longVersion ? Strings.ElectronicAddressInfo_Lan_LocationLabel : Strings.ElectronicAddressInfo_Lan_LocationLabel_short);

                            case DriveType.Ram:
                                return (longVersion ? Strings.ElectronicAddressInfo_Ram_LocationLabel : Strings.ElectronicAddressInfo_Ram_LocationLabel_short);

                            case DriveType.Removable:
                                return (longVersion ? Strings.ElectronicAddressInfo_Removable_LocationLabel : Strings.ElectronicAddressInfo_Removable_LocationLabel_short);

                            default:
                                return (longVersion ? Strings.ElectronicAddressInfo_UnknownDriveType_LocationLabel : Strings.ElectronicAddressInfo_UnknownDriveType_LocationLabel_short);
                        }
                    }
                    catch (Exception ex)
                    {
                        // As in GetLabel, a failure while finding the drive type falls back to the
                        // unknown-drive label.
                        Log.Warning(ex, string.Empty, ex.Message);
                        return (longVersion ? Strings.ElectronicAddressInfo_UnknownDriveType_LocationLabel : Strings.ElectronicAddressInfo_UnknownDriveType_LocationLabel_short);
                    }

                default:
                    // NotAnUri and any classification not handled above get the not-a-URI label.
                    return (longVersion ? Strings.ElectronicAddressInfo_NotAnUri_LocationLabel : Strings.ElectronicAddressInfo_NotAnUri_LocationLabel_short);
            }
        }
    }
}
