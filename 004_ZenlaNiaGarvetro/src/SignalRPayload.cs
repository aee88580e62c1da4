using System.Collections.Generic;

namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// Every constructor leaves AdditionalParameters non-null.
	/// </summary>
	public class SignalRPayload
	{
		public string                      ContactKey           { get; set; }
		public string                      ProjectKey           { get; set; }
		public Dictionary<string, string>  AdditionalParameters { get; set; }

		public SignalRPayload() : this(null)
		{
		}

		public SignalRPayload(string projectKey, Dictionary<string, string> additionalParameters = null) : this(additionalParameters)
		{
			ProjectKey = projectKey;
		}

		public SignalRPayload(Dictionary<string, string> parameters)
		{
			// The caller's dictionary is stored as given. Null becomes an empty dictionary.
			AdditionalParameters = parameters;

			if (AdditionalParameters == null)
				AdditionalParameters = new Dictionary<string, string>();
		}
	}
}
