// Stand-in for the outside RecentFileList control, which no package registry serves: a small
// recent-file list, shown as a submenu of the File menu and kept in an XML file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Xml.Linq;

namespace RFL
{
	public class RecentFileList : MenuItem
	{
		private const int MaxFiles = 8;
		private readonly List<string> _files = new List<string>();
		private string _persisterPath;

		public RecentFileList()
		{
			Header = "_Recent Files";
			IsEnabled = false;
		}

		public class MenuClickEventArgs : EventArgs
		{
			public MenuClickEventArgs(string filepath)
			{
				Filepath = filepath;
			}

			public string Filepath { get; private set; }
		}

		public event EventHandler<MenuClickEventArgs> MenuClick;

		/// <summary>
		/// Loads the list from the file, when there is one, and saves every change to it.
		/// </summary>
		public void UseXmlPersister(string filepath)
		{
			_persisterPath = filepath;
			if (File.Exists(filepath))
				_files.AddRange(XDocument.Load(filepath).Root.Elements("File").Select(e => e.Value));
			Refresh();
		}

		/// <summary>
		/// Puts the path first, once, keeping the newest MaxFiles.
		/// </summary>
		public void InsertFile(string filepath)
		{
			_files.RemoveAll(f => string.Equals(f, filepath, StringComparison.OrdinalIgnoreCase));
			_files.Insert(0, filepath);
			if (_files.Count > MaxFiles)
				_files.RemoveRange(MaxFiles, _files.Count - MaxFiles);
			if (_persisterPath != null)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(_persisterPath));
				new XElement("RecentFiles", _files.Select(f => new XElement("File", f))).Save(_persisterPath);
			}
			Refresh();
		}

		private void Refresh()
		{
			Items.Clear();
			foreach (string file in _files)
			{
				// A doubled underscore shows as one instead of marking an access key.
				MenuItem item = new MenuItem { Header = file.Replace("_", "__") };
				item.Click += (sender, e) => MenuClick?.Invoke(this, new MenuClickEventArgs(file));
				Items.Add(item);
			}
			IsEnabled = _files.Count > 0;
		}
	}
}
