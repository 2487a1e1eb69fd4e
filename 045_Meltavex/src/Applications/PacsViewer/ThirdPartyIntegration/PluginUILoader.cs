/*
 * Finds settings-editor plugins in the plugin directory, adds one tab per plugin to a WPF
 * TabControl, and later asks each one to save. LoadPlugins fills the list that Save walks; before
 * that, Save returns true without doing anything. Discovery scans each immediate subdirectory for
 * matching DLLs and creates the first type in each that implements IUISettingsEditorPlugin. Load
 * errors are shown per file and skipped. Plugins that also implement the cryptography client
 * interface share one callback instance.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using WinFormControl = System.Windows.Forms.Control;
using System.Reflection;
using System.IO;
using System.Linq;
using System.Text;
using Meltavex.Applications.PacsViewer.Resources;
using Meltavex.Applications.PacsViewer.ThirdPartyIntegration.Callbacks;
using Meltavex.Pacs.Plugins.Interfaces;

namespace Meltavex.Applications.PacsViewer.ThirdPartyIntegration
{
	public class PluginUILoader
	{
		private List<IUISettingsEditorPlugin> _plugins;
		internal void LoadPlugins(TabControl tabs)
		{
			if (string.IsNullOrEmpty(PluginManager.PluginDirectory) || !Directory.Exists(PluginManager.PluginDirectory))
			{
				return;
			}

			_plugins = getUIPlugins();

			foreach (var plugin in _plugins)
			{
				object control = plugin.GetEditorControl();

				// WPF controls are added directly, and WinForms controls inside a
				// WindowsFormsHost. Any other returned object gets no tab, but the plugin stays in
				// the list Save uses.
				if (control is UserControl)
				{
					var tabItem = new TabItem { Header = plugin.TabName, Content = control as UserControl };
					tabs.Items.Add(tabItem);
				}
				else if (control is WinFormControl)
				{
					var tabItem = new TabItem();
					var host = new WindowsFormsHost { Child = control as WinFormControl };
					tabItem.Header = plugin.TabName;
					tabItem.Content = host;
					tabs.Items.Add(tabItem);
				}
			}
		}

		internal Boolean Save()
		{
			if (_plugins == null || _plugins.Count == 0)
			{
				return true;
			}

			StringBuilder finalMessage = new StringBuilder();
			finalMessage.AppendLine(Strings.ErrorSavingPluginSettings);
			bool failed = false;

			// Every plugin is saved even after one fails. Failures are collected one line each
			// under a header, shown together, and make the result false.
			foreach (var plugin in _plugins)
			{
				try
				{
					plugin.Save();
				}
				catch (Exception ex)
				{
					failed = true;
					finalMessage.AppendLine(String.Format("{0}: {1}", plugin.TabName, ex.Message));
				}
			}



			if (failed)
			{
				MessageBox.Show(finalMessage.ToString(), Strings.Error);
				return false;
			}

			return true;
		}

		internal static List<IUISettingsEditorPlugin> getUIPlugins()
		{
			List<IUISettingsEditorPlugin> uiPlugins = new List<IUISettingsEditorPlugin>();

			try
			{
				String[] pluginDirectories = Directory.GetDirectories(PluginManager.PluginDirectory);

				foreach (String pluginDirectory in pluginDirectories)
				{
					// Only files directly inside each subdirectory whose names end with this
					// suffix are tried. Files in the plugin directory itself and in deeper folders
					// are not searched.
					String[] pluginPaths = Directory.GetFiles(pluginDirectory, "*NovaPacsPlugin.dll");

					foreach (string pluginPath in pluginPaths)
					{
						try
						{
							IUISettingsEditorPlugin loadedPlugin = loadPlugin(pluginPath);
							if (null != loadedPlugin)
								uiPlugins.Add(loadedPlugin);

						}
						catch (Exception ex)
						{
							MessageBox.Show(String.Format(Strings.CouldNotLoadPlugin, pluginPath, ex.Message));
						}
					}
				}
			}
			catch (Exception)
			{
				MessageBox.Show(Strings.CouldNotReadPluginDirectory);
			}

			// Set the callback on any cryptography clients.
			ICryptographyClientPluginCallback callback = new CryptographyClientPluginCallback();
			foreach (IUISettingsEditorPlugin uiPlugin in uiPlugins)
				if (uiPlugin is ICryptographyClientPlugin)
					((ICryptographyClientPlugin)uiPlugin).CryptographyCallback = callback;

			return uiPlugins;
		}

		internal static IUISettingsEditorPlugin loadPlugin(string pluginPath)
		{
			Assembly library = Assembly.LoadFrom(pluginPath);

			foreach (Type type in library.GetTypes())
			{
				// Only the first matching type, in the order GetTypes returns, is created, through
				// its public parameterless constructor; an assembly without one gives null.
				if (type.GetInterfaces().Contains(typeof(IUISettingsEditorPlugin)))
				{
					return (IUISettingsEditorPlugin)Activator.CreateInstance(type);
				}
			}

			return null;
		}
	}
}
