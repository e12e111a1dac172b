// Small working replacement for the Jotunn mod library: the logger, the network attribute and the
// plug-in's translations, loaded from Translations/<Language>/*.json beside the plug-in's assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using Jotunn.Entities;

namespace Jotunn
{
    public static class Main
    {
        public const string ModGuid = "com.jotunn.jotunn";
    }

    public static class Logger
    {
        public static void LogInfo(object data) => Console.WriteLine("[Info] " + data);
    }
}

namespace Jotunn.Utils
{
    public enum CompatibilityLevel
    {
        NotEnforced
    }

    public enum VersionStrictness
    {
        None
    }

    public class NetworkCompatibilityAttribute : Attribute
    {
        public NetworkCompatibilityAttribute(CompatibilityLevel level, VersionStrictness strictness)
        {
        }
    }
}

namespace Jotunn.Entities
{
    public class CustomLocalization
    {
        // "Language/key", the key without the "$", to text.
        internal readonly Dictionary<string, string> m_texts = new Dictionary<string, string>();

        // The text in the game's language, else in English, else the token in brackets.
        public string TryTranslate(string token)
        {
            string key = "/" + token.TrimStart('$');
            if (m_texts.TryGetValue(Localization.instance.GetSelectedLanguage() + key, out string text) || m_texts.TryGetValue("English" + key, out text))
            {
                return text;
            }
            return "[" + token + "]";
        }
    }
}

namespace Jotunn.Managers
{
    public class LocalizationManager
    {
        public static LocalizationManager Instance { get; } = new LocalizationManager();

        // Not inlined, so the calling assembly is the plug-in's.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CustomLocalization GetLocalization()
        {
            CustomLocalization localization = new CustomLocalization();
            string folder = Path.Combine(Path.GetDirectoryName(Assembly.GetCallingAssembly().Location), "Translations");
            foreach (string file in Directory.GetFiles(folder, "*.json", SearchOption.AllDirectories))
            {
                string language = Path.GetFileName(Path.GetDirectoryName(file));
                foreach (KeyValuePair<string, string> pair in JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)))
                {
                    localization.m_texts[language + "/" + pair.Key] = pair.Value;
                }
            }
            return localization;
        }
    }
}
