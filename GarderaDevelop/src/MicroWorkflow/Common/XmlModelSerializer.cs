using System.IO;
using System.Xml.Linq;

namespace Gardera.Develop.MicroWorkflow.Common
{
	/// <summary>
	/// Holds a model as an XML document: the target declarations or a project file.
	/// </summary>
	public class XmlModelSerializer
	{
		/// <summary>
		/// A null document starts an empty one, which Serialize fills and Save writes.
		/// </summary>
		public XmlModelSerializer(XDocument document)
		{
			Document = document ?? new XDocument();
		}

		internal XDocument Document { get; private set; }

		public static XmlModelSerializer Create(Stream stream)
		{
			return new XmlModelSerializer(XDocument.Load(stream));
		}

		public void Save(Stream stream)
		{
			Document.Save(stream);
		}
	}
}
