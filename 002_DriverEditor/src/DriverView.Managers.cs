using Kernel;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using Kernel.Tag;
using System;
using System.Linq;

namespace DriverEditor
{
    public partial class DriverView
    {
        /// <summary>
        /// Called after an undo or redo changes an item. If the item's tag names a fixed-size
        /// vector and has no index, it appends a zero index for each dimension. Example: "T" on a
        /// 2-D vector becomes "T[0, 0]".
        /// </summary>
        public void ValidateUpdateItem(IDriverItem oItem)
        {
            using (var attEnumerator = new GeneralTagEnumerator("@" + oItem.Tag, null))
            {
                if (!attEnumerator.MoveNext())
                {
                    return;
                }

                //PASSO 1 e PASSO 2: Localizar a anotação da tag de escrita, e identificar o gerente dela
                TagManager man = TagManager.GetManagerFromTagName(attEnumerator.Current.MainTag);
                // The owner lookup is tried on the name as it is first, then without the leading
                // '@'. Only when both lookups fail does the method leave the tag unchanged.
                var prefix = '@'.ToString();
                if (man == null && attEnumerator.Current.MainTag.StartsWith(prefix))
                {
                    man = TagManager.GetManagerFromTagName(attEnumerator.Current.MainTag.Substring(1));
                }

                //Sem gerente não há o que ajustar
                if (man == null)
                {
                    return;
                }

                // Substring(1) strips the '@' added when the enumerator was built. A tag that is
                // not a vector yields null here and skips the indexing below.
                var vector = man.GetTagByFullName(attEnumerator.Current.TagFull.Substring(1)) as AbstractVector;

                //verificar se o item atual possui os [] de identificação do vetor
                if (!oItem.Tag.Contains('[') && vector != null && !(man.GetTagByFullName(attEnumerator.Current.TagFull.Substring(1)) is DynamicVector))
                {
                    //Marcado como true para pular as validações enquanto a tag do item é alterada
                    oItem.InUndoRedo = true;
                    // Only 1-, 2- and 3-dimension vectors get an index. Any other vector type
                    // leaves the tag as it was.
                    if (vector is Vector1Dim)
                    {
                        oItem.Tag = oItem.Tag + "[0]";
                    }
                    else if (vector is Vector2Dim)
                    {
                        oItem.Tag = oItem.Tag + "[0, 0]";
                    }
                    else if (vector is Vector3Dim)
                    {
                        oItem.Tag = oItem.Tag + "[0, 0, 0]";
                    }
                    oItem.InUndoRedo = false;
                }

                //PASSO 4: Verificar se o tipo da tag e Vector, se for array 1D
                var att = attEnumerator.FindTag(attEnumerator.Current);
                // The enumerator's own lookup is a second check. The Contains('[') test keeps a
                // tag that was already indexed above from getting a second "[0]".
                if (att != null && !oItem.Tag.Contains('[') && att is Vector1Dim && !(att is DynamicVector))
                {
                    oItem.Tag = oItem.Tag + "[0]";
                }
            }
        }

        /// <summary>
        /// Clears the tag's communication binding. Its owner is queued for saving and the tag for a
        /// view refresh. Both queues are keyed, so repeat calls add nothing twice.
        /// </summary>
        void RegisterCommTag(ITagComm t, TagManager man)
        {
            if (t == null || man == null) return;

            ICommURI uri = new CommURI("");

            t.Comm.Value = "";
            t.CommUri.Uri = uri.Uri;
            uri.Dispose();
            uri = null;

            //PASSO 2: Adicionar o gerente na lista de gerenciadores a serem salvos
            if (!managersToSave.ContainsKey(man.Name))
            {
                managersToSave.Add(man.Name, man);
            }

            ITypeString tag = t as ITypeString;

            //PASSO 3: Adicionar a tag na lista de tags que será atualizada no view
            if (tag != null && !tagsToUpdateView.Contains(tag))
            {
                tagsToUpdateView.Add(tag);
            }
        }

        /// <summary>
        /// The URI is reset first so that URI parts not copied below do not carry over from the old
        /// binding.
        /// </summary>
        void ApplyCommUri(IDriverItem a, ITagComm t, TagManager man, bool keepTags = false)
        {
            ICommURI j1 = new CommURI("");
            t.CommUri.Uri = j1.Uri;
            j1.Dispose();
            j1 = null;

            //Associar o item uri do driver item na tag
            ICommURI uri = CreateCommUri(a);

            t.CommUri.Server = uri.Server;
            t.CommUri.Group = uri.Group;
            t.CommUri.Item = uri.Item;
            t.Comm.Value = uri.Uri;

            if (!managersToSave.ContainsKey(man.Name))
            {
                managersToSave.Add(man.Name, man);
            }

            ITypeString driverItem = t as ITypeString;
            if (driverItem != null && !tagsToUpdateView.Contains(driverItem))
            {
                tagsToUpdateView.Add(driverItem);
            }
        }
    }
}
