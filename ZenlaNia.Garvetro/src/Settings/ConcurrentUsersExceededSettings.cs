using System;
using System.Collections.Generic;
using ZenlaNia.Resources;
using static ZenlaNia.Resources.Strings;

namespace ZenlaNia.Garvetro.Settings
{
    /// <summary>
    /// Stored as JSON under MaxConcurrentUsersReachedSettings; Save writes the whole object,
    /// including AllowSendMail and the address list.
    /// </summary>
    public class ConcurrentUsersExceededSettings : BaseDbServerSettings
    {
        #region Properties

        /// <summary>
        /// The name of the settings in the db server
        /// </summary>
        public override string Name => DbServerSettingNames.MaxConcurrentUsersReachedSettingName;

        /// <summary>
        /// Disbale or Enable the sending of emails when maximum number of users has been reached
        /// </summary>
        public bool AllowSendMail { get; set; }

        /// <summary>
        /// Exposed read-only so addresses can be added only through AddMail and its checks.
        /// </summary>
        private List<string> _mailAddresses = new List<string>();
        /// <summary>
        /// A list of mail addresses where alerts will be send
        /// </summary>
        public IEnumerable<string> MailAddresses => _mailAddresses;
        #endregion

        #region Methods
        /// <summary>
        /// Add an email address where alerts should be send. Checks if the given email address is not already contained in the list of already registered email addresses.
        /// </summary>
        public void AddMail(string mail)
        {
            // Duplicate check is exact and case-sensitive, so addresses differing only in case are
            // both accepted.
            if (_mailAddresses.Contains(mail))
                throw new InvalidOperationException(StringUtility.FormatString(EmailAddressDuplicate, mail));

            // Duplicates are rejected before format validation, so an invalid duplicate reports
            // the duplicate error.
            if (!StringUtility.IsValidEmail(mail))
                throw new ArgumentException(StringUtility.FormatString(EmailAddressInvalid, mail));

            _mailAddresses.Add(mail);
        }

        /// <summary>
        /// Removes an email from the list of registered email addresses
        /// </summary>
        public void RemoveMail(string mail)
        {
            // Removing an address that is not listed does nothing.
            if (_mailAddresses.Contains(mail))
                _mailAddresses.Remove(mail);
        }

        /// <summary>
        /// Clears all registered email addresses
        /// </summary>
        public void ClearMails()
        {
            _mailAddresses.Clear();
        }
        #endregion
    }
}
