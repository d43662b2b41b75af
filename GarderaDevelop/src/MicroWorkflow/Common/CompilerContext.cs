using System.Text;

namespace Gardera.Develop.MicroWorkflow.Common
{
	/// <summary>
	/// Collects the compiled program; ToString gives its text.
	/// </summary>
	public class CompilerContext
	{
		internal readonly StringBuilder Output = new StringBuilder();

		public override string ToString()
		{
			return Output.ToString();
		}
	}
}
