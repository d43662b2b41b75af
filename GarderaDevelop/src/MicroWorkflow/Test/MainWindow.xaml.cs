/*
 * Hosts a workflow designer and manages one project file at a time. New, open, save, save-as,
 * print and recent files run through command bindings or menu handlers that share the
 * ProjectFileName and IsModified state. Any action that would replace the current model first
 * calls CheckForProjectModified, which may save it or stop the action. Designer edits set
 * IsModified, while new, open and successful saves clear it. The model can also be compiled to a
 * string, then run in a simulated engine session or sent length-prefixed over the socket InputBox
 * provides.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Data;

using Gardera.Develop.MicroWorkflow.Core;
using Gardera.Develop.MicroWorkflow.Common;

using RFL;

using Gardera.Develop.Windows;
using Gardera.Develop.Utils;

using Gardera.Develop.MicroWorkflow.Library.Netduino;

namespace Gardera.Develop.MicroWorkflow.Test
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		#region Properties

		/// <summary>
		/// Path the current model was opened from or last saved to; null or blank means it was
		/// never saved, which disables Save and sends ProjectSave to Save-As.
		/// </summary>
		public string ProjectFileName
		{
			get
			{
				return (string)GetValue(ProjectFileNameProperty);
			}
			private set
			{
				SetValue(ProjectFileNameProperty, value);
			}
		}
		public static readonly DependencyProperty ProjectFileNameProperty =
			DependencyProperty.Register("ProjectFileName", typeof(string), typeof(MainWindow),
			new PropertyMetadata(null, (obj, args) =>
			{
			}));

		/// <summary>
		/// Set by the designer's Modified event; cleared by ProjectNew, a successful ProjectOpen
		/// and a successful ProjectSave.
		/// </summary>
		public bool IsModified
		{
			get
			{
				return (bool)GetValue(IsModifiedProperty);
			}
			private set
			{
				SetValue(IsModifiedProperty, value);
			}
		}
		public static readonly DependencyProperty IsModifiedProperty =
			DependencyProperty.Register("IsModified", typeof(bool), typeof(MainWindow),
			new PropertyMetadata(false, (obj, args) =>
			{
			}));

		#endregion

		#region  Constructor / Loader

		/// <summary>
		/// Default Constructor
		/// </summary>
		public MainWindow()
		{
			InitializeComponent();

			//
			//	Set up the MRU system
			//
			string mruFile = Path.Combine(
				App.ProgramDataPath, "RecentFileList.xml");
			// App.ProgramDataPath is filled in App.OnStartup, so this relies on that having run.
			MRU.UseXmlPersister(mruFile);
			MRU.MenuClick += MruMenuClick;

			//
			//	Every edit in the designer marks the project modified
			//
			WFC1.Modified += (s, e) => IsModified = true;

			//
			//	Loaded event handling
			//
			Loaded += ThisLoaded;
			Closing += ThisClosing;
			Closed += ThisClosed;

			//
			//  Add Executed and CanExecute event handlers for new variety commands.
			//
			CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, CloseExecuted, CloseCanExecute));
			CommandBindings.Add(new CommandBinding(ApplicationCommands.New, NewExecuted, NewCanExecute));
			CommandBindings.Add(new CommandBinding(ApplicationCommands.Open, OpenExecuted, OpenCanExecute));
			CommandBindings.Add(new CommandBinding(ApplicationCommands.Save, SaveExecuted, SaveCanExecute));
			CommandBindings.Add(new CommandBinding(ApplicationCommands.SaveAs, SaveAsExecuted, SaveAsCanExecute));
			CommandBindings.Add(new CommandBinding(ApplicationCommands.Print, PrintExecuted, PrintCanExecute));

			//
			//	Bind the window title to the project file name
			//
			SetBinding(TitleProperty, new Binding("ProjectFileName")
			{
				Source = this,
				Converter = new WinTitleConverter()
			});
		}

		private void ThisLoaded(object sender, RoutedEventArgs e)
		{
			#region  Initialize microworkflow functional library

			const string xmlDeclareResource = "Gardera.Develop.MicroWorkflow.Library.Netduino.TargetDeclaration.xml";
			Assembly assembly = typeof(MyDC).Assembly;
			using (Stream strm = assembly.GetManifestResourceStream(xmlDeclareResource))
			{
				XmlModelSerializer serializer = XmlModelSerializer.Create(strm);
				// Target declarations go into the shared node factory before any model is built,
				// which is why this precedes the New command below.
				WorkflowNodeFactory.Instance.LoadTargetDeclarations(serializer);
			}

			#endregion

			#region  Initialize the new toolbar system

			WFC1.ToolbarItemsSource = HToolbarHelpers.GenerateEditingToolbar();
			WFC1.ToolbarItemsSource.ResetState();

			// Runs NewExecuted; IsModified is still false, so no prompt appears and ProjectNew
			// installs an empty WorkflowRoot.
			ApplicationCommands.New.Execute(null, this);

			#endregion
		}
		#endregion

		#region  Window Closing Event Handlers

		private void ThisClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// False means the user cancelled or a save failed; setting Cancel then keeps the
			// window open.
			if (CheckForProjectModified("Exit program"))
			{
				return; // Allow close
			}
			e.Cancel = true;
		}

		private void ThisClosed(object sender, EventArgs e)
		{
		}

		#endregion

		#region  Close command

		private void CloseCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		private void CloseExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			// Raises Closing, so the unsaved-changes prompt in ThisClosing still applies and may
			// cancel.
			Close();
		}

		#endregion

		#region  Project manipulating

		/// <summary>
		/// Returns true when the caller may drop the current model: nothing modified, the user
		/// answered No, or answered Yes and the save succeeded. Cancel, or a Yes whose save fails
		/// or whose Save-As dialog is dismissed, returns false and the caller stops.
		/// </summary>
		private bool CheckForProjectModified(string context)
		{
			bool retc = true;
			if (IsModified)
			{
				var messageBoxResult = MessageBox.Show(this,
					"The current project has been modified.\nWould you like to save it?",
					context, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

				switch (messageBoxResult)
				{
				case MessageBoxResult.Yes:
				case MessageBoxResult.OK:
					retc = ProjectSave();
					break;

				case MessageBoxResult.Cancel:
				case MessageBoxResult.None:
					retc = false;
					break;

				case MessageBoxResult.No:
				default:
					break;
				}
			}
			return retc;
		}

		private void ProjectNew()
		{
			// Clearing the name makes the next Save go through Save-As and makes the title show
			// "New project".
			WFC1.SourceModel = new WorkflowRoot();
			ProjectFileName = null;
			IsModified = false;
		}

		/// <param name="selectedFileName"></param>
		private bool ProjectOpen(string selectedFileName)
		{
			bool retc = false;

			// Null means the caller has no path yet, so the user picks one; an empty pick leaves
			// it null and the method returns false with nothing changed.
			if (selectedFileName == null)
			{
				var result = CommonDialogs.OpenFile(Application.Current.MainWindow, "*.xml", false, "title", "Xml files (*.xml)|*.xml|All files (*.*)|*.*");
				if (result.Any())
					selectedFileName = result.First();
			}
			if (selectedFileName != null)
			{
				try
				{
					using (FileStream fs = new FileStream(selectedFileName, FileMode.Open, FileAccess.Read))
					{
						XmlModelSerializer loader = XmlModelSerializer.Create(fs);
						// The model is fully deserialized before it replaces WFC1.SourceModel, so
						// a file that fails to load leaves the current model, name and IsModified
						// as they were.
						WorkflowRoot srcModel = new WorkflowRoot();
						srcModel.Deserialize(loader);
						WFC1.SourceModel = srcModel;
						ProjectFileName = selectedFileName;
						MRU.InsertFile(ProjectFileName);
						IsModified = false;
					}
					retc = true;
				}
				catch (Exception e)
				{
					MessageBox.Show(e.Message);
					retc = false;
				}
			}
			return retc;
		}

		private bool ProjectSave()
		{
			bool retc;

			if (string.IsNullOrWhiteSpace(ProjectFileName))
			{
				// ProjectSaveAs sets ProjectFileName and calls back into this method, which then
				// takes the other branch.
				retc = ProjectSaveAs();
			}
			else
			{
				// The model is serialized in memory first; FileMode.Create truncates any existing
				// file when the result is written.
				XmlModelSerializer createProject = new XmlModelSerializer(null);
				WFC1.SourceModel.Serialize(createProject);

				try
				{
					using (FileStream fs = new FileStream(ProjectFileName, FileMode.Create))
					{
						createProject.Save(fs);
					}
					IsModified = false;
					retc = true;
				}
				catch (Exception e)
				{
					MessageBox.Show(e.Message);
					retc = false;
				}
			}
			return retc;
		}

		/// <returns></returns>
		private bool ProjectSaveAs()
		{
			bool retc = false;
			// Seeds the dialog with the current path, or the pattern *.xml for an unsaved project.
			string DefaultFile = ProjectFileName;
			if (string.IsNullOrWhiteSpace(DefaultFile))
				DefaultFile = "*.xml";

			var fnameOut = CommonDialogs.SaveFile(Application.Current.MainWindow, DefaultFile, true, "title", "Xml files (*.xml)|*.xml|All files (*.*)|*.*");
			if (fnameOut.Any())
			{
				// Storing the name first lets ProjectSave take its write branch instead of
				// reopening this dialog.
				ProjectFileName = fnameOut.First();
				MRU.InsertFile(ProjectFileName);
				retc = ProjectSave();
			}
			return retc;
		}

		#endregion  // Project manipulating

		#region  New command

		private void NewCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		private void NewExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			if (CheckForProjectModified("New project"))
			{
				ProjectNew();
			}
		}

		#endregion

		#region  Open command

		private void OpenCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		private void OpenExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			if (CheckForProjectModified("Open existent project"))
			{
				ProjectOpen(null);
			}
		}

		#endregion

		#region  Save command

		private void SaveCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// A never-saved project reaches its first save through Save-As or the prompt in
			// CheckForProjectModified.
			e.CanExecute = !string.IsNullOrWhiteSpace(ProjectFileName);
		}

		private void SaveExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			ProjectSave();
		}

		#endregion

		#region  Save-As command

		private void SaveAsCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		private void SaveAsExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			ProjectSaveAs();
		}

		#endregion

		#region  Print command

		private void PrintCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		private void PrintExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			var printDialog = new System.Windows.Controls.PrintDialog();
			// ShowDialog returns a nullable bool, so only an explicit true prints; the window
			// title becomes the print job description.
			if (printDialog.ShowDialog() == true)
			{
				printDialog.PrintVisual(WFC1, Title);
			}
		}

		#endregion

		#region MRU

		private void MruMenuClick(object sender, RecentFileList.MenuClickEventArgs e)
		{
			// The recent-file entry supplies the path, so ProjectOpen skips its file dialog.
			if (CheckForProjectModified("Open recent project"))
				ProjectOpen(e.Filepath);
		}

		#endregion

		#region About Dialog
		private void MenuAboutClick(object sender, RoutedEventArgs e)
		{
			new AboutBox
			{
				Owner = this,
				Icon = this.Icon,
			}.ShowDialog();
		}
		#endregion

		#region [Simulated] Run Workflow algorithm

		private void MenuSimRunClick(object sender, RoutedEventArgs e)
		{
			// Null means compilation failed and the error has already been shown.
			string Output = GetCompiledOutput();
			if (Output != null)
			{
				var engCntRoot = Engine.EngineContextRoot.Create(
					MicroWorkflowLookup.FunctionTable, Output);
				MyDC dc = new MyDC();

				// Each port slot gets a fresh instance before the session starts; the array
				// lengths come from MyDC.
				dc.OnboardLed = new OutputPort();
				for (int i = 0; i < dc.OutputPorts.Length; i++)
				{
					dc.OutputPorts[i] = new OutputPort();
				}
				for (int i = 0; i < dc.InputPorts.Length; i++)
				{
					dc.InputPorts[i] = new InputPort();
				}
				for (int i = 0; i < dc.AnalogPorts.Length; i++)
				{
					dc.AnalogPorts[i] = new AnalogInput();
				}

				var session = new Engine.EngineSession(dc);
				object result = engCntRoot.Run(session);
				Console.WriteLine("Session result: {0}", result);
			}
		}

		#endregion

		#region Disable/Enable Designer on compilation error

		/// <summary>
		/// Compiles the designer's model and returns its text; on a WorkflowCompilerException it
		/// shows the failing node's prototype name and message and returns null, while other
		/// exceptions reach the caller.
		/// </summary>
		private string GetCompiledOutput()
		{
			CompilerContext compCntxt = new CompilerContext();
			string Output = null;
			try
			{
				WFC1.SourceModel.Compile(compCntxt);
				Output = compCntxt.ToString();
				Console.WriteLine("Compiler output: {0}", Output);
			}
			catch (WorkflowCompilerException compErr)
			{
				string msg;
				{
					StringBuilder sb = new StringBuilder();
					sb.AppendLine(compErr.SourceNode.Proto.Name);
					sb.AppendLine(compErr.Message);
					msg = sb.ToString();
				}
				MessageBox.Show(this, msg, "Compilation error.",
					MessageBoxButton.OK, MessageBoxImage.Hand);
			}
			return Output;
		}

		#endregion

		#region  Upload to Netduino

		private void MenuDevUploadClick(object sender, RoutedEventArgs e)
		{
			string Output = GetCompiledOutput();
			if (Output != null)
			{
				// Layout: a two-byte little-endian length that counts itself, then each
				// character's low byte. For a 10-character output cnt is 12, so the bytes are 12,
				// 0, then the 10 characters.
				int cnt = Output.Length + 2;
				byte[] array = new byte[cnt];
				array[0] = (byte)(cnt);
				array[1] = (byte)(cnt >> 8);
				cnt -= 2;
				for (int i = 0; i < cnt; i++)
				{
					array[i + 2] = (byte)Output[i];
				}

				InputBox iBox = new InputBox();
				iBox.Owner = this;
				iBox.Icon = this.Icon;
				// The socket is used only when the dialog returns true; finally closes it even if
				// Send throws.
				if (iBox.ShowDialog() == true)
				{
					try
					{
						iBox.ConnectionSocket.Send(array);
					}
					finally
					{
						iBox.ConnectionSocket.Close();
					}
				}
			}
		}

		#endregion

		#region *** Windows Title converter ***
		/// <summary>
		/// Turns ProjectFileName into "name - CompanyName ProductName" for the title binding,
		/// showing "New project" for a null or blank name.
		/// </summary>
		class WinTitleConverter : IValueConverter
		{
			#region IValueConverter Members

			public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				string Title = value as string;
				if (string.IsNullOrWhiteSpace(Title))
				{
					Title = "New project";
				}
				return string.Format("{0} - {1} {2}", Title, AccessAssembly.ApplicationDetails.CompanyName, AccessAssembly.ApplicationDetails.ProductName);
			}

			public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				throw new NotImplementedException();
			}
			#endregion
		} 
		#endregion

	}
}
