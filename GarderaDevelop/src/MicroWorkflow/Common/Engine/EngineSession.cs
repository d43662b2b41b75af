namespace Gardera.Develop.MicroWorkflow.Engine
{
	/// <summary>
	/// One run of a program: the device context that the functions read and write.
	/// </summary>
	public class EngineSession
	{
		public EngineSession(object deviceContext)
		{
			DeviceContext = deviceContext;
		}

		public object DeviceContext { get; private set; }
	}
}
