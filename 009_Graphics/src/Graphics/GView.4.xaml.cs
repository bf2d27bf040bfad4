using Editors;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Graphics;

public partial class GView : Grid, IView, ISelectable, IDisposable, INotifyPropertyChanged
{
    bool pasting;
#if false // repeat of GView.15.cs
    [HideProperty]
    public bool IsPasting
    {
        get => pasting;
        set
        {
            // Notifies on every assignment, even when the value does not change.
            pasting = value; OnPropertyChanged();
        }
    }
#endif
}
