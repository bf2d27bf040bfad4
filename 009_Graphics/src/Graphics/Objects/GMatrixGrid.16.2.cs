/*
 * Resolves the grid's screen-tag references into the tag source they currently point to, and
 * checks the grid's data-source tag. GetCompiledTag takes the vector index out of the tag text,
 * builds a "#...._Name" screen-tag key, reads that key from the compiled object and puts the index
 * back. It also sets hasIndexedPath when the current tag's base name is a screen tag of the parent
 * document. CheckHTMLTag enumerates the data-source tag, falls back to GetCompiledTag only when no
 * provider is found, and then records whether the provider is a dynamic vector.
 */
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using UtilityLibrary.DoubleTextBox;
using Kernel.Tag;
using Kernel.Tag.Rendering.Expressions;
using System;
using System.Linq;
using UtilityLibrary.TypeConverters;

namespace Graphics.Objects
{
    public partial class GMatrixGrid : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        private string GetCompiledTag(string p_strNotCompiled, bool p_bPeerStation)
        {

            string strCompiledTagSource = "";
            string strCompiledTagName;
            string strCurrentTagName;
            int indexInsideVector = -1;
            string strIndexInsideVector = "";
            int indexIndexInsideVectorOpen;
            int indexOfIndexInsideVectorClosed;


            // Any exception is swallowed, and whatever has been built so far is returned, often
            // the empty string.
            try
            {
                // The tag counts as a vector only if a bracket comes before any dot. For
                // "Vec[3].Field", the index text is "3" and the name becomes "Vec.Field". A
                // non-numeric index makes TryParse yield 0, so the raw index text is still put
                // back later.
                if (p_strNotCompiled.Contains("[") && (!p_strNotCompiled.Contains(".") || p_strNotCompiled.IndexOf("[") < p_strNotCompiled.IndexOf(".")))  //  Check if Tag is a vector
                {
                    strIndexInsideVector = p_strNotCompiled.Substring(p_strNotCompiled.IndexOf("[") + 1, p_strNotCompiled.IndexOf("]") - p_strNotCompiled.IndexOf("[") - 1);
                    int.TryParse(strIndexInsideVector, out indexInsideVector);
                    p_strNotCompiled = p_strNotCompiled.Substring(0, p_strNotCompiled.IndexOf("[")) + p_strNotCompiled.Substring(p_strNotCompiled.IndexOf("]") + 1, p_strNotCompiled.Length - p_strNotCompiled.IndexOf("]") - 1);
                }

                // "Vec.Field" becomes "#Vec.Field._Name". The name is never empty at the '#' check
                // because "._Name" is already part of it.
                if (p_strNotCompiled.EndsWith("._Name"))
                {
                    strCompiledTagName = p_strNotCompiled;
                }
                else
                {
                    strCompiledTagName = p_strNotCompiled + "._Name";
                }

                if (strCompiledTagName[0] != '#')
                {
                    strCompiledTagName = "#" + strCompiledTagName;
                }

                var parentDocument = ParentDocument;
                strCurrentTagName = AbstractGObject.GetStrippedSourceName(CurrentTagName);

                // The index is stripped from the current tag name in the same way, so "Arr[2]" is
                // looked up as "Arr".
                if (strCurrentTagName.Contains("[") && (!strCurrentTagName.Contains(".") || strCurrentTagName.IndexOf("[") < strCurrentTagName.IndexOf(".")))
                {
                    indexIndexInsideVectorOpen = strCurrentTagName.IndexOf("[");
                    indexOfIndexInsideVectorClosed = strCurrentTagName.IndexOf("]");
                    strCurrentTagName = strCurrentTagName.Substring(0, indexIndexInsideVectorOpen) + strCurrentTagName.Substring(indexOfIndexInsideVectorClosed + 1, strCurrentTagName.Length - indexOfIndexInsideVectorClosed - 1);
                }

                if (parentDocument != null && parentDocument.ScreenTags.Dic.ContainsKey(strCurrentTagName))
                {
                    hasIndexedPath = true;
                }

                // Without a subscription or a compiled object, the method returns the empty
                // string.
                if (IsSubscribed && CompiledObject != null)
                {
                    // The change handler is registered only for peer-station calls; CheckHTMLTag
                    // passes false.
                    if (p_bPeerStation)
                    {
                        CompiledObject.RegisterOnScreenTagChanged(OnScreenTagChanged);
                    }

                    strCompiledTagSource = CompiledObject.getScreenTagValue(strCompiledTagName).ToString();

                    // The index is re-inserted before the first dot. With index "3", a source of
                    // "Arr.Value" becomes "Arr[3].Value", and "Arr" becomes "Arr[3]". The "?????"
                    // value is left unchanged.
                    if (indexInsideVector >= 0 && strCompiledTagSource != "?????")
                    {
                        if (strCompiledTagSource.Contains("."))
                        {
                            strCompiledTagSource = strCompiledTagSource.Insert(strCompiledTagSource.IndexOf("."), "[" + strIndexInsideVector + "]");
                        }
                        else
                        {
                            strCompiledTagSource = strCompiledTagSource + "[" + strIndexInsideVector + "]";
                        }
                    }
                }
            }
            catch
            {

            }

            return strCompiledTagSource;
        }

        private void OnScreenTagChanged(string p_strName)
        {

            // The whole grid is rebuilt at the depth it is currently showing.
            RebuildGrid(this.currentDepth, true);

        }
        public void CheckHTMLTag()
        {
            string TagSource;
            object KeyUsedToGetTagProvider = null;
            ITypeString tagProvider = null;

            TagSource = this.DataSource.Tag;
            // With no tag, isDynamicVector keeps its previous value.
            if (string.IsNullOrEmpty(TagSource))
            {
                return;
            }

            try
            {
                string tagToCheck;
                // The enumerator gets the tag with an "@" prefix, whether or not one was already
                // present.
                if (TagSource.StartsWith("@"))
                    tagToCheck = TagSource;
                else
                    tagToCheck = "@" + TagSource;


                GeneralTagEnumerator tagEnum = new GeneralTagEnumerator(tagToCheck, ParentDocument.ScreenTags.Dic);
                if (tagEnum.MoveNext())
                {
                    // Only the first enumerated tag is examined, and only an error-free one
                    // supplies the key and provider.
                    EnumTagStringErrors ErrorCode = tagEnum.Current.ErrorCode.Key;
                    if (ErrorCode == EnumTagStringErrors.NoError)
                    {
                        KeyUsedToGetTagProvider = TagManager.TagsMap[tagEnum.Current.MainTag.ToUpper()];
                        tagProvider = tagEnum.FindTag(tagEnum.Current);
                    }
                }

                tagEnum.Dispose();
            }
            catch
            {
                // If an exception occurs during enumeration, isDynamicVector is not updated.
                return;
            }

            if (KeyUsedToGetTagProvider == null || tagProvider == null)
            {
                try
                {
                    // The result is discarded. The call runs only for its side effects, such as
                    // setting hasIndexedPath.
                    GetCompiledTag(TagSource.Trim(), false);
                }
                catch (Exception)
                {
                    return;
                }
            }

            // This is false whenever no provider was found, including after the fallback.
            isDynamicVector = tagProvider != null && tagProvider is Kernel.Tag.DynamicVector;
        }
    }
}
