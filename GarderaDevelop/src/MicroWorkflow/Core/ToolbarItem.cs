using System;
using System.Windows.Input;
using Gardera.Develop.MicroWorkflow.Common;

namespace Gardera.Develop.MicroWorkflow.Core
{
	/// <summary>
	/// A button of the designer's toolbar; the designer is its command parameter.
	/// </summary>
	public class ToolbarItem : ICommand
	{
		private readonly Func<WorkflowNode, bool> _isEnabledFor;
		private readonly Action<WorkflowDesigner> _execute;
		private bool _isEnabled;

		public ToolbarItem(string header, Func<WorkflowNode, bool> isEnabledFor, Action<WorkflowDesigner> execute)
		{
			Header = header;
			_isEnabledFor = isEnabledFor;
			_execute = execute;
		}

		public string Header { get; private set; }

		public event EventHandler CanExecuteChanged;

		public bool CanExecute(object parameter)
		{
			return _isEnabled;
		}

		public void Execute(object parameter)
		{
			_execute((WorkflowDesigner)parameter);
		}

		/// <summary>
		/// Enables the item for the selected node, null when nothing is selected.
		/// </summary>
		internal void Update(WorkflowNode selected)
		{
			_isEnabled = _isEnabledFor(selected);
			CanExecuteChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
