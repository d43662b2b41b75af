namespace Gardera.Develop.MicroWorkflow.Core
{
	/// <summary>
	/// A field to validate: the validator sets ErrorMessage where the field's value is wrong.
	/// </summary>
	public class ValidationErrorArgs
	{
		public ValidationErrorArgs(string fieldName)
		{
			FieldName = fieldName;
		}

		public string FieldName { get; private set; }

		public string ErrorMessage { get; set; }
	}
}
