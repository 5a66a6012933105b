/*
 * Import-side handlers. Each one receives a BELBERO object through actOnObjects and writes its
 * values into EPLAN functions. LocationFunctor recurses into nested locations and passes rails and
 * devices to their own functors. RailFunctor handles accessories and child terminals and devices
 * before it writes the rail's own properties. Properties that have no dedicated mapping are stored
 * as "name=value" strings in consecutive indices of property 20090. ArticlesFactory sends each
 * object's properties to an articles database instead of a function.
 */
using System;

namespace Eplan.Utils.Formats.BELBERO.Tallabex
{
	using Eplan.EplApi.DataModel;
	using System.Collections;

	// base class for transfer of the DataModel API to the BELBERO object driven API
	internal abstract class LocalObjectFunctor : ObjectFunctor
	{
		#region constructor
		public LocalObjectFunctor()
		{}
		#endregion

		/// <summary>
		/// Both shorter overloads pass no second object and no tag.
		/// </summary>
		public static void setArticleProperties(Eplan.Utils.Formats.BELBERO.Object obj,
			Function hFunction)
		{
			setArticleProperties(obj, null, hFunction, false, null);
		}
		
		public static void setArticleProperties(Eplan.Utils.Formats.BELBERO.Object obj,
		    Function hFunction, bool clipArticle)
		{
			setArticleProperties(obj, null, hFunction, clipArticle, null);
		}
		
		/// <summary>
		/// The main article number goes into index 1 of properties 20100 and 20102 only when
		/// wi.level is empty or below 2. For example, level "2" skips it and level "1" writes it. A
		/// level that is not a number makes int.Parse throw.
		/// </summary>
		public static void setArticleProperties(Eplan.Utils.Formats.BELBERO.Object obj, Eplan.Utils.Formats.BELBERO.Object obj2,
			Function hFunction, bool clipArticle, string esBelberoTag)
		{
				string artNum = obj.getProperty("wi.articleNumber");
				if(artNum != "")
				{
					// no article for level>1 contained
					string level = obj.getProperty("wi.level");
					if(level.Length==0 || int.Parse(level)<2) {
					    Log.WriteLine("Article '{0}' to '{1}' ", artNum, hFunction.Name);
					    short propIndex=1;
					    setProperty(hFunction, Property((AnyPropertyId)(Eplan.EplApi.DataModel.Properties.Function)20100, propIndex), artNum);
					    setProperty(hFunction, Property((AnyPropertyId)(Eplan.EplApi.DataModel.Properties.Function)20102, propIndex), 1);
					    // The tag beside the article is what ArticleTag reads back on export.
					    if (esBelberoTag != null) setProperty(hFunction, Property(Eplan.EplApi.DataModel.Properties.Function.FUNC_SelArtBombingIndicator, propIndex), esBelberoTag);
					}
				}

			// Extras are split on ';' and ','. Each piece takes the next index, starting at the
			// free index from Importer, so "A;B,C" fills three consecutive indices. Empty pieces,
			// as in "A;;B", are written too.
			artNum = obj.getProperty("wi.extrasArtnums");
			if(artNum != "")
			{
				short propIndex=Importer.getFreePropertyIndex(hFunction, clipArticle);
				string fname = hFunction.Name;
				foreach(string part in artNum.Split(new char[] {';',','}))
				{
					Log.WriteLine("Adding extras '{0}' to '{1}' ", part, fname);
					
					setProperty(hFunction, Property((AnyPropertyId)(Eplan.EplApi.DataModel.Properties.Function)20100, propIndex), part);
					setProperty(hFunction, Property((AnyPropertyId)(Eplan.EplApi.DataModel.Properties.Function)20102, propIndex), 1);
					++propIndex;
				}
			}
		}
		
		public static AnyPropertyId Property(AnyPropertyId prop) {
			return prop;
		}

		/// <summary>
		/// Sets the index on the given id and returns it, so the caller can pick an indexed slot
		/// inline.
		/// </summary>
		public static AnyPropertyId Property(AnyPropertyId prop, int index) {
			prop.Index = (short)index;
			return prop;
		}

		public static void setProperty(StorableObject func, AnyPropertyId id, string val) {
			func.Properties.set_Property(id, (PropertyValue) val);
		}

		public static void setProperty(StorableObject func, AnyPropertyId id, int val) {
			func.Properties.set_Property(id, (PropertyValue) val);
		}

		public static PropertyValue getProperty(StorableObject obj, AnyPropertyId id) {
			return obj.Properties.get_Property(id);
		}

		/// <summary>
		/// Returns the default whenever the read or its conversion throws.
		/// </summary>
		public static string getProperty(StorableObject obj, AnyPropertyId id, string default_value) {
			try {
				return obj.Properties.get_Property(id).ToString();
			}
			catch(System.Exception) {}
			return default_value;
		}
		public static int getProperty(StorableObject obj, AnyPropertyId id, int default_value) {
			try {
				return obj.Properties.get_Property(id).ToInt();
			}
			catch(System.Exception) {}
			return default_value;
		}
	}

	// transfer of an "Accessory Object"
	internal class AccessoryFunctor : LocalObjectFunctor
	{
		#region constructor
		/// <summary>
		/// The function comes from the enclosing rail and may be null.
		/// </summary>
		public AccessoryFunctor(Project project, StorableObject dm_object) {
			_project = project;
			_dm_object = dm_object;
		}
		#endregion
		#region implementation of ObjectFunctor
		/// <summary>
		/// Does nothing unless the rail lookup produced a Function.
		/// </summary>
		public override void doBusiness(Object obj)
		{
			StorableObject hDevice = _dm_object;
			if (hDevice == null) return;

			Function hFunction = hDevice as Function;
			if (hFunction == null) return;

			setArticleProperties(obj, hFunction);
			Importer.processAccessory(hFunction, obj);
		}
		#endregion
		#region data
		private Project _project;
		private StorableObject _dm_object;
		#endregion
	}
	// transfer of a "Device Object"
	internal class DeviceFunctor : LocalObjectFunctor
	{
		#region constructor
		public DeviceFunctor(Project project) {
			_project = project;
		}
		#endregion
		#region implementation of ObjectFunctor
		/// <summary>
		/// Looks the function up with no type restriction and clears its accessory list before
		/// writing. p8.articleNumber and wi.maxWireSection get their own properties, and
		/// wi.articleNumber is skipped. Every other property goes into 20090 from index 1 upward,
		/// so color=red then size=5 end up at indices 1 and 2.
		/// </summary>
		public override void doBusiness(Object obj)
		{
			StorableObject hDevice = Importer.findObject(obj, _project, null);
			if (hDevice == null) return;

			Function hFunction = hDevice as Function;
			if (hFunction == null) return;

			Importer.clearFunctionAccessoryList(hFunction);

			short iPropIndex=1;

			foreach (Object.Property prop in obj.Properties)
			{
				if (prop.Name == "p8.articleNumber")
				{
					setProperty(hFunction, (AnyPropertyId)(Eplan.EplApi.DataModel.Properties.Article)22002, prop.Value);
				}
				else if (prop.Name == "wi.maxWireSection")
				{
					setProperty(hFunction, (AnyPropertyId)(Eplan.EplApi.DataModel.Properties.Function)20057, prop.Value);
				}
				else if (prop.Name != "wi.articleNumber")
				{
					// other properties to indexed terminal properties
					setProperty(hFunction,
											  Property((AnyPropertyId)(Eplan.EplApi.DataModel.Properties.Function)20090, iPropIndex),
							  prop.Name + "=" + prop.Value);
					++iPropIndex;
				}
			}
			Importer.processAccessory(hFunction, obj);
		}
		#endregion
		#region data
		private Project _project;
		#endregion
	}
	// transfer of a "Terminal Object"
	internal class TerminalFunctor : LocalObjectFunctor
	{
		#region constructor
		/// <summary>
		/// One instance is created per actOnObjects call. _vObject collects every terminal object
		/// handled so far for that call and passes the list to processTerminalAccessory.
		/// </summary>
		public TerminalFunctor(Project project) {
			_project = project;
			_vObject = new ArrayList();
		}
		#endregion
		#region implementation of ObjectFunctor
		public override void doBusiness(Object obj)
		{
			StorableObject hDevice = Importer.findObject(obj, _project, typeof(Eplan.EplApi.DataModel.EObjects.Terminal));
			if (hDevice == null) return;

			Function hFunction = hDevice as Function;
			if (hFunction == null) return;
			_vObject.Add(obj);

			Importer.clearFunctionAccessoryList(hFunction);

			// Property 20030 takes the object's name before any property is mapped.
			setProperty(hFunction, (AnyPropertyId)(Eplan.EplApi.DataModel.Properties.Function)20030, obj.getName());
			short iPropIndex=1;

			foreach (Object.Property prop in obj.Properties)
			{
				if (prop.Name == "p8.dbObjId")
				{
					continue;
				}
				else if (prop.Name == "wi.level")
				{
					// An empty level is not written.
					if(prop.Value!="")
						setProperty(hFunction, (AnyPropertyId)(Eplan.EplApi.DataModel.Properties.Function)20034, prop.Value);
				}
				else if (prop.Name == "p8.articleNumber")
				{
					setProperty(hFunction, (AnyPropertyId)(Eplan.EplApi.DataModel.Properties.Article)22002, prop.Value);
				}
				else if (prop.Name == "wi.maxWireSection")
				{
					setProperty(hFunction, (AnyPropertyId)(Eplan.EplApi.DataModel.Properties.Function)20057, prop.Value);
				}
				else if (prop.Name == "wi.articleNumber")
				{
					// The article number is added to the indexed list only when the level is empty
					// or below 2, the same rule used in setArticleProperties.
					string level = obj.getProperty("wi.level");
					if(level.Length==0 || int.Parse(level)<2) {
						AnyPropertyId propId=(AnyPropertyId)(Eplan.EplApi.DataModel.Properties.Function)20090;
						propId.Index=iPropIndex;
						setProperty(hFunction, propId, prop.Name + "=" + prop.Value);
						++iPropIndex;
					}
				}
				else
				{
					AnyPropertyId propId=(AnyPropertyId)(Eplan.EplApi.DataModel.Properties.Function)20090;
					propId.Index=iPropIndex;
					setProperty(hFunction,propId, prop.Name + "=" + prop.Value);
					++iPropIndex;
				}
			}
			Importer.processTerminalAccessory(hFunction, obj, _vObject, _project);
			Importer.processAccessory(hFunction, obj);
		}
		#endregion
		#region data
		private Project _project;
		private ArrayList _vObject;
		#endregion
	}
	// transfer of a "Rail Object"
	internal class RailFunctor : LocalObjectFunctor
	{
		#region constructor
		public RailFunctor(Project project) {
			_project = project;
		}
		#endregion
		#region implementation of ObjectFunctor
		public override void doBusiness(Object obj)
		{
			// The rail is looked up as a terminal strip. hDevice may be null and is still passed
			// to the accessory functors, which then return at once.
			StorableObject hDevice = Importer.findObject(obj, _project, typeof(Eplan.EplApi.DataModel.EObjects.TerminalStrip));
			if (hDevice != null) {
				Function hFunction = hDevice as Function;
				if (hFunction != null) {
					Importer.clearFunctionAccessoryList(hFunction);
				}
			}

			// Accessories and child objects are processed before the rail's own properties are
			// written below.
			obj.actOnObjects("wi.endBracket", new AccessoryFunctor(_project,hDevice));
			obj.actOnObjects("wi.endCover",   new AccessoryFunctor(_project,hDevice));
			obj.actOnObjects("wi.spacerPlate",new AccessoryFunctor(_project,hDevice));

			obj.actOnObjects("wi.terminal",    	new TerminalFunctor(_project));
			obj.actOnObjects("wi.automation",   new DeviceFunctor(_project));
			obj.actOnObjects("wi.powerSupply",  new DeviceFunctor(_project));
			obj.actOnObjects("wi.safetySwitch", new DeviceFunctor(_project));
			obj.actOnObjects("wi.blackbox",     new DeviceFunctor(_project));
			obj.actOnObjects("wi.nls",			new DeviceFunctor(_project));

			if (hDevice != null)
			{
				Function hFunction = hDevice as Function;

				if (hFunction != null)
				{
					// Writes the rail's own properties. p8.dbObjId and wi.level are skipped, and
					// wi.articleNumber is stored in 20090 like any other property.
					short iPropIndex=1;
					foreach (Object.Property prop in obj.Properties)
					{
						if (prop.Name == "p8.dbObjId")
						{
							continue;
						}
						else if (prop.Name == "wi.level")
						{
							continue;
						}
						else if (prop.Name == "p8.articleNumber")
						{
							setProperty(hFunction, (AnyPropertyId)(Eplan.EplApi.DataModel.Properties.Article)22002, prop.Value);
						}
						else if (prop.Name == "wi.maxWireSection")
						{
							setProperty(hFunction, (AnyPropertyId)(Eplan.EplApi.DataModel.Properties.Function)20057, prop.Value);
						}
						else if (prop.Name == "wi.articleNumber")
						{
							setProperty(hFunction,
									Property((AnyPropertyId)(Eplan.EplApi.DataModel.Properties.Function)20090, iPropIndex),
							prop.Name + "=" + prop.Value);
							++iPropIndex;
						}
						else
						{
							setProperty(hFunction,
									Property((AnyPropertyId)(Eplan.EplApi.DataModel.Properties.Function)20090, iPropIndex),
							prop.Name + "=" + prop.Value);
							++iPropIndex;
						}
					}
					Importer.processAccessory(hFunction, obj);
				}
			}
		}
		#endregion
		#region data
		private Project _project;
		#endregion
	}

	// transfer of a "Location Object"
	internal class LocationFunctor : LocalObjectFunctor
	{
		#region constructor
		public LocationFunctor(Project project) {
			_project = project;
		}
		#endregion
		#region implementation of ObjectFunctor
		/// <summary>
		/// Writes nothing itself; it passes nested locations back to a new LocationFunctor, so
		/// nesting depth follows the input.
		/// </summary>
		public override void doBusiness(Object obj)
		{
			obj.actOnObjects("wi.location",    new LocationFunctor(_project));
			obj.actOnObjects("wi.rail",        new RailFunctor(_project));

			obj.actOnObjects("wi.svp",         new DeviceFunctor(_project));
			obj.actOnObjects("wi.automation",   new DeviceFunctor(_project));
			obj.actOnObjects("wi.powerSupply",  new DeviceFunctor(_project));
			obj.actOnObjects("wi.safetySwitch", new DeviceFunctor(_project));
			obj.actOnObjects("wi.blackbox",     new DeviceFunctor(_project));
			obj.actOnObjects("wi.nls",			new DeviceFunctor(_project));
			obj.actOnObjects("wi.plcRelais",   new DeviceFunctor(_project));
			obj.actOnObjects("wi.socket",      new DeviceFunctor(_project));

		}
		#endregion
		#region data
		private Project _project;
		#endregion
	}

    internal class ArticlesFactory : LocalObjectFunctor
    {
        #region constructor
        public ArticlesFactory(ArticlesDatabase art_db)
        {
            _art_db = art_db;
        }
        #endregion
        #region implementation of ObjectFunctor
        /// <summary>
        /// Properties are collected into a table and passed to the database as one part.
        /// </summary>
        public override void doBusiness(Object obj)
        {
            // A repeated property name makes Add throw here, outside the try, so the exception
            // reaches the caller.
            Hashtable ht = new Hashtable();
            foreach (Object.Property prop in obj.Properties)
                ht.Add(prop.Name, prop.Value);

            // add to database
            try
            {
                // A failed insert is logged and only this object is skipped.
                _art_db.AddPart(ht);
            }
            catch (System.Exception ex)
            {
                Log.Error("Cannot import article: {0}", ex);
            }
        }
        #endregion
        #region data
        private ArticlesDatabase _art_db;
        #endregion
    }
}
