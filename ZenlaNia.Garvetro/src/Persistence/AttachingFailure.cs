/*
 * Pairs an Id with a failure reason for JSON serialization; the Type property is left out of the
 * JSON.
 */
using System;

using Newtonsoft.Json;

namespace ZenlaNia.Garvetro.Persistence
{
  public class AttachingFailure
  {
    [JsonIgnore]
    public string Type { get; set; }
    public Guid Id { get; set; }
    public AttachingFailureReason AttachingFailureReason { get; set; }
  }
}
