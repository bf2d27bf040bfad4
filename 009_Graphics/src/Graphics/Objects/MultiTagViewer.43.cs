using System;
using System.Collections.Generic;
using Kernel.Logic;
using Kernel.Tag;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, Kernel.Tag.IEventHandler,
        INumberOfDecimals
    {
        private ITypeString ResolveTag(string tag, ref object value)
        {
            // Any exception below ends the method, returning whatever result held at that point.
            ITypeString result = null;
            try
            {
                // The lookup key always has the form "#<tag>._Name", e.g. "Pump1" becomes
                // "#Pump1._Name".
                string fullTag = tag.EndsWith("._Name") ? tag : tag + "._Name";

                if (fullTag[0] != '#')
                    fullTag = "#" + fullTag;

                string tagValue = "";
                GDocument doc = ParentDocument;

                string dataSource = config.DataSource;
                // Reduces the data source to its root name, e.g. "#Pump1.Speed" becomes "Pump1".
                if (dataSource.StartsWith('#'.ToString()))
                    dataSource = dataSource.Remove(0, 1);

                if (dataSource.Contains('.'))
                    dataSource = dataSource.Substring(0, dataSource.IndexOf('.'));

                if (doc != null && doc.ScreenTags.Dic.ContainsKey(dataSource))
                    tagValue = doc.ScreenTags.Dic[dataSource];

                if (!IsSubscribed)
                {
                    ScreenTagEnumerator screenEnumerator = new ScreenTagEnumerator(fullTag, tagValue, false);
                    if (screenEnumerator.MoveNext() && screenEnumerator.Current.IsValid(doc.ScreenTags.Dic))
                    {
                        value = ScreenTagEnumerator.GetMember(dataSource, doc.ScreenTags.Dic);
                        result = value as ITypeString;
                    }

                    screenEnumerator.Dispose();
                }

                if (CompiledObject != null)
                {
                    CompiledObject.RegisterOnScreenTagChanged(new ScreenTagChangedHandler(RefreshRowsForTag));
                    CompiledObject.RegisterOnScreenTagChanging(new ScreenTagChangingHandler(BindTagRows));
                }

                string screenValue = CompiledObject.getScreenTagValue(fullTag).ToString();

                GeneralTagEnumerator gte = new GeneralTagEnumerator("@" + screenValue,
                    ParentDocument.ScreenTags.Dic);
                if (gte.MoveNext())
                {
                    var errorCode = gte.Current.ErrorCode;

                    if (errorCode.Key == EnumTagStringErrors.NoError)
                    {
                        ITypeString r = gte.FindTag(gte.Current);

                        if (r != null)
                        {
                            // value is taken from the tag map only when the screen-tag step above
                            // did not set it.
                            if (value == null && !string.IsNullOrEmpty(gte.Current.MainTag.ToString()))
                                value = TagManager.TagsMap[gte.Current.MainTag.ToUpper()];

                            result = r;
                        }
                    }
                }

                gte.Dispose();
            }
            catch
            {
            }

            return result;
        }

        private string ResolveTagPath(string tag)
        {
            string result = "";
            string indexStr = "";
            int index = -1;
            try
            {
                // Only an index on the root name is lifted out, e.g. "Pump[3].Speed" gives
                // indexStr "3" and tag "Pump.Speed"; a bracket after the first dot stays in the
                // tag.
                if (tag.Contains("[") && (!tag.Contains(".") || tag.IndexOf("[") < tag.IndexOf(".")))
                {
                    int indxOpen = tag.IndexOf("[");
                    int indxClose = tag.IndexOf("]");
                    indexStr = tag.Substring(indxOpen + 1, indxClose - indxOpen - 1);
                    // A non-numeric index leaves index at 0, so the raw indexStr is still inserted
                    // below.
                    int.TryParse(indexStr, out index);
                    tag = tag.Substring(0, indxOpen) + tag.Substring(indxClose + 1, tag.Length - indxClose - 1);
                }

                string fullTag = tag.EndsWith("._Name") ? tag : tag + "._Name";

                if (fullTag[0] != '#')
                    fullTag = "#" + fullTag;

                GDocument doc = ParentDocument;
                string dataSource = NormalizeTagName(config.DataSource);

                if (dataSource.Contains("[") &&
                    (!dataSource.Contains(".") || dataSource.IndexOf("[") < dataSource.IndexOf(".")))
                {
                    int indxOpen = dataSource.IndexOf("[");
                    int indxClose = dataSource.IndexOf("]");
                    dataSource = dataSource.Substring(0, indxOpen) +
                                 dataSource.Substring(indxClose + 1, dataSource.Length - indxClose - 1);
                }

                if (doc != null && doc.ScreenTags.Dic.ContainsKey(dataSource))
                    isLegacyMode = true;

                // Without a subscription or compiled object the result is an empty string.
                if (!IsSubscribed || CompiledObject == null)
                    return result;

                CompiledObject.RegisterOnScreenTagChanged(new ScreenTagChangedHandler(RefreshRowsForTag));
                CompiledObject.RegisterOnScreenTagChanging(new ScreenTagChangingHandler(BindTagRows));

                object screenValue = CompiledObject.getScreenTagValue(fullTag);
                result = (screenValue == null) ? string.Empty : screenValue.ToString();

                // No index was lifted out, or the value is "?????", so the path is returned as it
                // stands.
                if (index < 0 || result == "?????")
                    return result;

                // The index goes back right after the root of the resolved path, e.g.
                // "Motor.Speed" with "3" becomes "Motor[3].Speed".
                if (result.Contains("."))
                    result = result.Insert(result.IndexOf("."), "[" + indexStr + "]");
                else
                    result = result + "[" + indexStr + "]";
            }
            catch
            {
            }

            return result;
        }

        private static string NormalizeTagName(object tag)
        {
            // A non-string or null tag throws here; callers wrap this in their catch.
            string name = (string) tag;

            if (name.StartsWith('#'.ToString()))
                name = name.Remove(0, 1);

            if (name.Contains('.'))
                name = name.Substring(0, name.IndexOf('.'));

            return name;
        }

#if false // repeat of MultiTagViewer.42.2.cs
        public override void GetLogics(IList<ILogicalUnit> units)
        {
            // Base units come first, then those of the configuration.
            base.GetLogics(units);
            if (Config != null)
                Config.GetLogics(units);
        }
#endif
    }
}
