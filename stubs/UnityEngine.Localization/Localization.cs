// Stand-in for the Unity Localization package (UnityEngine.Localization and its Settings,
// Tables and Components namespaces): Unity cannot run on these machines. The locales and the
// string tables are held in memory and filled by the host; a table or entry that is missing
// answers as the package does (a failed handle, or a null entry), which the scripts turn into
// empty text.
using System.Collections.Generic;
using UnityEngine.Localization.Tables;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.Localization
{
    public class Locale : ScriptableObject
    {
        public string Identifier;

        public Locale() { }
        public Locale(string identifier) { Identifier = identifier; name = identifier; }
    }
}

namespace UnityEngine.Localization.Tables
{
    public class StringTableEntry
    {
        readonly string value;

        public StringTableEntry(string value) { this.value = value; }

        public string GetLocalizedString() => value;
    }

    public class StringTable : ScriptableObject
    {
        readonly Dictionary<string, StringTableEntry> entries = new Dictionary<string, StringTableEntry>();

        public void AddEntry(string key, string localized) => entries[key] = new StringTableEntry(localized);

        public StringTableEntry GetEntry(string key) => entries.TryGetValue(key, out StringTableEntry e) ? e : null;
    }
}

namespace UnityEngine.Localization.Settings
{
    public class LocalesProvider
    {
        public List<Locale> Locales = new List<Locale>();
    }

    public class LocalizedStringDatabase
    {
        readonly Dictionary<string, StringTable> tables = new Dictionary<string, StringTable>();

        /// <summary>Host side: the table of that name for the locale with that identifier.</summary>
        public StringTable GetOrAddTable(string localeIdentifier, string tableName)
        {
            string key = localeIdentifier + "/" + tableName;
            if (!tables.TryGetValue(key, out StringTable table)) tables[key] = table = new StringTable { name = tableName };
            return table;
        }

        public AsyncOperationHandle<StringTable> GetTableAsync(string tableName)
        {
            string locale = LocalizationSettings.SelectedLocale?.Identifier;
            return tables.TryGetValue(locale + "/" + tableName, out StringTable table)
                ? new AsyncOperationHandle<StringTable>(table, AsyncOperationStatus.Succeeded)
                : new AsyncOperationHandle<StringTable>(null, AsyncOperationStatus.Failed);
        }
    }

    public static class LocalizationSettings
    {
        public static Locale SelectedLocale;
        public static readonly LocalesProvider AvailableLocales = new LocalesProvider();
        public static readonly LocalizedStringDatabase StringDatabase = new LocalizedStringDatabase();

        public static AsyncOperationHandle<LocalesProvider> InitializationOperation =>
            new AsyncOperationHandle<LocalesProvider>(AvailableLocales, AsyncOperationStatus.Succeeded);
    }
}

namespace UnityEngine.Localization.Components
{
    public class LocalizeStringEvent : MonoBehaviour { }
}
