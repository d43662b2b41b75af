using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;

namespace Gardera.Develop.MicroWorkflow.Common
{
	/// <summary>
	/// A workflow: its top-level nodes (steps), in order.
	/// </summary>
	public class WorkflowRoot
	{
		public WorkflowRoot()
		{
			Steps = new ObservableCollection<WorkflowNode>();
		}

		public ObservableCollection<WorkflowNode> Steps { get; private set; }

		public void Serialize(XmlModelSerializer serializer)
		{
			serializer.Document.Add(new XElement("Workflow", Steps.Select(step => step.Serialize())));
		}

		public void Deserialize(XmlModelSerializer serializer)
		{
			foreach (XElement element in serializer.Document.Root.Elements("Node"))
			{
				Steps.Add(WorkflowNode.Deserialize(element));
			}
		}

		/// <summary>
		/// Writes the steps in order, separated by ';'.
		/// </summary>
		public void Compile(CompilerContext context)
		{
			for (int i = 0; i < Steps.Count; i++)
			{
				if (i > 0)
					context.Output.Append(';');
				Steps[i].Compile(context);
			}
		}
	}
}
