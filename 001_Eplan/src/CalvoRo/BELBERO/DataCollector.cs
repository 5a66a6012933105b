/*
 * Builds two lookup tables from a project's functions, all inside the constructor, so both public
 * fields are filled once it returns. It finds every function, keeps those with no page or on a
 * page of type 1 or 2, merges that list, and looks at each merged entry's FirstWinner. Category
 * 400 functions with a non-empty property 20008 go into Cables, keyed by name. Functions whose
 * category is in the listed set, or their parent when they are not the main function, are then
 * placed into Devices, a tree of nested Hashtables keyed by prefixed name parts.
 */
using System;
using System.Collections;
using Eplan.EplApi.DataModel;
using Function = Eplan.EplApi.DataModel.Function;
using Project = Eplan.EplApi.DataModel.Project;
using FunctionBaseProperty = Eplan.EplApi.DataModel.Properties.FunctionBase;
using WrapperObject = Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers.Object;

namespace CalvoRo.BELBERO
{
	public class DataCollector
	{
		public Hashtable Cables;

		public Hashtable Devices;

		public DataCollector(Project project)
		{
			Function.Enums.Category[] categories = new Function.Enums.Category[]
			{
				(Function.Enums.Category)102,
				(Function.Enums.Category)700,
				(Function.Enums.Category)500,
				(Function.Enums.Category)503,
				(Function.Enums.Category)501,
				(Function.Enums.Category)502,
				(Function.Enums.Category)504,
				(Function.Enums.Category)505,
				(Function.Enums.Category)1303,
				(Function.Enums.Category)301,
				(Function.Enums.Category)200,
				(Function.Enums.Category)701,
				(Function.Enums.Category)800,
				(Function.Enums.Category)801,
				(Function.Enums.Category)802,
				(Function.Enums.Category)1301
			};
			// Used only as a set: values stay null and only ContainsKey is read, so the category
			// codes must stay distinct or Add throws.
			Hashtable types = new Hashtable();
			foreach (Function.Enums.Category key in categories)
			{
				types.Add(key, null);
			}
			Cables = new Hashtable();
			DMObjectsFinder finder = new DMObjectsFinder(project);
			FunctionsFilter filter = new FunctionsFilter();
			Function[] functions = finder.GetFunctions(filter);
			ArrayList functionsOnAnyPage = new ArrayList();
			foreach (Function function in functions)
			{
				Page page = function.Page;
				if (page == null || page.PageType == (DocumentTypeManager.DocumentType)1 || page.PageType == (DocumentTypeManager.DocumentType)2)
				{
					functionsOnAnyPage.Add(function);
				}
			}
			MergedFunction[] mergedFunctions = MergedFunction.CreateMergedFunctions((Function[])functionsOnAnyPage.ToArray(typeof(Function)));
			ArrayList processedFunctions = new ArrayList();
			foreach (MergedFunction mergedFunction in mergedFunctions)
			{
				// If FirstWinner is not a Function, this is null and the next line throws; the
				// empty catch then skips the entry.
				Function function = mergedFunction.FirstWinner as Function;
				try
				{
					if (function.Category == (Function.Enums.Category)400)
					{
						if (WrapperObject.getProperty(function, (AnyPropertyId)(FunctionBaseProperty)20008, "") != "")
						{
							// A second cable with the same name makes Add throw, which is
							// swallowed, so the first one found is kept.
							Cables.Add(function.Name, function);
						}
					}
					else if (types.ContainsKey(function.Category))
					{
						if (!function.IsMainFunction)
						{
							// Several child functions can share one parent, so the same main
							// function can be queued more than once; the leaf Add at the end drops
							// the repeats.
							function = function.ParentFunction;
						}
						if (function != null)
						{
							processedFunctions.Add(function);
						}
					}
				}
				catch (Exception)
				{
				}
			}
			Devices = new Hashtable();
			{
				foreach (Function item in processedFunctions)
				{
					FunctionBasePropertyList nameParts = item.NameParts;
					// Order of this array is the order of tree levels, and each key is prefix plus
					// part text; for example parts "A1" for 1100 and "B2" for 1200 give
					// Devices["=A1"]["+B2"]..., while 1700 has no prefix and uses the bare part.
					DictionaryEntry[] sequence = new DictionaryEntry[]
					{
						new DictionaryEntry((AnyPropertyId)(FunctionBaseProperty)1300, "=="),
						new DictionaryEntry((AnyPropertyId)(FunctionBaseProperty)1100, "="),
						new DictionaryEntry((AnyPropertyId)(FunctionBaseProperty)1200, "+"),
						new DictionaryEntry((AnyPropertyId)(FunctionBaseProperty)1400, "++"),
						new DictionaryEntry((AnyPropertyId)(FunctionBaseProperty)1700, ""),
						new DictionaryEntry((AnyPropertyId)(FunctionBaseProperty)1500, "&"),
						new DictionaryEntry((AnyPropertyId)(FunctionBaseProperty)1600, "#")
					};
					Hashtable subhash = Devices;
					foreach (DictionaryEntry dictionaryEntry in sequence)
					{
						AnyPropertyId partId = (AnyPropertyId)dictionaryEntry.Key;
						string part;
						try
						{
							// A failing lookup, or a null part whose ToString throws, yields null
							// and that level is skipped, so the item lands one level higher; an
							// empty part still makes a level keyed by the prefix alone.
							part = nameParts[partId].ToString();
						}
						catch (Exception)
						{
							part = null;
						}
						if (part != null)
						{
							string hashkey = (string)dictionaryEntry.Value + part;
							if (subhash.ContainsKey(hashkey))
							{
								subhash = (Hashtable)subhash[hashkey];
								continue;
							}
							Hashtable temp = new Hashtable();
							subhash.Add(hashkey, temp);
							subhash = temp;
						}
					}
					try
					{
						// The item sits under its own Name in the deepest table reached; a
						// duplicate name there throws and is ignored, keeping the first.
						subhash.Add(item.Name, item);
					}
					catch (Exception)
					{
					}
				}
			}
		}
	}
}
