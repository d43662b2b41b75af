namespace Gardera.Develop.MicroWorkflow.Common
{
	/// <summary>
	/// A kind of node that the target declares: the name shown, the engine function it compiles
	/// to, how many inputs it takes and, where it takes a whole-number parameter, its default.
	/// </summary>
	public class NodePrototype
	{
		public string Name { get; internal set; }

		public string Function { get; internal set; }

		public int Inputs { get; internal set; }

		/// <summary>
		/// Null where the prototype takes no parameter.
		/// </summary>
		public string DefaultParameter { get; internal set; }

		public bool HasParameter
		{
			get
			{
				return DefaultParameter != null;
			}
		}
	}
}
