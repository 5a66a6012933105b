/*
 * Builds the data for the export: cable functions keyed by name, and a tree of device functions
 * grouped by their name parts. The DataCollector constructor does all the work in one pass. It
 * queries the project's functions with a default filter and keeps those with no page or on a page
 * of type 1 or 2. It merges them and sorts each merged entry's first winner by category into the
 * public cables and devices fields, which are filled before the constructor returns. SymbolType is
 * a separate static helper that fills a shared table on first use, mapping integer symbol types to
 * eight-character strings.
 */
using System;
using System.Collections;
using Eplan.EplApi.HEServices;
using Eplan.EplApi.DataModel;
using Eplan.EplApi.DataModel.EObjects;

namespace Eplan.Utils.Formats.BELBERO.Tallabex
{
	public class SymbolType
	{
		public SymbolType()
		{
		}

		/// <summary>
		/// Fills the shared table only once; once _hash is set, later calls return at the null
		/// check and leave it unchanged.
		/// </summary>
		public static void CreateHash()
		{
			if (_hash!=null)
			{
				return;
			}

			_hash=new System.Collections.Hashtable();
			_hash[100]="10000000";
			_hash[101]="10000000";
			_hash[102]="10000000";
			_hash[103]="10000000";
			_hash[104]="10000000";
			_hash[105]="10000000";
			_hash[106]="10000000";
			_hash[107]="01000000";
			_hash[108]="01010000";
			_hash[109]="01000000";
			_hash[110]="01010000";
			_hash[111]="00110000";
			_hash[112]="00100000";
			_hash[113]="00100000";
			_hash[114]="00100000";
			_hash[115]="01000000";
			_hash[116]="10000000";
			_hash[117]="10000000";
			_hash[118]="10000000";
			_hash[119]="10000001";
			_hash[120]="10000001";
			_hash[121]="10000001";
			_hash[122]="10000000";
			_hash[123]="10000000";
			_hash[124]="10000000";
			_hash[125]="10000000";
			_hash[126]="10000000";
			_hash[127]="10000000";
			_hash[129]="10010000";
			_hash[130]="10000010";
			_hash[131]="10001000";
			_hash[132]="10000100";
			_hash[133]="10000001";
			_hash[134]="10000001";
			_hash[135]="10000001";
			_hash[136]="10000001";
			_hash[148]="10000000";
			_hash[149]="10000000";
			_hash[255]="10000000";
		}

		/// <summary>
		/// Fills the table if needed, then looks the number up; keys that were never added, such as
		/// 128 or 137, give null rather than throwing.
		/// </summary>
		public static string Map(int symboltype)
		{
			SymbolType.CreateHash();
			return (string) _hash[symboltype];
		}

		/// <summary>
		/// Shared by every caller and null until the first call to Map or CreateHash.
		/// </summary>
		static Hashtable _hash = null;
	}

	// data collected for the export
	public class DataCollector
	{
		public DataCollector(Project project)
		{
			// Used only as a set of accepted categories, so the values stay null and only
			// ContainsKey is read; Add would throw on a repeated category.
			Hashtable types = new Hashtable();
			foreach (int category in new int[] {
				 102, 700, 500, 503, 501, 502, 504, 505,
				 1303, 301, 200, 701, 800, 801, 802, 1301
			 })
			{
				types.Add((Function.Enums.Category) category, null);
			}

			//////////////////////////
			// Collect cable data
			cables = new Hashtable();
			{
				DMObjectsFinder finder = new DMObjectsFinder(project);
				FunctionsFilter filter = new FunctionsFilter();
				Function[] functions = finder.GetFunctions(filter);

				ArrayList functionsOnAnyPage = new ArrayList();
				foreach (Function function in functions)
				{
					Page page = function.Page;
					// Functions with no page are kept along with those on page types 1 and 2;
					// functions on any other page type are dropped before merging.
					if (page==null || page.PageType==(DocumentTypeManager.DocumentType) 1 || page.PageType==(DocumentTypeManager.DocumentType) 2)
					{
						functionsOnAnyPage.Add(function);
					}
				}

				MergedFunction[] merged_functions = MergedFunction.CreateMergedFunctions((Function[])functionsOnAnyPage.ToArray(typeof(Function)));
				ArrayList processedFunctions = new ArrayList();

				foreach (MergedFunction merged_function in merged_functions)
				{
					// If FirstWinner is not a Function this is null, and reading Category throws
					// inside the try; the empty catch then drops that entry.
					Function function = merged_function.FirstWinner as Function;
					try
					{
						switch (function.Category)
						{
							case (Function.Enums.Category) 400:
							{
								// A function in category 400 counts as a cable only when the
								// wrapper returns a non-empty string for property 20008; a second
								// cable with the same name makes Add throw, and the catch skips
								// it.
								if ((function!=null) && (Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers.Object.getProperty(function, (AnyPropertyId)(Eplan.EplApi.DataModel.Properties.FunctionBase)20008, "")!=""))
								{
									cables.Add(function.Name, function);
								}
								break;
							}
							default:
							{
								if (types.ContainsKey(function.Category))
								{
									// A non-main function is replaced by its parent, so several
									// merged entries can yield the same parent; the repeat is
									// later rejected by the Add on the leaf table.
									if (!function.IsMainFunction)
									{
										function = function.ParentFunction;
									}

									if (function!=null)
									{
										processedFunctions.Add(function);
									}
								}
								break;
							}
						}
					}
					catch (System.Exception) {}
				}


				devices=new Hashtable();
				foreach (Function func in processedFunctions)
				{
					FunctionBasePropertyList np = func.NameParts;
					AnyPropertyId[] plist = new AnyPropertyId[7];
					// The order of this array sets the nesting order of the devices tree,
					// outermost first; each entry pairs a name-part property with the prefix used
					// in its key.
					DictionaryEntry[] seq = {
							new DictionaryEntry(plist[0]=(AnyPropertyId)(Eplan.EplApi.DataModel.Properties.FunctionBase)1300 ,"=="),
							new DictionaryEntry(plist[1]=(AnyPropertyId)(Eplan.EplApi.DataModel.Properties.FunctionBase)1100 ,"="),
							new DictionaryEntry(plist[2]=(AnyPropertyId)(Eplan.EplApi.DataModel.Properties.FunctionBase)1200 ,"+"),
							new DictionaryEntry(plist[3]=(AnyPropertyId)(Eplan.EplApi.DataModel.Properties.FunctionBase)1400 ,"++"),

							new DictionaryEntry(plist[4]=(AnyPropertyId)(Eplan.EplApi.DataModel.Properties.FunctionBase)1700 ,""),
							new DictionaryEntry(plist[5]=(AnyPropertyId)(Eplan.EplApi.DataModel.Properties.FunctionBase)1500 ,"&"),
							new DictionaryEntry(plist[6]=(AnyPropertyId)(Eplan.EplApi.DataModel.Properties.FunctionBase)1600 ,"#"),
						};

					// Descends from the root one level per name part that can be read, creating
					// tables as needed. For example, with "==A", "=B" and "+C" readable and the
					// other parts failing, the function ends up in devices["==A"]["=B"]["+C"].
					// Parts that cannot be read add no level.
					Hashtable subhash = devices;
					foreach (DictionaryEntry entry in seq)
					{
						AnyPropertyId part_id = (AnyPropertyId) entry.Key;
						string part;
						try
						{
							part = np.get_Property(part_id).ToString();
						}
						catch (System.Exception)
						{
							part = null;
						}

						// Only a failed read is skipped; a part that reads as an empty string
						// still adds a level keyed by its prefix alone.
						if (part==null) continue;

						// The prefix keeps parts of different kinds apart, so "=A" and "+A" become
						// separate keys; the entry for property 1700 has no prefix.
						string hashkey = (string) entry.Value + part;
						if (subhash.ContainsKey(hashkey))
						{
							subhash=(Hashtable) subhash[hashkey];
						}
						else
						{
							Hashtable temp = new Hashtable();
							subhash.Add(hashkey, temp);
							subhash = temp;
						}
					}

					try
					{
						// The leaf table is keyed by function name, so a repeated name throws and
						// only the first function stored under that name is kept.
						subhash.Add(func.Name, func); // all device objects
					}
					catch (System.Exception) {}
				}
			}
		}


		/// <summary>
		/// Orders DictionaryEntry items by their string keys; any other item type, or a key that is
		/// not a string, makes the casts throw.
		/// </summary>
		private class Comparer : IComparer
        {
            public int Compare(object x, object y)
            {
                DictionaryEntry xx = (DictionaryEntry)x;
                DictionaryEntry yy = (DictionaryEntry)y;

                return ((string)xx.Key).CompareTo((string)yy.Key);
            }
        }

        #region Fields
        /// <summary>
        /// Cable functions keyed by function name.
        /// </summary>
        public Hashtable cables;
        /// <summary>
        /// Nested Hashtables keyed by prefix plus name part, with Function objects keyed by name at
        /// the innermost level.
        /// </summary>
        public Hashtable devices;
        #endregion
	}
}
