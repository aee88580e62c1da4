using System;
using ZenlaNia.Garvetro;
using ZenlaNia.Resources;


namespace ZenlaNia.Garvetro
{
    /// <summary>
    /// Describes a background task failure by a numeric code plus the exception that caused it.
    /// Label, Message and SeverityLevel are derived from the code on every read, so changing a
    /// code's group changes all three consistently only if each switch is updated.
    /// </summary>
    public class BackgroundTaskErrorInfo
    {
        #region Inner Classes

        /// <summary>
        /// The values are stored as plain ints and show up in HelpUrl and ToString, so renumbering
        /// a member changes the text and link users see for it.
        /// </summary>
        public enum BackgroundTaskErrorCode : int
        {
            /// <summary>
            /// No error
            /// </summary>
            None = 0,
            ///<summary>
            /// The free license limitation exceeded
            ///</summary>
            FreeLicenseLimitationExceeded = 400,
            ///<summary>
            /// The attachment to upload was not found
            ///</summary>
            AttachmentNotFound = 404,
            ///<summary>
            /// The attachment to upload was to big
            ///</summary>
            AttachmentSizeExceeded = 405,
            /// <summary>
            /// The save of the Garvetro Project file failed
            /// </summary>
            ProjectSaveFaulted = 406,
            /// <summary>
            /// The save of a Garvetro Project file failed
            /// </summary>
            CloudSaveFaulted = 407,
            /// <summary>
            /// The call to the Garvetro Web Api faulted
            /// </summary>
            WebApiCallFaulted = 408,
            /// <summary>
            /// The call to the Garvetro Web Job faulted
            /// </summary>
            WebJobFaulted = 409,
            /// <summary>
            /// The SQLite file is corrupt
            /// </summary>
            SQLiteFileCorrupt = 410,
            /// <summary>
            /// SQLite file could not be found
            /// </summary>
            SQLiteFileMissing = 411,
            /// <summary>
            /// A general error in the SQLite file.
            /// </summary>
            SQLiteError = 412,
            /// <summary>
            /// A general error in connecting to SQL Server backend.
            /// </summary>
            SQLServerError = 413,
            /// <summary>
            /// A background task wants to process a pending change event, but project is offline.
            /// </summary>
            NotConnectedToCloud = 414,
            /// <summary>
            /// The save of a Garvetro Project file failed and the connection to the cloud was lost
            /// </summary>
            CloudSaveFaultedConnectionLost = 415,
            ///<summary>
            /// The Web Api denied a request due to the amount of data passed
            ///</summary>
            WebApiRequestTooLarge = 416,
            /// <summary>
            /// A cloud project could not be saved offline because its cache file is locked
            /// </summary>
            CloudProjectSaveOfflineExceptionFileLocked = 417,
            /// <summary>
            /// A cloud project could not be saved offline because it exceeds the size a Pro account allows
            /// </summary>
            CloudProjectSaveOfflineExceptionFileTooLargeMaxAllowedSizePro = 418,
            /// <summary>
            /// A cloud project could not be saved offline because it exceeds the size a Basic account allows
            /// </summary>
            CloudProjectSaveOfflineExceptionFileTooLargeMaxAllowedSizeBasic = 419,
            /// <summary>
            /// Unknown error
            /// </summary>
            UnknownError = 999
        }

        /// <summary>
        /// Only CloudSaveFaultedConnectionLost maps to Warning, and eight codes map to Critical.
        /// Every other code, including None and UnknownError, is reported as Error.
        /// </summary>
        public enum BackgroundTaskErrorSeverityLevel
        {
            /// <summary>
            /// The error is no real error, should be catched.
            /// Use this for example for a lost connection while saving.
            /// </summary>
            Warning = 0,
            /// <summary>
            /// Recoverable error. User can decide what to do.
            /// </summary>
            Error = 1,
            /// <summary>
            /// Critical error. The program should be closed immediately to prevent data loss.
            /// </summary>
            Critical = 2
        }

        #endregion

        /// <summary>
        /// Never null after construction. Message reads its Message text for SQLServerError and for
        /// every code that falls through to the default case.
        /// </summary>
        private Exception _exception;

        /// <summary>
        /// Allows an error info to be passed wherever a string is expected. A null instance throws
        /// NullReferenceException here rather than producing null.
        /// </summary>
        public static implicit operator string(BackgroundTaskErrorInfo errorInfo) { return errorInfo.ToString(); }

        public BackgroundTaskErrorInfo.BackgroundTaskErrorCode ErrorCode { get; private set; }
        /// <summary>
        /// Url to Error code description
        /// </summary>
        public string HelpUrl => $"http://help.example/error-{Convert.ToInt32(this.ErrorCode)}";
        /// <summary>
        /// A short description
        /// </summary>
        public string Label
        {
            get
            {
                // Nine codes share the project-save label. The user can only tell them apart
                // through Message, ToString or the number.
                switch (this.ErrorCode)
                {
                    case BackgroundTaskErrorInfo.BackgroundTaskErrorCode.AttachmentNotFound:
                        return ZenlaNia.Resources.Strings.BackgroundTask_ErrorLabelFileNotFound;
                    case BackgroundTaskErrorInfo.BackgroundTaskErrorCode.AttachmentSizeExceeded:
                        return ZenlaNia.Resources.Strings.UploadFileAttachmentTask_ErrorLabelAttachmentSizeExceeded;
                    case BackgroundTaskErrorInfo.BackgroundTaskErrorCode.WebApiCallFaulted:
                        return ZenlaNia.Resources.Strings.BackgroundTask_ErrorLabelWebApiException;
                    case BackgroundTaskErrorInfo.BackgroundTaskErrorCode.WebJobFaulted:
                        return ZenlaNia.Resources.Strings.BackgroundTask_ErrorLabelWebJobException;
                    case BackgroundTaskErrorInfo.BackgroundTaskErrorCode.FreeLicenseLimitationExceeded:
                    case BackgroundTaskErrorInfo.BackgroundTaskErrorCode.ProjectSaveFaulted:
                    case BackgroundTaskErrorInfo.BackgroundTaskErrorCode.CloudSaveFaulted:
                    case BackgroundTaskErrorInfo.BackgroundTaskErrorCode.SQLiteFileCorrupt:
                    case BackgroundTaskErrorInfo.BackgroundTaskErrorCode.SQLiteFileMissing:
                    case BackgroundTaskErrorInfo.BackgroundTaskErrorCode.SQLiteError:
                    case BackgroundTaskErrorInfo.BackgroundTaskErrorCode.SQLServerError:
                    case BackgroundTaskErrorInfo.BackgroundTaskErrorCode.CloudSaveFaultedConnectionLost:
                    case BackgroundTaskErrorInfo.BackgroundTaskErrorCode.WebApiRequestTooLarge:
                        return ZenlaNia.Resources.Strings.BackgroundTaskError_ProjectSaveFaulted;
                    case BackgroundTaskErrorInfo.BackgroundTaskErrorCode.NotConnectedToCloud:
                        return ZenlaNia.Resources.Strings.DesktopAlert_LostCloudConnection_Caption;
                    default:
                        return ZenlaNia.Resources.Strings.BackgroundTask_DefaultErrorLabel;
                }
            }
        }
        /// <summary>
        /// Detailed description
        /// </summary>
        public string Message
        {
            get
            {
                // The Label and Message groupings differ. For example,
                // CloudSaveFaultedConnectionLost shares the project-save label but gets the
                // lost-connection message, so keep both switches in mind when adding a code.
                switch (ErrorCode)
                {
                    case BackgroundTaskErrorInfo.BackgroundTaskErrorCode.AttachmentNotFound:
                        return ZenlaNia.Resources.Strings.BackgroundTask_ErrorMessageFileNotFound;
                    case BackgroundTaskErrorInfo.BackgroundTaskErrorCode.AttachmentSizeExceeded:
                        return ZenlaNia.Resources.Strings.BackgroundTask_ErrorMessageFileSizeExceeded;
                    case BackgroundTaskErrorInfo.BackgroundTaskErrorCode.WebApiCallFaulted:
                        return ZenlaNia.Resources.Strings.BackgroundTask_ErrorLabelWebApiException;
                    case BackgroundTaskErrorInfo.BackgroundTaskErrorCode.WebJobFaulted:
                        return ZenlaNia.Resources.Strings.BackgroundTask_ErrorLabelWebJobException;
                    case BackgroundTaskErrorInfo.BackgroundTaskErrorCode.SQLiteFileMissing:
                        return ZenlaNia.Resources.Strings.BackgroundTaskError_SQLiteFileMissing;
                    case BackgroundTaskErrorInfo.BackgroundTaskErrorCode.SQLiteFileCorrupt:
                    case BackgroundTaskErrorInfo.BackgroundTaskErrorCode.SQLiteError:
                        return ZenlaNia.Resources.Strings.BackgroundTaskError_SQLiteError;
                    case BackgroundTaskErrorInfo.BackgroundTaskErrorCode.SQLServerError:
                        // This is the only named case that embeds the exception text. Other named
                        // codes show fixed resource text only.
                        return StringUtility.FormatString(Strings.BackgroundTaskError_SQLServerError, _exception.Message);
                    case BackgroundTaskErrorInfo.BackgroundTaskErrorCode.ProjectSaveFaulted:
                    case BackgroundTaskErrorInfo.BackgroundTaskErrorCode.CloudSaveFaulted:
                        return ZenlaNia.Resources.Strings.BackgroundTaskError_ProjectSaveFaulted;
                    case BackgroundTaskErrorInfo.BackgroundTaskErrorCode.NotConnectedToCloud:
                    case BackgroundTaskErrorInfo.BackgroundTaskErrorCode.CloudSaveFaultedConnectionLost:
                        return ZenlaNia.Resources.Strings.DesktopAlert_LostCloudConnection_Caption;
                    case BackgroundTaskErrorInfo.BackgroundTaskErrorCode.WebApiRequestTooLarge:
                        return ZenlaNia.Resources.Strings.BackgroundTaskError_WebApiRequestTooLarge;
                    case BackgroundTaskErrorInfo.BackgroundTaskErrorCode.FreeLicenseLimitationExceeded:
                        return ZenlaNia.Resources.Strings.BackgroundTaskError_LicenseLimationExceededMessage;
                    default:
                        // None and UnknownError also land here, so their message always includes
                        // the exception text.
                        return StringUtility.FormatString(Strings.BackgroundTask_DefaultErrorMessage, _exception.Message);
                }
            }
        }

        public BackgroundTaskErrorInfo.BackgroundTaskErrorSeverityLevel SeverityLevel
        {
            get
            {
                // Critical covers the license, save, SQLite, SQL Server and request-too-large
                // codes. NotConnectedToCloud and the web call codes are Error.
                switch (this.ErrorCode)
                {
                    case BackgroundTaskErrorInfo.BackgroundTaskErrorCode.FreeLicenseLimitationExceeded:
                    case BackgroundTaskErrorInfo.BackgroundTaskErrorCode.ProjectSaveFaulted:
                    case BackgroundTaskErrorInfo.BackgroundTaskErrorCode.CloudSaveFaulted:
                    case BackgroundTaskErrorInfo.BackgroundTaskErrorCode.SQLiteFileCorrupt:
                    case BackgroundTaskErrorInfo.BackgroundTaskErrorCode.SQLiteFileMissing:
                    case BackgroundTaskErrorInfo.BackgroundTaskErrorCode.SQLiteError:
                    case BackgroundTaskErrorInfo.BackgroundTaskErrorCode.SQLServerError:
                    case BackgroundTaskErrorInfo.BackgroundTaskErrorCode.WebApiRequestTooLarge:
                        return BackgroundTaskErrorInfo.BackgroundTaskErrorSeverityLevel.Critical;
                    case BackgroundTaskErrorInfo.BackgroundTaskErrorCode.CloudSaveFaultedConnectionLost:
                        return BackgroundTaskErrorInfo.BackgroundTaskErrorSeverityLevel.Warning;
                    default:
                        return BackgroundTaskErrorInfo.BackgroundTaskErrorSeverityLevel.Error;
                }
            }
        }

        public BackgroundTaskErrorInfo(BackgroundTaskErrorInfo.BackgroundTaskErrorCode errorCode, Exception exception) : this((int)errorCode, exception) { }
        /// <summary>
        /// The exception is mandatory even when errorCode is None, because Message may dereference
        /// it.
        /// </summary>
        public BackgroundTaskErrorInfo(int errorCode, Exception exception)
        {
            _exception = exception ?? throw new ArgumentNullException(nameof(exception));

            // Casting an int to an enum never throws, so an undefined number such as 123 is kept
            // as is rather than becoming UnknownError. Label and Message then take their default
            // branches, and HelpUrl and ToString show 123.
            try { ErrorCode = (BackgroundTaskErrorInfo.BackgroundTaskErrorCode)errorCode; }
            catch { ErrorCode = BackgroundTaskErrorInfo.BackgroundTaskErrorCode.UnknownError; }
        }

        /// <summary>
        /// For example, SQLiteFileMissing gives "C411 - " followed by the missing-file message.
        /// </summary>
        public override string ToString() { return $"C{Convert.ToInt32(this.ErrorCode)} - {this.Message}"; }
    }
}
