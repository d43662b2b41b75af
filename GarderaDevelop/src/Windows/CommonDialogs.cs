/*
 * Opens an OpenFileDialog or SaveFileDialog over the owner window and returns the chosen file
 * names.
 */
using System.Windows;
using Microsoft.Win32;

namespace Gardera.Develop.Windows
{
	/// <summary>
	/// The standard file dialogs. Each returns the chosen names, none when the user cancels.
	/// </summary>
	public static class CommonDialogs
	{
		public static string[] OpenFile(Window owner, string fileName, bool multiselect, string title, string filter)
		{
			return Show(owner, new OpenFileDialog { FileName = fileName, Multiselect = multiselect, Title = title, Filter = filter });
		}

		public static string[] SaveFile(Window owner, string fileName, bool overwritePrompt, string title, string filter)
		{
			return Show(owner, new SaveFileDialog { FileName = fileName, OverwritePrompt = overwritePrompt, Title = title, Filter = filter });
		}

		private static string[] Show(Window owner, FileDialog dialog)
		{
			// ShowDialog returns a nullable bool, and both false and null give an empty array, so
			// callers should check Length rather than null.
			return dialog.ShowDialog(owner) == true ? dialog.FileNames : new string[0];
		}
	}
}
