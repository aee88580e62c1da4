using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Drawing;
using ZenlaNia.Resources;

namespace ZenlaNia.Controls
{
	partial class FormBase
	{
		/// <summary>The toolbars managers of the form: those in its designer's components container.</summary>
		internal IEnumerable<ToolbarsManager> ToolbarsManagers
		{
			get
			{
				for (var type = GetType(); type != null && type != typeof(FormBase); type = type.BaseType)
				{
					var field = type.GetField("components", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
					if (field?.GetValue(this) is IContainer container)
						foreach (var manager in container.Components.OfType<ToolbarsManager>())
							yield return manager;
				}
			}
		}

		/// <summary>Performs a command of the form by its key, as if its tool had been clicked.</summary>
		protected void PerformCommand(string key)
		{
			PerformCommand(key, null, null, null);
		}

		protected void PerformCommand(string key, ToolBase tool)
		{
			PerformCommand(key, tool, null, null);
		}

		/// <summary>
		/// Performs the command of a tool (its key; for list tools also the chosen item). Derived forms handle their keys, pass
		/// keys they don't know to <see cref="HandlePerformCommandException"/> with no exception, and call the base.
		/// </summary>
		protected virtual void PerformCommand(string key, ToolBase tool, ListToolItem listToolItem, object tag)
		{
			switch (key)
			{
				case "Close":
				case "FileClose":
					Close();
					break;
			}
		}

		internal void PerformToolCommand(ToolBase tool, ListToolItem listToolItem) => PerformToolCommand(tool.Key, tool, listToolItem);

		/// <summary>Performs a command by its key: a tool's, or a link's in a text of the form (<c>&lt;a fref="key"&gt;</c>, see <see cref="TextEditor"/>).</summary>
		internal void PerformToolCommand(string key, ToolBase tool, ListToolItem listToolItem)
		{
			try
			{
				PerformCommand(key, tool, listToolItem, null);
			}
			catch (Exception exception)
			{
				HandlePerformCommandException(exception, key, tool, listToolItem);
			}
			finally
			{
				if (!IsDisposed) UpdateGui();
			}
		}

		/// <summary>
		/// Reports a failed command (the exception is logged and shown to the user), or with no exception a command key that the
		/// form did not handle (logged).
		/// </summary>
		protected virtual void HandlePerformCommandException(Exception exception, string key, ToolBase tool, ListToolItem listToolItem)
		{
			if (exception == null)
			{
				Telemetry.TrackTrace("Command not handled", SeverityLevel.Verbose, ("Form", GetType().Name), ("Key", key), ("ListToolItem", listToolItem?.Key));
				return;
			}
			Telemetry.TrackException(exception, SeverityLevel.Error, ("Form", GetType().Name), ("Key", key));
			if (!SystemShutdown && !IsDisposed)
				MessageBox.Show(this, exception.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>Called before a popup tool of the form's toolbars opens; derived forms fill or enable its tools.</summary>
		protected virtual void OnBeforeToolDropDown(BeforeToolDropdownEventArgs e)
		{
		}

		internal void RaiseBeforeToolDropDown(BeforeToolDropdownEventArgs e) => OnBeforeToolDropDown(e);

		/// <summary>Gives the tools their captions from the Tools entries "&lt;form type&gt;_&lt;tool key&gt;" or "&lt;tool key&gt;", where there are such.</summary>
		partial void LocalizeToolCaptions()
		{
			foreach (var manager in ToolbarsManagers)
				foreach (var tool in manager.Tools)
				{
					var caption = Tools.ResourceManager.GetString(GetType().Name + "_" + tool.Key, Tools.Culture) ?? Tools.ResourceManager.GetString(tool.Key, Tools.Culture);
					if (caption != null) tool.SharedProps.Caption = caption;
				}
		}

		partial void ColorToolbars(ColorScheme colorScheme)
		{
			foreach (var manager in ToolbarsManagers)
				if (manager.InheritColorScheme) manager.ChangeColorScheme(colorScheme);
		}
	}
}
