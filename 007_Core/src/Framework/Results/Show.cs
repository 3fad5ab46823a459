namespace Core.Framework.Results
{
    /// <summary>
    /// Results that show a tool pane or a document, for use in coroutines.
    /// </summary>
    public static class Show
    {
        public static ShowToolResult<TTool> Tool<TTool>() where TTool : ITool
        {
            return new ShowToolResult<TTool>();
        }

        public static ShowDocumentResult<TDocument> Document<TDocument>() where TDocument : IDocument
        {
            return new ShowDocumentResult<TDocument>();
        }
    }
}
