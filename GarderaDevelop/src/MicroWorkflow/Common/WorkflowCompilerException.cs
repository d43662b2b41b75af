using System;

namespace Gardera.Develop.MicroWorkflow.Common
{
	/// <summary>
	/// Thrown by Compile for the node that cannot be compiled.
	/// </summary>
	public class WorkflowCompilerException : Exception
	{
		public WorkflowCompilerException(WorkflowNode sourceNode, string message)
			: base(message)
		{
			SourceNode = sourceNode;
		}

		public WorkflowNode SourceNode { get; private set; }
	}
}
