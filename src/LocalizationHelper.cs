/*
 * Looks up a localized string synchronously. WaitForCompletion blocks until the string table
 * loads, and a failed load, missing table or missing key returns string.Empty.
 */
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;


public static class LocalizationHelper
{
    public static string GetLocalizedString(string tableName, string keyName)
    {
        var handle = LocalizationSettings.StringDatabase.GetTableAsync(tableName);
        handle.WaitForCompletion();

        if (handle.Status == AsyncOperationStatus.Succeeded)
        {
            var table = handle.Result;
            if (table != null)
            {
                var entry = table.GetEntry(keyName);
                if (entry != null)
                {
                    return entry.GetLocalizedString();
                }
            }
        }
        return string.Empty;
    }
}
