namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>
	/// A picker's request, sent by its name in the pipe message's Message field (the browser picker's
	/// GarvetroBridge.PickerActionType sends the same names).
	/// </summary>
	internal enum PickerActionType
	{
		AddReferenceTitleData,
		Import,
		DuplicateCheck,
		GetTransformer,
		GetTransformerCount,
		GetISBNTransformer,
		GetISBNTransformerCount,
	}
}
