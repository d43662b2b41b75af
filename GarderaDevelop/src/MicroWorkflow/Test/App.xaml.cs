/*
 * Fills two static folder paths when the application starts: common application data, then the
 * company name under it, then the product name under that. MainWindow keeps its recent-file list
 * under ProgramDataPath, so these must be set before it runs.
 */
using System;
using System.Windows;
using System.IO;

namespace Gardera.Develop.MicroWorkflow.Test
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
		#region Properties

		public static string CompanyDataPath
		{
			get;
			private set;
		}

		public static string ProgramDataPath
		{
			get;
			private set;
		}

		#endregion

		#region  Overrides

		protected override void OnStartup(StartupEventArgs e)
		{
			string SpecialFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
			CompanyDataPath = Path.Combine(SpecialFolder, AccessAssembly.ApplicationDetails.CompanyName);
			ProgramDataPath = Path.Combine(CompanyDataPath, AccessAssembly.ApplicationDetails.ProductName);

			base.OnStartup(e);
		}

		#endregion
	}
}
