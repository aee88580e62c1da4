using System;

namespace ZenlaNia.Garvetro.DataExchange.Export.Nvivo.Models
{
	/// <summary>A folder of the NVivo project (sources, memos, classifications), under a parent folder.</summary>
	public class Folder
	{
		public Guid Id { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public Guid ParentId { get; set; }
		/// <summary>The NVivo item type of the folder (0 a plain folder, 51 a source classification).</summary>
		public int TypeId { get; set; }
	}
}
