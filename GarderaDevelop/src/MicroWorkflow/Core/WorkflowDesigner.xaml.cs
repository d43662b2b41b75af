using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Gardera.Develop.MicroWorkflow.Common;

namespace Gardera.Develop.MicroWorkflow.Core
{
	/// <summary>
	/// Shows a workflow as a tree of steps and their inputs, with the editing toolbar above it.
	/// </summary>
	public partial class WorkflowDesigner : UserControl
	{
		private TreeViewItem _selectedItem;

		public WorkflowDesigner()
		{
			InitializeComponent();
		}

		#region Properties

		public WorkflowRoot SourceModel
		{
			get
			{
				return (WorkflowRoot)GetValue(SourceModelProperty);
			}
			set
			{
				SetValue(SourceModelProperty, value);
			}
		}
		public static readonly DependencyProperty SourceModelProperty =
			DependencyProperty.Register("SourceModel", typeof(WorkflowRoot), typeof(WorkflowDesigner));

		public EditingToolbar ToolbarItemsSource
		{
			get
			{
				return (EditingToolbar)GetValue(ToolbarItemsSourceProperty);
			}
			set
			{
				SetValue(ToolbarItemsSourceProperty, value);
			}
		}
		public static readonly DependencyProperty ToolbarItemsSourceProperty =
			DependencyProperty.Register("ToolbarItemsSource", typeof(EditingToolbar), typeof(WorkflowDesigner));

		public WorkflowNode SelectedNode
		{
			get
			{
				return Tree.SelectedItem as WorkflowNode;
			}
		}

		#endregion

		/// <summary>
		/// Raised by every edit: a node added or deleted, a parameter changed.
		/// </summary>
		public event EventHandler Modified;

		internal void Edited()
		{
			ToolbarItemsSource.Update(SelectedNode);
			Modified?.Invoke(this, EventArgs.Empty);
		}

		#region Tree event handlers

		private void TreeSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			if (ToolbarItemsSource != null)
				ToolbarItemsSource.Update(SelectedNode);
		}

		private void TreeItemSelected(object sender, RoutedEventArgs e)
		{
			_selectedItem = (TreeViewItem)e.OriginalSource;
		}

		/// <summary>
		/// Items handle their own clicks, so this is a click beside them: it clears the selection,
		/// and the next node added becomes a new step.
		/// </summary>
		private void TreeMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (_selectedItem != null)
				_selectedItem.IsSelected = false;
		}

		private void ParameterUpdated(object sender, DataTransferEventArgs e)
		{
			Modified?.Invoke(this, EventArgs.Empty);
		}

		#endregion
	}
}
