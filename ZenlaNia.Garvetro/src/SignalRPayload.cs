/*
 * Holds the data carried by a SignalR hub message: who sent it, which project it concerns,
 * free-form string parameters, and typed fields for changeset, save permission, users and chat.
 * Every constructor ends by running the dictionary constructor.
 */
using System.Collections.Generic;

namespace ZenlaNia.Garvetro
{
	public class SignalRPayload
	{
		public string                      ContactKey           { get; set; }
		public string                      ProjectKey           { get; set; }
		public Dictionary<string, string>  AdditionalParameters { get; set; }

		// The further keys of a hub message's properties (SignalRClient reads them by these names).
		public long                        Changeset            { get; set; }
		public bool                        IsProjectSaveEnabled { get; set; }
		public IEnumerable<CloudUserInfo>  ProjectUsers         { get; set; }
		public ChatMessage                 ChatMessage          { get; set; }

		/// <summary>
		/// Ends with an empty AdditionalParameters dictionary and no ProjectKey.
		/// </summary>
		public SignalRPayload() : this(null)
		{
		}

		public SignalRPayload(string projectKey, Dictionary<string, string> additionalParameters = null) : this(additionalParameters)
		{
			ProjectKey = projectKey;
		}

		public SignalRPayload(Dictionary<string, string> parameters)
		{
			AdditionalParameters = parameters;

			// A null argument is replaced, so callers can add parameters right after construction
			// without a null check.
			if (AdditionalParameters == null)
				AdditionalParameters = new Dictionary<string, string>();
		}
	}
}
