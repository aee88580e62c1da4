using System;

namespace ZenlaNia.Garvetro.Shell
{
	// The arguments of the text-editor insertion events of Delegates.cs. Nothing raises those events or reads these
	// arguments yet, so they carry no members of their own.

	public class InsertKnowledgeItemsIntoTextEditorEventArgs : EventArgs
	{
	}

	public class InsertReferencesIntoTextEditorEventArgs : EventArgs
	{
	}
}
