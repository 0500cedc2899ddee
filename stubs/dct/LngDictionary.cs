// Stand-in for dct.LngDictionary (outside DMS code, not in the repo): translations kept as string
// resources of the application. SetLanguage merges the language file languages/<lang>.xaml (a
// ResourceDictionary of strings) from beside the program when it exists. Text that holds several
// translations is written "en-US:text,de-DE:text,"; the helpers below pick or change them.
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Markup;

namespace dct
{
  public class LngDictionary
  {
    private ResourceDictionary resources;

    public string inFiveCHarLanguage = "en-US";

    public LngDictionary(ResourceDictionary resources)
    {
      this.resources = resources ?? new ResourceDictionary();
    }

    /// <summary>The text stored under key in the current language, or the key itself.</summary>
    public string Translate(string key)
    {
      return resources[key] as string ?? key;
    }

    public ResourceDictionary SetLanguage(string inFiveCharLang)
    {
      if (!string.IsNullOrEmpty(inFiveCharLang)) inFiveCHarLanguage = inFiveCharLang;
      ResourceDictionary result = new ResourceDictionary();
      foreach (object key in resources.Keys) result[key] = resources[key];
      foreach (ResourceDictionary merged in resources.MergedDictionaries) result.MergedDictionaries.Add(merged);
      string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "languages", inFiveCHarLanguage + ".xaml");
      if (File.Exists(file))
        using (FileStream fs = File.OpenRead(file))
          if (XamlReader.Load(fs) is ResourceDictionary language)
            foreach (object key in language.Keys) result[key] = language[key];
      resources = result;
      return result;
    }

    /// <summary>The current language's text from a "lang:text," list; when it has none, the default.</summary>
    public string ExcludeTranslation(string translations, string defaultText)
    {
      foreach (string[] pair in Pairs(translations))
        if (pair[0] == inFiveCHarLanguage && pair[1].Length > 0) return pair[1];
      return defaultText;
    }

    public string AddPrefixToTranslations(string translations, string prefix)
    {
      return string.Concat(Pairs(translations).Select(p => p[0] + ":" + prefix + p[1] + ","));
    }

    public string AddSuffixToTranslations(string translations, string suffix)
    {
      return string.Concat(Pairs(translations).Select(p => p[0] + ":" + p[1] + suffix + ","));
    }

    private static string[][] Pairs(string translations)
    {
      return (translations ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
        .Select(t => t.Split(new[] { ':' }, 2)).Where(p => p.Length == 2).ToArray();
    }
  }
}
