using System;
using System.Collections;
using Eplan.EplApi.DataModel;
using Function = Eplan.EplApi.DataModel.Function;
using Project = Eplan.EplApi.DataModel.Project;
using FunctionBaseProperty = Eplan.EplApi.DataModel.Properties.FunctionBase;
using WrapperObject = Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers.Object;

namespace CalvoRo.BELBERO
{
	/// <summary>
	/// Collects the project's devices into a nested tree keyed by identifier prefix, plus cables
	/// that carry a connection reference.
	/// </summary>
	public class DataCollector
	{
		/// <summary>
		/// Cable name to cable function; duplicate names throw inside the per-function try and are
		/// skipped, so the first one wins.
		/// </summary>
		public Hashtable Cables;

		/// <summary>
		/// Nested Hashtables, one level per identifier part that yields a value (prefix plus text,
		/// e.g. "=" + "A1" gives "=A1"), with device name to function at the innermost level.
		/// </summary>
		public Hashtable Devices;

		public DataCollector(Project project)
		{
			Function.Enums.Category[] array = new Function.Enums.Category[16]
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
			// Used only as a set for fast membership tests on category; the values stay null.
			Hashtable hashtable = new Hashtable();
			Function.Enums.Category[] array2 = array;
			foreach (Function.Enums.Category key in array2)
			{
				hashtable.Add(key, null);
			}
			Cables = new Hashtable();
			DMObjectsFinder obj = new DMObjectsFinder(project);
			FunctionsFilter filter = new FunctionsFilter();
			Function[] functions = obj.GetFunctions(filter);
			ArrayList arrayList = new ArrayList();
			for (int j = 0; j < functions.Length; j++)
			{
				Function function = functions[j];
				Page page = function.Page;
				// Keeps functions with no page and those on the two accepted page types; all
				// others are dropped before merging.
				if (page == null || page.PageType == (DocumentTypeManager.DocumentType)1 || page.PageType == (DocumentTypeManager.DocumentType)2)
				{
					arrayList.Add(function);
				}
			}
			// Merging collapses the representations of one device so each is considered once, via
			// its first winner.
			MergedFunction[] array3 = Eplan.EplApi.DataModel.MergedFunction.CreateMergedFunctions((Function[])arrayList.ToArray(typeof(Function)));
			ArrayList arrayList2 = new ArrayList();
			MergedFunction[] array4 = array3;
			foreach (MergedFunction mergedFunction in array4)
			{
				Function function2 = mergedFunction.FirstWinner as Function;
				try
				{
					// Cables are only kept when the reference property is non-empty; GetProperty
					// returns the given default when it is unset.
					if (function2.Category == (Function.Enums.Category)400)
					{
						if (WrapperObject.getProperty(function2, (AnyPropertyId)(FunctionBaseProperty)20008, "") != "")
						{
							Cables.Add(function2.Name, function2);
						}
					}
					else if (hashtable.ContainsKey(function2.Category))
					{
						// Auxiliary functions are replaced by their main function, so several
						// merged entries can resolve to the same device.
						if (!function2.IsMainFunction)
						{
							function2 = function2.ParentFunction;
						}
						if (function2 != null)
						{
							arrayList2.Add(function2);
						}
					}
				}
				catch (Exception)
				{
				}
			}
			Devices = new Hashtable();
			{
				foreach (Function item in arrayList2)
				{
					FunctionBasePropertyList nameParts = item.NameParts;
					// Order fixes the nesting depth of the tree; changing it reshapes the exported
					// hierarchy. The empty prefix leaves that part's text bare.
					DictionaryEntry[] array6 = new DictionaryEntry[7]
					{
						new DictionaryEntry((AnyPropertyId)(FunctionBaseProperty)1300, "=="),
						new DictionaryEntry((AnyPropertyId)(FunctionBaseProperty)1100, "="),
						new DictionaryEntry((AnyPropertyId)(FunctionBaseProperty)1200, "+"),
						new DictionaryEntry((AnyPropertyId)(FunctionBaseProperty)1400, "++"),
						new DictionaryEntry((AnyPropertyId)(FunctionBaseProperty)1700, ""),
						new DictionaryEntry((AnyPropertyId)(FunctionBaseProperty)1500, "&"),
						new DictionaryEntry((AnyPropertyId)(FunctionBaseProperty)1600, "#")
					};
					DictionaryEntry[] array7 = array6;
					Hashtable hashtable3 = Devices;
					DictionaryEntry[] array8 = array7;
					foreach (DictionaryEntry dictionaryEntry in array8)
					{
						AnyPropertyId key2 = (AnyPropertyId)dictionaryEntry.Key;
						string text;
						// An absent name part skips its level instead of adding an empty node.
						try
						{
							text = nameParts[key2].ToString();
						}
						catch (Exception)
						{
							text = null;
						}
						if (text != null)
						{
							string key3 = (string)dictionaryEntry.Value + text;
							if (hashtable3.ContainsKey(key3))
							{
								hashtable3 = (Hashtable)hashtable3[key3];
								continue;
							}
							Hashtable hashtable4 = new Hashtable();
							hashtable3.Add(key3, hashtable4);
							hashtable3 = hashtable4;
						}
					}
					try
					{
						// Duplicate names at the same leaf, including one main function reached
						// from several auxiliaries, are ignored after the first.
						hashtable3.Add(item.Name, item);
					}
					catch (Exception)
					{
					}
				}
			}
		}
	}
}
