using System.Collections.Generic;
using Gardera.Develop.MicroWorkflow.Common;

namespace Gardera.Develop.MicroWorkflow.Core
{
	/// <summary>
	/// The items of the designer's toolbar.
	/// </summary>
	public class EditingToolbar : List<ToolbarItem>
	{
		/// <summary>
		/// Puts every item into its state for "nothing selected".
		/// </summary>
		public void ResetState()
		{
			Update(null);
		}

		internal void Update(WorkflowNode selected)
		{
			ForEach(item => item.Update(selected));
		}
	}
}
