/*
 * Holds a tag-list error entry: a message, a tag and a ReplaceComm flag that starts true. Each
 * property setter raises PropertyChanged with that property's name. Equality compares only the
 * tags. Disposing releases the tag and clears the fields, and it does this once.
 */
using System;
using System.ComponentModel;

namespace Editors.Controls;

#pragma warning disable 1591

public class TagsListErrorItem : INotifyPropertyChanged, IEquatable<TagsListErrorItem>, IDisposable
{
    protected bool _replaceComm;
    protected string _message;
    protected TagsListItem _tag;
    private bool _isDisposed;

    public bool ReplaceComm
    {
        get => _replaceComm;
        set
        {
            _replaceComm = value;
            OnPropertyChanged("ReplaceComm");
        }
    }
    
    public string Message
    {
        get => _message;
        set
        {
            _message = value;
            OnPropertyChanged("Message");
        }
    }

    public TagsListItem Tag {
        get => _tag;
        set
        {
            _tag = value;
            OnPropertyChanged("Tag");
        }
    }

    private void OnPropertyChanged(string name)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    /// <summary>
    /// ReplaceComm is set through the field, so no PropertyChanged event is raised during
    /// construction.
    /// </summary>
    public TagsListErrorItem()
    {
        _replaceComm = true;
    }
    
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Two items are equal when their tags are equal, whatever their Message or ReplaceComm values.
    /// </summary>
    public bool Equals(TagsListErrorItem other)
    {
        return Tag.Equals(other.Tag);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        // Later Dispose calls return here, so the tag is disposed at most once.
        if (_isDisposed) return;
        if (disposing)
        {
            _tag?.Dispose();
            _tag = null;
            _message = null;
        }

        _isDisposed = true;
    }
}
