using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;

namespace Gardera.Develop.MicroWorkflow.Common
{
	/// <summary>
	/// A node of a workflow: its prototype, its parameter and its inputs, in order.
	/// </summary>
	public class WorkflowNode
	{
		public WorkflowNode(NodePrototype proto)
		{
			Proto = proto;
			Parameter = proto.DefaultParameter;
			Inputs = new ObservableCollection<WorkflowNode>();
		}

		public NodePrototype Proto { get; private set; }

		/// <summary>
		/// The parameter as typed in the designer; Compile requires a whole number.
		/// </summary>
		public string Parameter { get; set; }

		public ObservableCollection<WorkflowNode> Inputs { get; private set; }

		/// <summary>
		/// Writes Function(parameter,input1,input2), the parameter first where the prototype has one.
		/// </summary>
		internal void Compile(CompilerContext context)
		{
			int value = 0;
			if (Inputs.Count != Proto.Inputs)
				throw new WorkflowCompilerException(this, string.Format("It takes {0} input(s) and has {1}.", Proto.Inputs, Inputs.Count));
			if (Proto.HasParameter && !int.TryParse(Parameter, out value))
				throw new WorkflowCompilerException(this, string.Format("Its parameter '{0}' is no whole number.", Parameter));

			context.Output.Append(Proto.Function).Append('(');
			if (Proto.HasParameter)
				context.Output.Append(value);
			for (int i = 0; i < Inputs.Count; i++)
			{
				if (i > 0 || Proto.HasParameter)
					context.Output.Append(',');
				Inputs[i].Compile(context);
			}
			context.Output.Append(')');
		}

		internal XElement Serialize()
		{
			return new XElement("Node", new XAttribute("Proto", Proto.Name),
				Proto.HasParameter ? new XAttribute("Parameter", Parameter) : null,
				Inputs.Select(input => input.Serialize()));
		}

		/// <summary>
		/// Throws where WorkflowNodeFactory knows no prototype of the element's name.
		/// </summary>
		internal static WorkflowNode Deserialize(XElement element)
		{
			WorkflowNode node = new WorkflowNode(WorkflowNodeFactory.Instance.Find((string)element.Attribute("Proto")));
			node.Parameter = (string)element.Attribute("Parameter") ?? node.Parameter;
			foreach (XElement input in element.Elements("Node"))
			{
				node.Inputs.Add(Deserialize(input));
			}
			return node;
		}
	}
}
