/*
 * A grid condition that matches cells of the accounts grid whose account field is missing or
 * invalid, so the grid can format them. There are three shared instances, one per column key, each
 * created on first access. Matches ignores the cell value except for null checks and reads the
 * AccountDisplayItem bound to the cell's row. Null or DBNull values, a missing context, a context
 * that is not a grid cell, and the add-row never match.
 */
using System;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using ZenlaNia.Controls;
using ZenlaNia.RegularExpressions;

namespace ZenlaNia.Garvetro.Shell
{
	internal class CreateProjectDialogAccountsGridCondition : ICondition, ICloneable
	{
		#region Constructor
		/// <summary>
		/// The constructor is private, so instances come only from the three static properties and
		/// from Clone; a key outside the switch labels in Matches always yields false.
		/// </summary>
		private CreateProjectDialogAccountsGridCondition(string key)
		{
			_key = key;
		}

		private string _key;
		#endregion

		#region Public Properties
		/// <summary>
		/// The instance is created on the first get and the same object is returned afterwards.
		/// </summary>
		public static CreateProjectDialogAccountsGridCondition EMail
		{
			get
			{
				if (_email == null)
				{
					_email = new CreateProjectDialogAccountsGridCondition("EMail");
				}
				return _email;
			}
		}

		public static CreateProjectDialogAccountsGridCondition Password
		{
			get
			{
				if (_password == null)
				{
					_password = new CreateProjectDialogAccountsGridCondition("Password");
				}
				return _password;
			}
		}

		public static CreateProjectDialogAccountsGridCondition Role
		{
			get
			{
				if (_role == null)
				{
					_role = new CreateProjectDialogAccountsGridCondition("Role");
				}
				return _role;
			}
		}
		#endregion

		#region Conditions
		private static CreateProjectDialogAccountsGridCondition _email;
		private static CreateProjectDialogAccountsGridCondition _password;
		private static CreateProjectDialogAccountsGridCondition _role;
		#endregion

		#region Private Methods
		public bool Matches(object value, IConditionContextProvider contextProvider)
		{
            if (value == null || value == DBNull.Value) return false;
			if (contextProvider == null || contextProvider.Context == null) return false;

			var cell = contextProvider.Context as UltraGridCell;
			if (cell == null) return false;

            // The add-row holds an entry that has not been added yet, so its blank fields are
            // never flagged.
            if (cell.Row.IsAddRow) return false;

			// Every check reads the bound item's field, not the value passed in; e.g. the Role
			// column tests accountDisplayItem.Role.
			var accountDisplayItem = cell.Row.GetSourceItem<AccountDisplayItem>();

			switch (_key)
			{
				// An empty address matches at once; otherwise the cell matches when
				// EMailValidationSimpleRegex rejects the address.
				case "EMail":
					if (string.IsNullOrEmpty(accountDisplayItem.EMail))
						return true;
					var regex = new EMailValidationSimpleRegex();

					return !regex.IsMatch(accountDisplayItem.EMail);
				case "Password":
					return string.IsNullOrEmpty(accountDisplayItem.Password);
				case "Role":
					return string.IsNullOrEmpty(accountDisplayItem.Role);
				default:
					break;
			}

			return false;
		}

		#region Event Handling
		private EventHandler _propertyChanged;
		event EventHandler ICondition.PropertyChanged
		{
			add { _propertyChanged += value; }
			remove { _propertyChanged -= value; }
		}

		#endregion
		#endregion

		#region ICloneable Members

		/// <summary>
		/// The clone copies only the key. It is a separate object from the shared instances, and it
		/// starts with no subscribers.
		/// </summary>
		object ICloneable.Clone()
		{
			return new CreateProjectDialogAccountsGridCondition(_key);
		}

		#endregion
	}
}
