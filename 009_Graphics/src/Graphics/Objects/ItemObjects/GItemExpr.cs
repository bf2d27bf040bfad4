using System.Runtime.Serialization;

namespace Graphics.Objects.ItemObjects
{
    /// <summary>
    /// The expression of a multi-tag viewer cell (and of a brush shown in one): declared nowhere in the
    /// first commit, written from its callers. It is a GExpr whose parameters (checkParameters) stand for
    /// the row's tag, so GExpr's checks let them pass for it.
    /// </summary>
    [DataContract(Name = "GItemExpr", Namespace = "Graphics.Objects.ItemObjects")]
    public class GItemExpr : GExpr
    {
        public GItemExpr()
        {
        }

        /// <summary>
        /// isLoading false: made in code, not read from a saved screen (GExpr starts in the loading
        /// state the serializer leaves it in).
        /// </summary>
        public GItemExpr(bool isLoading)
        {
            _isLoading = isLoading;
        }
    }
}
