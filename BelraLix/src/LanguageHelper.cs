/*
 * Switches the WPF application between two language resource dictionaries and keeps the choice in
 * the executable's appSettings. The constructor picks the starting language from the
 * "SystemLanguage" setting. Setting CurrentLanguage to a new value swaps the merged dictionary and
 * saves the setting.
 */
using System;
using System.Linq;
using System.Configuration;
using System.Windows;

namespace BelraLix
{
    public class LanguageHelper
    {
        public LanguageHelper()
        {
            ChinesePath = @"Language\ChineseLanguage.xaml";
            EnglishPath = @"Language\EnglishLanguage.xaml";

            var language = ConfigurationManager.AppSettings["SystemLanguage"];
            // Any stored value other than "English", including empty or missing, counts as
            // Chinese; the Chinese branch writes the field directly, so SetLanguage does not run.
            if (language == LanguageType.English.ToString())
            {
                CurrentLanguage = LanguageType.English;
            }
            else
            {
                _currentLanguage = LanguageType.Chinses;
            }
        }

        private LanguageType _currentLanguage;

		public LanguageType CurrentLanguage
        {
            get
            {
                return _currentLanguage;
            }
			set
			{
				// Assigning the value it already holds does nothing, so no dictionary is swapped
				// or saved.
				if(_currentLanguage!=value)
				{
					_currentLanguage = value;
					SetLanguage(value);
				}
			}
        }

        public string ChinesePath { get; private set; }

        public string EnglishPath { get; private set; }

        private void SetLanguage(LanguageType Language)
        {
            //默认切换Chinese
            string curlanguage = string.Empty;
            string changelanguage = string.Empty;
            if (Language == LanguageType.English)
            {
                curlanguage = ChinesePath;
                changelanguage = this.EnglishPath;
            }
            else
            {
                curlanguage = EnglishPath;
                changelanguage = this.ChinesePath;
            }

            // The match compares the dictionary's Source text with the path string exactly, so
            // that dictionary must have been loaded with the same relative path.
            var oldlanguage = Application.Current.Resources.MergedDictionaries.Where(p => p.Source.ToString() == curlanguage);

            // If the outgoing dictionary is not merged, nothing is swapped or saved, though the
            // field has already changed.
            if (oldlanguage.Count() > 0)
            {
                var index = Application.Current.Resources.MergedDictionaries.IndexOf(oldlanguage.First());
                Application.Current.Resources.MergedDictionaries.RemoveAt(index);

                //添加 新的语言资源。 
                var newLanguageResourceDictionary = new ResourceDictionary();
                newLanguageResourceDictionary.Source = new Uri(changelanguage, UriKind.RelativeOrAbsolute);
                Application.Current.Resources.MergedDictionaries.Add(newLanguageResourceDictionary);

                //持久化
                System.Configuration.Configuration config = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
				// Chinese is saved as an empty string, which the constructor reads back as
				// Chinese.
				if (Language == LanguageType.English)
					config.AppSettings.Settings["SystemLanguage"].Value = Language.ToString();
				else
					config.AppSettings.Settings["SystemLanguage"].Value = string.Empty;
                config.Save();
                // Refreshing makes the next AppSettings read return the saved value instead of the
                // cached one.
                System.Configuration.ConfigurationManager.RefreshSection("appSettings");
            }
		}
    }
}
