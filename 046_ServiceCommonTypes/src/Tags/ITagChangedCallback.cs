/*
 * Declares one-way operations for tag change notification: pushing changed tag state, asking for a
 * reload of a named tag under a manager path, and adding or removing a handler for each of these
 * two notifications.
 */
using System.ServiceModel;

namespace ServiceCommonTypes.Tags
{
    public interface ITagChangedCallback
    {
        /// <summary>
        /// The known types let the serializer accept these state and changed-item types in the
        /// message, and being one-way, callers do not wait for a reply.
        /// </summary>
        [OperationContract(Name = "UpdateChangedTags", IsOneWay = true)]
        [ServiceKnownType(typeof(StateInfoWithTypeServer))]
        [ServiceKnownType(typeof(ChangedItemWithTypeServer))]
        void UpdateChangedTags(StateInfoWithTypeServer stateInfo);

        [OperationContract(Name = "RegisterOnTagChangedCallback", IsOneWay = true)]
        void RegisterOnTagChangedCallback(TagChangedCallbackHandler handler);

        [OperationContract(Name = "UnregisterOnTagChangedCallback", IsOneWay = true)]
        void UnregisterOnTagChangedCallback(TagChangedCallbackHandler handler);

        [OperationContract(Name = "ReloadChangedTags", IsOneWay = true)]
        void ReloadChangedTags(string managerPath, string tagName);

        [OperationContract(Name = "RegisterOnReloadChangedTagsCallback", IsOneWay = true)]
        void RegisterOnReloadChangedTagsCallback(ReloadChangedTagsCallbackHandler handler);

        [OperationContract(Name = "UnregisterOnReloadChangedTagsCallback", IsOneWay = true)]
        void UnregisterOnReloadChangedTagsCallback(ReloadChangedTagsCallbackHandler handler);
    }
}
