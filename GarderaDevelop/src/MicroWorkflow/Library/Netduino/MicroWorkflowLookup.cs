using System;
using System.Collections.Generic;
using Gardera.Develop.MicroWorkflow.Engine;

namespace Gardera.Develop.MicroWorkflow.Library.Netduino
{
	/// <summary>
	/// The engine functions that TargetDeclaration.xml names, working on the session's MyDC. A port
	/// number or constant comes first; values are whole numbers, 0 is false.
	/// </summary>
	public static class MicroWorkflowLookup
	{
		public static readonly IDictionary<string, Func<EngineSession, int[], int>> FunctionTable =
			new Dictionary<string, Func<EngineSession, int[], int>>
			{
				{ "Led", (s, a) => Write(Board(s).OnboardLed, a[0]) },
				{ "Out", (s, a) => Write(Board(s).OutputPorts[a[0]], a[1]) },
				{ "In", (s, a) => Board(s).InputPorts[a[0]].State ? 1 : 0 },
				{ "Adc", (s, a) => Board(s).AnalogPorts[a[0]].Value },
				{ "Const", (s, a) => a[0] },
				{ "Not", (s, a) => a[0] == 0 ? 1 : 0 },
				{ "And", (s, a) => a[0] != 0 && a[1] != 0 ? 1 : 0 },
				{ "Or", (s, a) => a[0] != 0 || a[1] != 0 ? 1 : 0 },
				{ "Gt", (s, a) => a[0] > a[1] ? 1 : 0 },
			};

		private static MyDC Board(EngineSession session)
		{
			return (MyDC)session.DeviceContext;
		}

		/// <summary>
		/// Sets the port on for a non-zero value and passes the value on.
		/// </summary>
		private static int Write(OutputPort port, int value)
		{
			port.State = value != 0;
			return value;
		}
	}
}
