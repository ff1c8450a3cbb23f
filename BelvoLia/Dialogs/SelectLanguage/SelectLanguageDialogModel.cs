/*
 * Builds the list of languages a user can pick in the dialog and tracks the chosen one, raising
 * PropertyChanged so bindings refresh. Outside the designer, the list comes from subdirectories
 * beside the calling assembly whose names parse as cultures, plus the assembly's neutral resources
 * language. SetSelectedLanguage then picks an entry from that list by name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows;
using BelvoLia.SampleData;

namespace BelvoLia.Dialogs.SelectLanguage
{
	internal class SelectLanguageDialogModel : INotifyPropertyChanged
	{
		#region Events

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Fields

		private List<CultureInfo> _languages;
		private CultureInfo _selectedLanguage;

		#endregion

		#region Private functions

		private void RaisePropertyChanged(string propertyname)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyname));
		}

		#endregion

		#region Properties

		/// <summary>
		/// Lista języków
		/// </summary>
		public List<CultureInfo> Languages
		{
			get
			{
				return _languages;
			}
			private set
			{
				_languages = value;
				RaisePropertyChanged("Languages");
			}
		}

		/// <summary>
		/// Wybrany język
		/// </summary>
		public CultureInfo SelectedLanguage
		{
			get
			{
				return _selectedLanguage;
			}
			set
			{
				_selectedLanguage = value;
				RaisePropertyChanged("SelectedLanguage");
			}
		}

		#endregion

		#region Constructor

		public SelectLanguageDialogModel()
		{
			// The designer gets sample cultures instead of scanning the file system.
			if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
				Languages = new CultureInfoCollectionSampleData().Languages;
			else
				Languages = GetLanguages();
		}

		private List<CultureInfo> GetLanguages()
		{
			List<CultureInfo> languages = new List<CultureInfo>();

			string assemblyLocation = Assembly.GetCallingAssembly().Location;
			string assemblyDirectory = Path.GetDirectoryName(assemblyLocation);

			if (assemblyDirectory == null)
				return languages;

			string[] directories = Directory.GetDirectories(assemblyDirectory);
			var cultures = CultureInfo.GetCultures(CultureTypes.AllCultures);
			foreach (var directory in directories)
			{
				// The last path segment is taken as a culture name, so a folder named pl-PL yields
				// pl-PL; names that are not cultures throw, and the empty catch skips them.
				var pathParts = directory.Split(Path.DirectorySeparatorChar);
				try
				{
					CultureInfo ci = CultureInfo.GetCultureInfo(pathParts.Last());
					if (cultures.Any(info => info.LCID == ci.LCID))
						languages.Add(ci);
				}
				catch (Exception)
				{
				}
			}

			var attributes = Assembly.GetCallingAssembly().GetCustomAttributes(typeof(NeutralResourcesLanguageAttribute), false);
			if (!attributes.Any())
				return languages;

			var cultureName = ((NeutralResourcesLanguageAttribute)attributes[0]).CultureName;
			// Requires a name of at least two characters, so an empty neutral culture name is
			// never added.
			if (cultureName.Count() > 1)
			{
				var neutralLanguage = CultureInfo.GetCultureInfo(cultureName);
				// The neutral language is added only if no satellite folder already supplied the
				// same LCID.
				if (cultures.Any(info => info.LCID == neutralLanguage.LCID) && languages.All(info => info.LCID != neutralLanguage.LCID))
					languages.Add(neutralLanguage);
			}

			return languages;
		}

		public void SetSelectedLanguage(string currentLanguage)
		{
			foreach (var language in Languages)
			{
				// This is an exact, case-sensitive match on Name; with no match, SelectedLanguage
				// keeps its previous value.
				if (language.Name == currentLanguage)
				{
					SelectedLanguage = language;
					break;
				}
			}
		}

		#endregion
	}
}
