using System.Collections.Generic;
using Kernel.Helpers;
using Kernel.Messages;

namespace Editors
{
    /// <summary>
    /// Asks the listeners for the words they reserve, filled into the dictionary by kind.
    /// </summary>
    public delegate void UpdateReservedWordsEnvetHandler(object sender, Dictionary<ReservedWordsErrors, List<string>> reservedWords);

    /// <summary>
    /// A document moved from oldDocPath to newDocPath.
    /// </summary>
    public delegate void RenameDocumentHandler(string newDocPath, string oldDocPath);

    /// <summary>
    /// A document replaced an existing one of the same name.
    /// </summary>
    public delegate void ReplaceExistentHandler(AbstractDocument document);

    /// <summary>
    /// Answers whether another open document has the same file name.
    /// </summary>
    public delegate bool CheckFileSameNameOpenedHandler(AbstractDocument document);

    /// <summary>
    /// The validation of a document ended with these messages.
    /// </summary>
    public delegate void FinalizeValidationHandler(List<MessageData> errors);

    public abstract partial class AbstractDocument
    {
        /// <summary>
        /// A channel document was created at newDocPath under the folder parentPath.
        /// </summary>
        public delegate void CreateChannelHandler(string newDocPath, string parentPath);
    }
}
