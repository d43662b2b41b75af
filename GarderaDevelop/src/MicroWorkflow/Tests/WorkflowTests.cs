/*
 * Tests the model, compiler and engine together. The static constructor loads the target
 * declarations into the shared WorkflowNodeFactory once. Node and Sample build workflows from
 * prototype names, and Compile turns a WorkflowRoot into program text. The tests round-trip that
 * text through XML, run it against a simulated MyDC, and check the failure of each stage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Gardera.Develop.MicroWorkflow.Common;
using Gardera.Develop.MicroWorkflow.Engine;
using Gardera.Develop.MicroWorkflow.Library.Netduino;
using Xunit;

namespace Gardera.Develop.MicroWorkflow.Tests
{
	/// <summary>
	/// The model, compiler and engine joined as MainWindow joins them.
	/// </summary>
	public class WorkflowTests
	{
		/// <summary>
		/// The text Sample must compile to; the tests expect each prototype name to compile to the
		/// function shown, such as Greater than to Gt.
		/// </summary>
		private const string Program = "Led(Not(In(0)));Out(3,Gt(Adc(2),Const(512)))";

		static WorkflowTests()
		{
			// As ThisLoaded loads the declarations.
			using (Stream strm = typeof(MyDC).Assembly.GetManifestResourceStream("Gardera.Develop.MicroWorkflow.Library.Netduino.TargetDeclaration.xml"))
			{
				// The factory is a static singleton, so every test reads the prototypes loaded
				// here.
				WorkflowNodeFactory.Instance.LoadTargetDeclarations(XmlModelSerializer.Create(strm));
			}
		}

		private static WorkflowNode Node(string name, string parameter, params WorkflowNode[] inputs)
		{
			// The given parameter replaces the default, but HasParameter still follows the
			// prototype, so passing null to a prototype that takes a parameter makes Compile fail.
			WorkflowNode node = new WorkflowNode(WorkflowNodeFactory.Instance.Find(name)) { Parameter = parameter };
			foreach (WorkflowNode input in inputs)
				node.Inputs.Add(input);
			return node;
		}

		private static WorkflowRoot Sample()
		{
			WorkflowRoot root = new WorkflowRoot();
			root.Steps.Add(Node("Onboard LED", null, Node("Not", null, Node("Digital input", "0"))));
			root.Steps.Add(Node("Digital output", "3", Node("Greater than", null, Node("Analog input", "2"), Node("Constant", "512"))));
			return root;
		}

		private static string Compile(WorkflowRoot root)
		{
			CompilerContext context = new CompilerContext();
			root.Compile(context);
			return context.ToString();
		}

		[Fact]
		public void DeclarationsLoadAndEachFunctionIsInTheTable()
		{
			IList<NodePrototype> prototypes = WorkflowNodeFactory.Instance.Prototypes;
			// Nine matches the entries of MicroWorkflowLookup.FunctionTable; any Function missing
			// from it would make EngineContextRoot reject it as unknown.
			Assert.Equal(9, prototypes.Count);
			Assert.All(prototypes, p => Assert.True(MicroWorkflowLookup.FunctionTable.ContainsKey(p.Function), p.Function));
		}

		[Fact]
		public void SavedWorkflowOpensAndCompilesToTheSameProgram()
		{
			// As ProjectSave writes and ProjectOpen reads a file.
			XmlModelSerializer createProject = new XmlModelSerializer(null);
			Sample().Serialize(createProject);
			MemoryStream file = new MemoryStream();
			createProject.Save(file);

			WorkflowRoot opened = new WorkflowRoot();
			// ToArray copies the saved bytes into a new stream at position 0, because Save left
			// the first stream at its end.
			opened.Deserialize(XmlModelSerializer.Create(new MemoryStream(file.ToArray())));
			Assert.Equal(Program, Compile(opened));
		}

		[Fact]
		public void OpeningAnUnknownNodeFails()
		{
			MemoryStream file = new MemoryStream(System.Text.Encoding.UTF8.GetBytes("<Workflow><Node Proto=\"Servo\" /></Workflow>"));
			Assert.Throws<KeyNotFoundException>(() => new WorkflowRoot().Deserialize(XmlModelSerializer.Create(file)));
		}

		[Fact]
		public void SimulatedRunWritesThePortsAndReturnsTheLastValue()
		{
			// As MenuSimRunClick sets up the board.
			MyDC dc = new MyDC();
			dc.OnboardLed = new OutputPort();
			for (int i = 0; i < 8; i++)
				dc.OutputPorts[i] = new OutputPort { State = true };
			for (int i = 0; i < 6; i++)
			{
				dc.InputPorts[i] = new InputPort();
				dc.AnalogPorts[i] = new AnalogInput();
			}
			dc.AnalogPorts[2].Value = 500;

			// In(0) is 0, so Not gives 1 and the LED turns on; Adc(2) gives 500, which is not
			// greater than 512, so Gt gives 0, and Out(3,0) turns port 3 off and returns 0, the
			// value of the last step.
			object value = EngineContextRoot.Create(MicroWorkflowLookup.FunctionTable, Compile(Sample())).Run(new EngineSession(dc));

			Assert.Equal(0, value);
			Assert.True(dc.OnboardLed.State);
			Assert.False(dc.OutputPorts[3].State);
			Assert.True(dc.OutputPorts[2].State);
		}

		[Fact]
		public void EmptyWorkflowCompilesToNothingAndRunsToNull()
		{
			string program = Compile(new WorkflowRoot());
			Assert.Equal("", program);
			// An empty program gives Create no steps, so Run returns its initial null.
			Assert.Null(EngineContextRoot.Create(MicroWorkflowLookup.FunctionTable, program).Run(new EngineSession(new MyDC())));
		}

		[Fact]
		public void NodeMissingAnInputFailsNamingThatNode()
		{
			WorkflowNode gt = Node("Greater than", null, Node("Constant", "1"));
			WorkflowRoot root = new WorkflowRoot();
			root.Steps.Add(Node("Onboard LED", null, gt));
			// The outer LED node passes its own checks. Greater than has one of its two inputs, so
			// it throws and names itself, not its parent.
			WorkflowCompilerException e = Assert.Throws<WorkflowCompilerException>(() => Compile(root));
			Assert.Same(gt, e.SourceNode);
			Assert.Equal("Greater than", e.SourceNode.Proto.Name);
		}

		[Fact]
		public void ParameterThatIsNoWholeNumberFails()
		{
			WorkflowNode input = Node("Digital input", "2.5");
			WorkflowRoot root = new WorkflowRoot();
			root.Steps.Add(Node("Onboard LED", null, input));
			// int.TryParse refuses 2.5.
			Assert.Same(input, Assert.Throws<WorkflowCompilerException>(() => Compile(root)).SourceNode);
		}

		[Theory]
		[InlineData("Led(Blink(1))")]
		[InlineData("Led(In(0)")]
		[InlineData("Led(In(0))x")]
		public void EngineRefusesABadProgram(string program)
		{
			// Blink is not in the table; the closing ')' of Led is missing; the x after a complete
			// step is left unread.
			Assert.Throws<FormatException>(() => EngineContextRoot.Create(MicroWorkflowLookup.FunctionTable, program));
		}
	}
}
