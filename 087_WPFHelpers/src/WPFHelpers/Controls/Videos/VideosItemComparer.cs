/*
 * Compares VideosItem values by deferring to the items' own Equals and GetHashCode.
 */
using System.Collections.Generic;

namespace WPFHelpers.Controls.Videos;

public class VideosItemComparer : IEqualityComparer<VideosItem>
{
    public bool Equals(VideosItem imageA, VideosItem imageB)
    {
        return imageA.Equals(imageB);
    }

    public int GetHashCode(VideosItem obj)
    {
        return obj.GetHashCode();
    }
}
