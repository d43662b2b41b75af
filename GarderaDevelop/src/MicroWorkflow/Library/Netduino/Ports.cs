// Stand-ins for the ports of the Netduino board, for the simulated run: each keeps its state in
// memory, where the workflow functions and the simulation read and set it.
namespace Gardera.Develop.MicroWorkflow.Library.Netduino
{
	public class OutputPort
	{
		public bool State { get; set; }
	}

	public class InputPort
	{
		public bool State { get; set; }
	}

	public class AnalogInput
	{
		/// <summary>
		/// The converted value, 0 to 1023.
		/// </summary>
		public int Value { get; set; }
	}
}
