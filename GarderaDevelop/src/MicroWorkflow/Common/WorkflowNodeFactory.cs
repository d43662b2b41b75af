using System.Collections.Generic;
using System.Xml.Linq;

namespace Gardera.Develop.MicroWorkflow.Common
{
	/// <summary>
	/// The node prototypes of the target, loaded from its declarations.
	/// </summary>
	public class WorkflowNodeFactory
	{
		public static readonly WorkflowNodeFactory Instance = new WorkflowNodeFactory();

		private readonly List<NodePrototype> _prototypes = new List<NodePrototype>();

		public IList<NodePrototype> Prototypes
		{
			get
			{
				return _prototypes.AsReadOnly();
			}
		}

		/// <summary>
		/// Replaces the prototypes with the Node elements of the declarations.
		/// </summary>
		public void LoadTargetDeclarations(XmlModelSerializer serializer)
		{
			_prototypes.Clear();
			foreach (XElement element in serializer.Document.Root.Elements("Node"))
			{
				_prototypes.Add(new NodePrototype
				{
					Name = (string)element.Attribute("Name"),
					Function = (string)element.Attribute("Function"),
					Inputs = (int?)element.Attribute("Inputs") ?? 0,
					DefaultParameter = (string)element.Attribute("Parameter"),
				});
			}
		}

		/// <summary>
		/// Throws KeyNotFoundException when the target declares no prototype of that name.
		/// </summary>
		public NodePrototype Find(string name)
		{
			NodePrototype proto = _prototypes.Find(p => p.Name == name);
			if (proto == null)
				throw new KeyNotFoundException(string.Format("The target declares no node '{0}'.", name));
			return proto;
		}
	}
}
