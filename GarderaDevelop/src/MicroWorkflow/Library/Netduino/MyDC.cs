namespace Gardera.Develop.MicroWorkflow.Library.Netduino
{
	/// <summary>
	/// The device context of a Netduino board: the ports that the workflow functions read and write.
	/// </summary>
	public class MyDC
	{
		public MyDC()
		{
			OutputPorts = new OutputPort[8];
			InputPorts = new InputPort[6];
			AnalogPorts = new AnalogInput[6];
		}

		public OutputPort OnboardLed { get; set; }

		public OutputPort[] OutputPorts { get; private set; }

		public InputPort[] InputPorts { get; private set; }

		public AnalogInput[] AnalogPorts { get; private set; }
	}
}
