using System.Collections.Generic;
using System.Globalization;

namespace BelvoLia.SampleData
{
	/// <summary>
	/// Languages shown by the designer in place of the scanned satellite folders.
	/// </summary>
	public class CultureInfoCollectionSampleData
	{
		public List<CultureInfo> Languages
		{
			get
			{
				return new List<CultureInfo>
				{
					CultureInfo.GetCultureInfo("en"),
					CultureInfo.GetCultureInfo("pl"),
					CultureInfo.GetCultureInfo("de")
				};
			}
		}
	}
}
