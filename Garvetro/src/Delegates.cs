/*
 * Declares handler signatures for events that insert knowledge items or references into a text
 * editor.
 */
namespace ZenlaNia.Garvetro.Shell
{
    public delegate void InsertKnowledgeItemsIntoTextEditorEventHandler(object sender, InsertKnowledgeItemsIntoTextEditorEventArgs e);

    public delegate void InsertReferencesIntoTextEditorEventHandler(object sender, InsertReferencesIntoTextEditorEventArgs e);
}
