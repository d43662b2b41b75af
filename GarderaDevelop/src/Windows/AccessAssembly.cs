/*
 * Reads the company, product and version of an assembly through reflection. ApplicationDetails
 * wraps the process's entry assembly and is created once, on the first use of the class.
 */
using System.Reflection;

namespace Gardera.Develop
{
	/// <summary>
	/// The attributes of an assembly; ApplicationDetails reads those of the program.
	/// </summary>
	public class AccessAssembly
	{
		public static readonly AccessAssembly ApplicationDetails = new AccessAssembly(Assembly.GetEntryAssembly());

		private readonly Assembly _assembly;

		private AccessAssembly(Assembly assembly)
		{
			_assembly = assembly;
		}

		public string CompanyName
		{
			get
			{
				return _assembly.GetCustomAttribute<AssemblyCompanyAttribute>().Company;
			}
		}

		public string ProductName
		{
			get
			{
				return _assembly.GetCustomAttribute<AssemblyProductAttribute>().Product;
			}
		}

		public string Version
		{
			get
			{
				// Comes from the assembly name, not from an attribute.
				return _assembly.GetName().Version.ToString();
			}
		}
	}
}
