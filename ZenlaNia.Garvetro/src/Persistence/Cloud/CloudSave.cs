/*
 * Turns save failures into HTTP error responses that Web API returns to the client as they are,
 * because CloudSaveException derives from HttpResponseException. Each CloudSaveExceptionCode is
 * mapped to a status code and a message. The reason phrase of the response is the code's name.
 * ToCloudSaveExceptionCodes maps a SqlException to codes by its error number and, for duplicate
 * keys, by the affected table. ToCloudSaveException then wraps the first of those codes in the
 * same kind of response that Throw builds. SQL errors without a mapping are rethrown unchanged.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;

using Resources = ZenlaNia.Resources;

using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro.Persistence.Cloud
{
	/// <summary>
	/// Code is set only through the internal constructor; the public constructor leaves it at the
	/// enum's default value.
	/// </summary>
	public class CloudSaveException : HttpResponseException
	{
		internal CloudSaveException(HttpResponseMessage response, CloudSaveExceptionCode code)
			: this(response)
		{
			Code = code;
		}

		public CloudSaveException(HttpResponseMessage response)
			: base(response)
		{
		}

		internal CloudSaveExceptionCode Code { get; }
	}

	internal static class CloudSaveExceptionUtility
	{
		/// <summary>
		/// This extension never returns normally; for example, UpdateConflict.Throw() sends 412
		/// Precondition Failed with reason phrase "UpdateConflict" and the generic error message.
		/// </summary>
		public static void Throw(this CloudSaveExceptionCode code)
		{
			// The code name becomes the HTTP reason phrase and the localized message becomes the
			// body.
			var response = new HttpResponseMessage(code.GetHttpStatusCode()) { Content = new StringContent(code.GetMessage()), ReasonPhrase = code.ToString() };
			throw new CloudSaveException(response, code);
		}

		/// <summary>
		/// Any code not listed here, such as DuplicateBibTeXKey, falls through to 500 Internal
		/// Server Error.
		/// </summary>
		public static HttpStatusCode GetHttpStatusCode(this CloudSaveExceptionCode code)
		{
			switch (code)
			{
				case CloudSaveExceptionCode.ChangesetMismatch:
					return HttpStatusCode.ExpectationFailed;

				case CloudSaveExceptionCode.DuplicateKeyword:
                case CloudSaveExceptionCode.DuplicateGroup:
				case CloudSaveExceptionCode.DuplicateLibrary:
				case CloudSaveExceptionCode.DuplicatePeriodical:
				case CloudSaveExceptionCode.DuplicatePerson:
				case CloudSaveExceptionCode.DuplicatePublisher:
				case CloudSaveExceptionCode.DuplicateSeriesTitle:
					// Duplicate-name conflicts are reported as server errors rather than as client
					// errors.
					return HttpStatusCode.InternalServerError;

				case CloudSaveExceptionCode.StringValueTooLarge:
					return HttpStatusCode.RequestEntityTooLarge;

				case CloudSaveExceptionCode.UpdateConflict:
					return HttpStatusCode.PreconditionFailed;
			}

			return HttpStatusCode.InternalServerError;
		}

		/// <summary>
		/// Only DuplicateKeyword has its own localized message; every other code gets the generic
		/// error string.
		/// </summary>
		public static string GetMessage(this CloudSaveExceptionCode code)
		{
			switch (code)
			{
				case CloudSaveExceptionCode.DuplicateKeyword:
					return Resources.Strings.DuplicateKeywordException;
			}

			return Resources.Strings.Error;
		}

		public static CloudSaveException ToCloudSaveException(this SqlException exception, TableDescriptorId? table = null)
		{
			// First() assumes at least one code; a unique-index violation on a table other than
			// Reference yields an empty list and makes this throw.
			var code = ToCloudSaveExceptionCodes(exception, table).First();
			// Builds the same response as Throw but returns the exception, so the caller chooses
			// where to throw it.
			var response = new HttpResponseMessage(code.GetHttpStatusCode()) { Content = new StringContent(code.GetMessage()), ReasonPhrase = code.ToString() };
			return new CloudSaveException(response, code);
		}

		/// <summary>
		/// Each branch adds at most one code, so the list never holds more than one entry.
		/// </summary>
		public static List<CloudSaveExceptionCode> ToCloudSaveExceptionCodes(this SqlException exception, TableDescriptorId? table = null)
		{
			var exceptionCodes = new List<CloudSaveExceptionCode>();

			switch ((SqlExceptionNumber)exception.Number)
			{
				case SqlExceptionNumber.ViolationOfConstraintCannotInsertDuplicateKey:                    
                    // With a null table no case matches, so a duplicate-key error without a table
                    // is rethrown as the original SqlException.
                    switch (table)
					{
						case TableDescriptorId.Keyword:
							exceptionCodes.Add(CloudSaveExceptionCode.DuplicateKeyword);
							break;

                        case TableDescriptorId.Group:
							exceptionCodes.Add(CloudSaveExceptionCode.DuplicateGroup);
							break;

						case TableDescriptorId.Library:
							exceptionCodes.Add(CloudSaveExceptionCode.DuplicateLibrary);
							break;

						case TableDescriptorId.Periodical:
							exceptionCodes.Add(CloudSaveExceptionCode.DuplicatePeriodical);
							break;

						case TableDescriptorId.Person:
							exceptionCodes.Add(CloudSaveExceptionCode.DuplicatePerson);
							break;

						case TableDescriptorId.Publisher:
							exceptionCodes.Add(CloudSaveExceptionCode.DuplicatePublisher);
							break;

						case TableDescriptorId.SeriesTitle:
							exceptionCodes.Add(CloudSaveExceptionCode.DuplicateSeriesTitle);
							break;
					}
					// A duplicate key on a table with no mapped code rethrows the original
					// SqlException.
					if (!exceptionCodes.Any()) throw exception;
					break;

				case SqlExceptionNumber.UpdateConflict:
					exceptionCodes.Add(CloudSaveExceptionCode.UpdateConflict);
					break;

				case SqlExceptionNumber.ViolationOfUniqueIndexCannotInsertDuplicateKey:
					// The type pattern also rejects a null table, and in that case no code is
					// added.
					if (table is TableDescriptorId temp && temp == TableDescriptorId.Reference) exceptionCodes.Add(CloudSaveExceptionCode.DuplicateBibTeXKey);
					break;

				default:
					// Any other SQL error number is rethrown unchanged rather than mapped to a
					// code.
					throw exception;
			}


			return exceptionCodes;

		}
	}
}
