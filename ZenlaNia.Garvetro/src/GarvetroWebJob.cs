/*
 * Starts a backend job with an HTTP POST and waits for its outcome, which arrives as status
 * messages matched to the job id by a callback rather than in the response. The callback writes
 * the status, properties and last message time under a lock, and a polling loop reads them. The
 * callback is registered before the POST and removed on every exit. Cancellation or a timeout asks
 * the server to cancel the job before rethrowing.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using ZenlaNia.Azure;
using ZenlaNia.ApplicationInsights;

namespace ZenlaNia.Garvetro
{
	internal class GarvetroWebJob
	{
		internal GarvetroWebJob(HttpClient client, string method)
		{
			Client = client;
			Method = method;
		}

		public HttpClient Client { get; }
		public string Method { get; }

		object _lockObj = new object();

		public async Task<IDictionary<string, string>> RunAsync(IDictionary<string, string> controllerProperties, CancellationToken cancellationToken, IProgress<PercentageAndTextProgressInfo> progress, int timeout = 60000)
		{
			AblyConnectivity.EnsureIsConnected();

			TaskStatus taskStatus = TaskStatus.Created;
			IDictionary<string, string> properties = null;
			int highestPercentageReceived = 0;
			string highestPercentageProgressText = string.Empty;
			DateTime lastProgressReceived;
			controllerProperties = controllerProperties ?? new Dictionary<string, string>();

			string jobId;
			// A caller-supplied JobId is reused; otherwise a new GUID names this run and is sent
			// with the request.
			if (!controllerProperties.ContainsKey("JobId"))
			{
				jobId = Guid.NewGuid().ToString();
				controllerProperties["JobId"] = jobId;
			}
			else
			{
				jobId = controllerProperties["JobId"];
			}
			Telemetry.SetCurrentOperationId(jobId);
			Telemetry.SetCurrentOperationName(Method);

			controllerProperties["ConnectionId"] = GarvetroEngine.AblyClient.ConnectionId;
			
			try
			{
				Guid callbackId = Guid.Empty;
				try
				{
					callbackId = GenericSignalRCallbackFactory.Register<Dictionary<string, string>>(jobId, (props) =>
					{
						if(Environment.Build == BuildType.Debug)
                        {
                            SasTraceTelemetry telemetry = new SasTraceTelemetry
							{
								Message = "AblyMessage",
								SeverityLevel = SeverityLevel.Information,
							};
							
							telemetry.Properties.AddRange(props);
							telemetry.TimeStamp = DateTimeOffset.UtcNow;
							Telemetry.TrackTrace(telemetry);						
						}
						
						// After a terminal status is recorded, later messages are dropped so the
						// outcome cannot change.
						lock(_lockObj)
						{
							switch(taskStatus)
							{
								//Has been finished, can't change status anymore
								case TaskStatus.Faulted:
								case TaskStatus.RanToCompletion:
								case TaskStatus.Canceled:
									return;
							}

							lastProgressReceived = DateTime.Now;
							properties = props;

							// Each message is expected to carry a TaskStatus entry, and its parsed
							// value drives the polling loop.
							taskStatus = properties["TaskStatus"].ParseEnum<TaskStatus>();
						}

						if(taskStatus == TaskStatus.Running)
						{


							// Keeps progress from going backwards: after a 40 message, a 30
							// message is reported as 40 with the text that came with 40.
							if(properties.TryGetValue("ProgressPercentage", out var percentageString) && Int32.TryParse(percentageString, out int percentage))
							{
								if(percentage > highestPercentageReceived)
								{
									highestPercentageReceived = percentage;
									highestPercentageProgressText = string.Empty;

									if(properties.TryGetValue("ProgressText", out var progressTextResult))
									{
										highestPercentageProgressText = progressTextResult;
									}
								}

								properties["ProgressPercentage"] = highestPercentageReceived.ToString();
								properties["ProgressText"] = highestPercentageProgressText;
							}
							progress.ReportSafe(properties);
						}
					});

					//Make sure the response has the right OperationId. So that backend requests get tracked with the operation id they belong to.
					Telemetry.SetCurrentOperationId(jobId);

					// Set before the POST so a cancellation or timeout during the request still
					// triggers the server-side cancel.
					taskStatus = TaskStatus.WaitingForActivation;
					await GarvetroWebApiClient.PostToGarvetroApiAsJsonAsync(Client, Method, JObject.FromObject(controllerProperties), cancellationToken, false);
					// The timeout counts from the latest message, starting once the request
					// returns.
					lastProgressReceived = DateTime.Now;

					while(taskStatus.IsActive())
					{
						cancellationToken.ThrowIfCancellationRequested();
						// With the default 60000, more than 60 seconds without a message throws;
						// zero or less waits indefinitely.
						await Task.Delay(100);

						if(timeout > 0 && lastProgressReceived.AddMilliseconds(timeout) < DateTime.Now)
						{
							throw new TimeoutException();
						}
					}

					// Faulted or Canceled turns the last properties into an exception; any other
					// final status returns them.
					switch(taskStatus)
					{
						case TaskStatus.Faulted:
						case TaskStatus.Canceled:
							throw GarvetroWebJobException.FromProperties(properties);
					}

					return properties;
				}
				finally
				{
					// Removes the callback on success and on every exception.
					GenericSignalRCallbackFactory.Unregister(callbackId);
				}
			}
			catch(Exception e) when (e is OperationCanceledException || e is TimeoutException)
			{
				// Cancel is only requested while the job may still be running and a ProjectKey is
				// present.
				if(taskStatus == TaskStatus.WaitingForActivation || taskStatus == TaskStatus.Running)
				{
					if(controllerProperties.ContainsKey("ProjectKey"))
					{
						controllerProperties["JobId"] = jobId;
						try
						{
							// A fresh one-second token is used because the caller's token may
							// already be cancelled.
							await GarvetroWebApiClient.PostToGarvetroApiAsJsonAsync(Client, "cancelWorkerRoleJob", JObject.FromObject(controllerProperties), new CancellationTokenSource(1000).Token, false);
						}
						catch
						{
							//Either the server cancelled it or we have network issues/locale timeout/whatever and the job will be cancelled either way. No harm done.
						}
					}
				}
				throw;
			}
		}

	}
}
