using System.Collections.Generic;
using System.Linq;
using Gardera.Develop.MicroWorkflow.Common;

namespace Gardera.Develop.MicroWorkflow.Core
{
	public static class HToolbarHelpers
	{
		/// <summary>
		/// One item for each prototype that WorkflowNodeFactory loaded, which adds a node as the
		/// next input of the selected node, or as a new step when nothing is selected; then Delete,
		/// which removes the selected node with its inputs.
		/// </summary>
		public static EditingToolbar GenerateEditingToolbar()
		{
			EditingToolbar toolbar = new EditingToolbar();
			foreach (NodePrototype proto in WorkflowNodeFactory.Instance.Prototypes)
			{
				toolbar.Add(new ToolbarItem(proto.Name,
					selected => selected == null || selected.Inputs.Count < selected.Proto.Inputs,
					designer =>
					{
						WorkflowNode selected = designer.SelectedNode;
						(selected == null ? designer.SourceModel.Steps : selected.Inputs).Add(new WorkflowNode(proto));
						designer.Edited();
					}));
			}
			toolbar.Add(new ToolbarItem("Delete",
				selected => selected != null,
				designer =>
				{
					Remove(designer.SourceModel.Steps, designer.SelectedNode);
					designer.Edited();
				}));
			return toolbar;
		}

		private static bool Remove(IList<WorkflowNode> nodes, WorkflowNode node)
		{
			return nodes.Remove(node) || nodes.Any(n => Remove(n.Inputs, node));
		}
	}
}
