/*
 * Scans a text for tag references. A reference starts with an '@' followed by a letter or
 * underscore, and each one becomes an ITagItem through the virtual CreateTagItem, so a subclass
 * can return its own item type. The scan position is kept in _position between MoveNext calls, and
 * Reset returns it to the start. Dispose disposes only the current item and sets the text to null,
 * after which MoveNext always returns false.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Kernel.Tag
{
    /// <summary>
    /// Walks the tag references of a text ("@Name", "@Folder/Name[1,@i].Member.Prop") and
    /// gives each as an ITagItem, resolved against the tag documents (or against the manager
    /// given). Subclasses choose the kind of item through CreateTagItem.
    /// </summary>
    public class TagEnumerator : IEnumerator<ITagItem>, IDisposable, IEnumerator
    {
        /// <summary>
        /// Set to "" by the constructor when null is passed, and set to null only by Dispose.
        /// </summary>
        protected string _code;
        protected int _position;
        protected TagManager _tm;
        /// <summary>
        /// Never null; a missing dictionary is replaced by an empty one, and the same instance is
        /// handed to every item.
        /// </summary>
        protected Dictionary<string, string> _screenTagsDic;
        protected ITagItem _current;
        protected bool _disposed;

        public TagEnumerator(string code)
            : this(code, null, null)
        {
        }

        public TagEnumerator(string code, Dictionary<string, string> screenTagsDic)
            : this(code, null, screenTagsDic)
        {
        }

        public TagEnumerator(string code, TagManager tm, Dictionary<string, string> screenTagsDic)
        {
            _code = code ?? "";
            _tm = tm;
            _screenTagsDic = screenTagsDic ?? new Dictionary<string, string>();
        }

        public Dictionary<string, string> ScreenTagsDic
        {
            get { return _screenTagsDic; }
        }

        public string Code
        {
            get { return _code; }
        }

        public ITagItem Current
        {
            get { return _current; }
        }

        object IEnumerator.Current
        {
            get { return _current; }
        }

        /// <summary>
        /// Moves to the next '@' followed by a name. The reference runs over name characters,
        /// '/', '.', and whole bracketed indexes (which may hold references themselves); a
        /// trailing '.' is not part of it.
        /// </summary>
        public bool MoveNext()
        {
            if (_code == null)
                return false;

            while (true)
            {
                int start = _code.IndexOf('@', _position);
                if (start < 0)
                {
                    _position = _code.Length;
                    return false;
                }

                int c = start + 1;
                // An '@' at the end of the text, or one not followed by a letter or underscore, is
                // skipped and the search resumes just after it. So "@@x" yields "@x", which starts
                // at the second '@'.
                if (c >= _code.Length || !(char.IsLetter(_code[c]) || _code[c] == '_'))
                {
                    _position = c;
                    continue;
                }

                // Once inside brackets, every character counts as part of the reference, including
                // spaces, commas and nested '@'. An unclosed '[' therefore runs the reference to
                // the end of the text.
                int depth = 0;
                while (c < _code.Length)
                {
                    char ch = _code[c];
                    if (depth > 0)
                    {
                        if (ch == '[')
                            depth++;
                        else if (ch == ']')
                            depth--;
                    }
                    else if (ch == '[')
                        depth++;
                    else if (!(char.IsLetterOrDigit(ch) || ch == '_' || ch == '/' || ch == '.'))
                        break;
                    c++;
                }

                int end = c;
                // In "see @Tank.Level." the scan takes the final dot and stops at the end of the
                // text. end then steps back over that dot, giving "@Tank.Level".
                while (end > start + 1 && _code[end - 1] == '.')
                    end--;

                // _position is set to c, so the next search starts after the whole scanned span.
                // References nested inside brackets are therefore never returned on their own.
                _position = c;
                _current = CreateTagItem(_code.Substring(start, end - start), start, _tm, _screenTagsDic);
                return true;
            }
        }

        /// <summary>
        /// This does not revive a disposed enumerator: after Dispose, _code is still null and
        /// MoveNext still returns false.
        /// </summary>
        public void Reset()
        {
            _position = 0;
            _current = null;
        }

        protected virtual ITagItem CreateTagItem(string tag, int pos, TagManager tm, Dictionary<string, string> screenTagsDic)
        {
            return new TagItem(tag, pos, tm, screenTagsDic);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;
            // Only the current item is disposed; items returned earlier are left to the caller.
            if (disposing && _current is IDisposable)
                ((IDisposable)_current).Dispose();
            _current = null;
            _code = null;
            _disposed = true;
        }
    }
}
