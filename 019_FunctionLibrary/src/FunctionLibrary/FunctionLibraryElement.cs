/*
 * Holds one library function's name and signature. GetEditorReference builds an editor reference
 * from the signature alone. Disposing clears both strings once, and any later Dispose call returns
 * at once.
 */
using Kernel.Messages;
using Kernel.Tag;
using System;

namespace FunctionLibrary
{
    public class FunctionLibraryElement : IReferencedObject, IDisposable
    {
        private string _Signature;
        private string _FunctionName;
        private bool _disposed = false;

        public string Signature
        {
            get
            {
                return _Signature;
            }
            set
            {
                _Signature = value;
            }

        }

        public string FunctionName
        {
            get
            {
                return _FunctionName;
            }
            set
            {
                _FunctionName = value;
            }
        }

        public EditorReference GetEditorReference()
        {
            // The reference depends only on the signature, so two functions with equal signatures
            // produce equal references.
            return new FunctionLibraryEditorReference(this.Signature);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls harmless.
            if (_disposed)
                return;

            if (disposing)
            {
                _FunctionName = null;
                _Signature = null;
            }

            _disposed = true;
        }
    }
}
