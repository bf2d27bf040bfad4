/*
 * A PresentationSource that just stores whatever root visual is assigned, offers no composition
 * target, and always reports itself as not disposed.
 */
using System.Windows;
using System.Windows.Media;
namespace WPFHelpers;
public class FakePresentationSource : PresentationSource
{
    private System.Windows.Media.Visual rootVisual;

    protected override CompositionTarget GetCompositionTargetCore()
    {
        // Null means no rendering surface stands behind this source.
        return null;
    }

    public override System.Windows.Media.Visual RootVisual
    {
        get
        {
            return rootVisual;
        }
        set
        {
            rootVisual = value;
        }
    }

    public override bool IsDisposed
    {
        get
        {
            return false;
        }
    }
}
