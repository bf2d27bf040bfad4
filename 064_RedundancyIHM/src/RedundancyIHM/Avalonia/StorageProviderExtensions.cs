using Avalonia.Platform.Storage;

namespace RedundancyIHM.Avalonia;

/// <summary>
/// Folder look-ups on the storage provider that Avalonia does not offer itself.
/// </summary>
public static class StorageProviderExtensions
{
    /// <summary>
    /// The folders directly inside the folder at the given path; none when that folder cannot be
    /// reached.
    /// </summary>
    public static async Task<IReadOnlyList<IStorageFolder>> GetFoldersFromPathAsync(this IStorageProvider storageProvider, string path)
    {
        var folders = new List<IStorageFolder>();
        var parent = await storageProvider.TryGetFolderFromPathAsync(path);
        if (parent == null)
            return folders;

        await foreach (var item in parent.GetItemsAsync())
        {
            if (item is IStorageFolder folder)
                folders.Add(folder);
        }
        return folders;
    }
}
