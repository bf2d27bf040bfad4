namespace Graphics.Objects
{
    public abstract partial class AbstractGObject
    {
        /// <summary>
        /// The screen tag a source expression names, as the screen's tag dictionary keys it: the part
        /// before the first dot, without the leading '#' ("#Motor[2].Speed" gives "Motor[2]"; the
        /// callers take the index off themselves). Written from its callers, the matrix grid's tag
        /// resolution, as GPropBrush reduces a tag path before the same lookup.
        /// </summary>
        public static string GetStrippedSourceName(string source)
        {
            if (string.IsNullOrEmpty(source))
                return string.Empty;
            string name = source.Contains('.') ? source.Substring(0, source.IndexOf('.')) : source;
            return name.StartsWith('#') ? name.Substring(1) : name;
        }
    }
}
