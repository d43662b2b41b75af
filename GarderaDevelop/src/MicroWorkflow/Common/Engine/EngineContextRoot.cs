using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Gardera.Develop.MicroWorkflow.Engine
{
	/// <summary>
	/// A compiled program, parsed against a function table: steps separated by ';', each a whole
	/// number or a call Function(argument,...).
	/// </summary>
	public class EngineContextRoot
	{
		private readonly IDictionary<string, Func<EngineSession, int[], int>> _functionTable;
		private readonly string _program;
		private readonly List<Func<EngineSession, int>> _steps = new List<Func<EngineSession, int>>();
		private int _pos;

		private EngineContextRoot(IDictionary<string, Func<EngineSession, int[], int>> functionTable, string program)
		{
			_functionTable = functionTable;
			_program = program;
		}

		/// <summary>
		/// Throws FormatException on a syntax error or a function that the table lacks.
		/// </summary>
		public static EngineContextRoot Create(IDictionary<string, Func<EngineSession, int[], int>> functionTable, string program)
		{
			EngineContextRoot root = new EngineContextRoot(functionTable, program);
			if (program.Length > 0)
			{
				do
				{
					root._steps.Add(root.ParseExpression());
				} while (root.Accept(';'));
				if (root._pos != program.Length)
					throw new FormatException(string.Format("Unexpected '{0}' at {1}.", program[root._pos], root._pos));
			}
			return root;
		}

		/// <summary>
		/// Evaluates the steps in order, each call's arguments first, and returns the last step's
		/// value; null for an empty program.
		/// </summary>
		public object Run(EngineSession session)
		{
			object result = null;
			foreach (Func<EngineSession, int> step in _steps)
			{
				result = step(session);
			}
			return result;
		}

		private Func<EngineSession, int> ParseExpression()
		{
			int start = _pos;
			Accept('-');
			while (_pos < _program.Length && char.IsLetterOrDigit(_program[_pos]))
				_pos++;
			string token = _program.Substring(start, _pos - start);

			int number;
			if (int.TryParse(token, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out number))
				return session => number;

			Func<EngineSession, int[], int> function;
			if (!_functionTable.TryGetValue(token, out function))
				throw new FormatException(string.Format("Unknown function '{0}' at {1}.", token, start));
			Expect('(');
			List<Func<EngineSession, int>> args = new List<Func<EngineSession, int>>();
			if (!Accept(')'))
			{
				do
				{
					args.Add(ParseExpression());
				} while (Accept(','));
				Expect(')');
			}
			return session => function(session, args.Select(arg => arg(session)).ToArray());
		}

		private bool Accept(char c)
		{
			if (_pos < _program.Length && _program[_pos] == c)
			{
				_pos++;
				return true;
			}
			return false;
		}

		private void Expect(char c)
		{
			if (!Accept(c))
				throw new FormatException(string.Format("'{0}' expected at {1}.", c, _pos));
		}
	}
}
