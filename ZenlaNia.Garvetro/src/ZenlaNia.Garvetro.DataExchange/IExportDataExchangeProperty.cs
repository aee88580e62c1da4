namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>
	/// Marks the properties that describe an export, so saved exports can be told from imports.
	/// </summary>
	public interface IExportDataExchangeProperty
	{
		Transformer Transformer { get; set; }
	}
}
