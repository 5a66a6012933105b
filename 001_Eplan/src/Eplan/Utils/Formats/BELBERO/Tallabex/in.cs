/*
 * Reads a BELBERO file into an object tree and transfers it into an open EPLAN project. The
 * Importer constructor does all the work: it reads the file, then hands each wi.project object to
 * ProjectFunctor, which runs location, rail and article-database passes in that order.
 * ArticlesDatabase writes each part given to AddPart as XML in a temporary file, and on Dispose
 * closes the document and imports it into the parts system database. The static helpers find
 * project functions for objects, clear or fill a function's indexed accessory entries, and build
 * the tag strings that ArticleTag parses back. Log prefixes each message with ERR or MSG and
 * writes to one shared stream.
 */
#pragma warning disable 1591

namespace Eplan.Utils.Formats.BELBERO.Tallabex
{
using System;

using Object = Eplan.Utils.Formats.BELBERO.Object;

using Eplan.EplApi.DataModel;
using Eplan.EplApi.DataModel.EObjects;

using System.Runtime.InteropServices;

using System.Collections.Generic;
using System.Linq;
using Eplan.EplApi.HEServices;
using Eplan.EplApi.Base;
using Eplan.EplApi.System;
using System.IO;

using System.Xml;
using System.Collections;

   /// <summary>
   /// Applies the location, rail and article passes to one project object.
   /// </summary>
   internal class ProjectFunctor: LocalObjectFunctor
   {
      private Project _project;

      public ProjectFunctor(Project project)
      {
         _project = project;
      }
  
      public override void doBusiness(Object obj)
      {
         // The using block keeps the article database open through all three passes and disposes
         // it after the last, which is when the collected parts are imported; an exception in any
         // pass still disposes it.
         using (ArticlesDatabase arts_db = new ArticlesDatabase())
         {
            obj.actOnObjects("wi.location", new LocationFunctor(_project));
            obj.actOnObjects("wi.rail", new RailFunctor(_project));
            obj.actOnObjects("wi.dbarticles", arts_db);
         }
      }
   }
   
    /// <summary>
    /// Buffers parts as a partsmanagement XML document and converts BELBERO property names and
    /// EPLAN5 group numbers to part attributes. Create it, add parts, then Dispose once; the import
    /// happens only in Dispose.
    /// </summary>
    internal class ArticlesDatabase: LocalObjectFunctor, IDisposable
    {
        /// <summary>
        /// Maps BELBERO property names to part attributes; names not found here are tried in
        /// _wi2p8v as variant attributes.
        /// </summary>
        private Hashtable _wi2p8;
        private Hashtable _wi2p8v;
        /// <summary>
        /// Group and subgroup lookups keyed by boxed ints, so lookups must pass the parsed int, not
        /// the string.
        /// </summary>
        private Hashtable _gr_e5_to_p8;
        private Hashtable _sg_e5_to_p8;
        
        private bool _startImpArt = false;
        private XmlWriter _xml = null;
        
        /// <summary>
        /// GetTempFileName creates an empty file and returns its name. The ".xml" name added to it
        /// is a second file; Dispose deletes both.
        /// </summary>
        private string _filename = Path.GetTempFileName() + ".xml";

        public ArticlesDatabase()
        {
            // The root element opens here and stays open until Dispose, so every part becomes its
            // child.
            _xml = new XmlTextWriter( _filename, System.Text.Encoding.UTF8);

            _xml.WriteStartElement("partsmanagement");
            _xml.WriteAttributeString("length-unit", "mm");
            _xml.WriteAttributeString("type", "EPLAN.PartsManagement");
            _xml.WriteAttributeString("build", "1");

            _wi2p8 = new Hashtable();
            _wi2p8v = new Hashtable();
            _gr_e5_to_p8 = new Hashtable();
            _sg_e5_to_p8 = new Hashtable();

            _wi2p8["wi.shortName"] = "P_ARTICLE_MANUFACTURER";
            _wi2p8["wi.manufacturer"] = "P_ARTICLE_SUPPLIER";
            _wi2p8["wi.productGroup"] = "P_ARTICLE_PRODUCTGROUP";
            _wi2p8["wi.subGroup"] = "P_ARTICLE_PRODUCTSUBGROUP";
            _wi2p8["wi.userArticleNumber"] = "P_ARTICLE_PARTNR";
            _wi2p8["wi.typeName"] = "P_ARTICLE_TYPENR";
            _wi2p8["wi.partNumber"] = "P_ARTICLE_ORDERNR";
            _wi2p8["wi.idLetter"] = "P_ARTICLE_CODELETTER";
            _wi2p8["wi.height"] = "P_ARTICLE_HEIGHT";
            _wi2p8["wi.width"] = "P_ARTICLE_WIDTH";
            _wi2p8["wi.depth"] = "P_ARTICLE_DEPTH";
            _wi2p8["wi.description1"] = "P_ARTICLE_DESCR1";
            _wi2p8["wi.description2"] = "P_ARTICLE_DESCR2";
            _wi2p8["wi.description3"] = "P_ARTICLE_DESCR3";

            _wi2p8v["wi.voltage"] = "P_ARTICLE_VOLTAGE";
            _wi2p8v["wi.current"] = "P_ARTICLE_ELECTRICALCURRENT";
            _wi2p8v["wi.crossSection"] = "P_ARTICLE_RATEDCROSSSECTIION"; 

            _gr_e5_to_p8[23]=24;
            _gr_e5_to_p8[0]=1;
            _gr_e5_to_p8[18]=19;
            _gr_e5_to_p8[14]=15;
            _gr_e5_to_p8[19]=20;
            _gr_e5_to_p8[20]=21;
            _gr_e5_to_p8[2]=3;
            _gr_e5_to_p8[17]=18;
            _gr_e5_to_p8[7]=8;
            _gr_e5_to_p8[9]=10;
            _gr_e5_to_p8[13]=14;
            _gr_e5_to_p8[8]=9;
            _gr_e5_to_p8[1]=2;
            _gr_e5_to_p8[6]=7;
            _gr_e5_to_p8[11]=12;
            _gr_e5_to_p8[5]=6;
            _gr_e5_to_p8[15]=16;
            _gr_e5_to_p8[22]=23;
            _gr_e5_to_p8[3]=4;
            _gr_e5_to_p8[12]=13;
            _gr_e5_to_p8[24]=25;
            _gr_e5_to_p8[4]=5;
            _gr_e5_to_p8[16]=17;
            _gr_e5_to_p8[21]=22;
            _gr_e5_to_p8[10]=11;

            _sg_e5_to_p8[0]=1;
            _sg_e5_to_p8[71]=12;
            _sg_e5_to_p8[72]=13;
            _sg_e5_to_p8[42]=6;
            _sg_e5_to_p8[40]=4;
            _sg_e5_to_p8[51]=7;
            _sg_e5_to_p8[53]=9;
            _sg_e5_to_p8[61]=10;
            _sg_e5_to_p8[63]=11;
            _sg_e5_to_p8[81]=15;
            _sg_e5_to_p8[82]=16;
            _sg_e5_to_p8[92]=18;
            _sg_e5_to_p8[41]=5;
            _sg_e5_to_p8[73]=14;
            _sg_e5_to_p8[52]=8;
            _sg_e5_to_p8[91]=17;
            _sg_e5_to_p8[21]=3;
            _sg_e5_to_p8[11]=2;
        }

        public override void doBusiness(Object obj)
        {
           obj.actOnObjects("wi.article", new ArticlesFactory(this));
        }

        /// <summary>
        /// Returns null for an unknown name, which AddPart takes to mean the value belongs in the
        /// variant.
        /// </summary>
        protected string Convert(string name)
        {
            string o=(string)_wi2p8[name];
            return o;
        }

        /// <summary>
        /// Unlike Convert, an unknown name is logged as an error before null is returned.
        /// </summary>
        protected string ConvertToVariant(string name)
        {
            string o=(string)_wi2p8v[name];
            if (o==null || o=="")
            {
                Log.Error(string.Format("Missing article conversion name for '{0}' entry.", name));
                return null;
            }
            return o;
        }

        /// <summary>
        /// Writes one part element with a nested variant and removes the explicitly handled keys
        /// from ht. Group and subgroup values must parse as integers, or int.Parse throws out of
        /// this method.
        /// </summary>
        public void AddPart(Hashtable ht)
        {      
            // The heading is logged once, before the first part.
            if (!_startImpArt)
            {
                Log.WriteLine("Importing new articles to P8 system database.");
                _startImpArt = true;
            }

            
            try
            {
                Log.WriteLine(" New article: {0}",ht["wi.userArticleNumber"]);
            }
            catch(Exception e)
            {
                throw new InvalidOperationException("Cannot get part number from 'wi.userArticleNumber'.",e);
            }
            
            _xml.WriteStartElement("part");
                  
            // Every part is written with part type 1.
            _xml.WriteAttributeString("P_ARTICLE_PARTTYPE", "1");
            _xml.WriteAttributeString("P_ARTICLE_PARTNR", (string)ht["wi.userArticleNumber"]);
            // Explicitly written keys are removed so the generic loop below does not write them a
            // second time through Convert, which also maps them.
            ht.Remove("wi.userArticleNumber");
            
            if (ht.ContainsKey("wi.idLetter"))
            {
                _xml.WriteAttributeString("P_ARTICLE_CODELETTER", (string)ht["wi.idLetter"]);
                ht.Remove("wi.idLetter");
            }

            if (ht.ContainsKey("wi.productGroup"))
            {                
                // A value such as " 7 " is trimmed to "7" and parsed to 7, which the table maps to
                // 8; a number missing from the table is logged and the attribute left out.
                string gr5=((string)ht["wi.productGroup"]).Trim();
                if (!_gr_e5_to_p8.ContainsKey(int.Parse(gr5)))
                {
                    Log.Error(string.Format("Cannot find replacement for EPLAN5 group: {0}, skipped.",gr5));
                }
                else _xml.WriteAttributeString("P_ARTICLE_PRODUCTGROUP", _gr_e5_to_p8[int.Parse(gr5)].ToString());

                ht.Remove("wi.productGroup");
            }

            // The top group is written as 1 for every part, whatever the groups are.
            _xml.WriteAttributeString("P_ARTICLE_PRODUCTTOPGROUP", "1");
            
            if (ht.ContainsKey("wi.subGroup"))
            {
                string sgr5=((string)ht["wi.subGroup"]).Trim();
                if (!_sg_e5_to_p8.ContainsKey(int.Parse(sgr5)))
                {
                    Log.Error(string.Format("Cannot find replacement for EPLAN5 subgroup: {0}, skipped.",sgr5));
                }
                else _xml.WriteAttributeString("P_ARTICLE_PRODUCTSUBGROUP", _sg_e5_to_p8[int.Parse(sgr5)].ToString());

                ht.Remove("wi.subGroup");
            }

            // Collects entries Convert does not know; they are written later, inside the variant
            // element.
            Hashtable marked=new Hashtable();
            
            foreach (DictionaryEntry dd in ht)
            {
                string name=(string)dd.Key;
                string val=((string)dd.Value).Trim();

                string account=Convert(name);

                if (account==null)
                {
                    marked.Add(dd.Key,dd.Value);
                    continue;
                }
                
                // The attribute receives the untrimmed value.
                _xml.WriteAttributeString(account, (string)dd.Value);
            }
            
            // The variant opens only after every part attribute, because XmlWriter rejects
            // attributes once a child element has started.
            _xml.WriteStartElement("variant");
            _xml.WriteAttributeString("P_ARTICLE_VARIANT", "1");
            foreach(DictionaryEntry dd in marked)
            {
                string name=(string)dd.Key;
                string val=((string)dd.Value).Trim();

                string account=ConvertToVariant(name);
                if (account!=null)
                    _xml.WriteAttributeString(account, (string)dd.Value);
            }

            // Closes the variant; the next call closes the part, leaving the root open for the
            // next part.
            _xml.WriteEndElement();
                        
            _xml.WriteEndElement();
         }

      /// <summary>
      /// Closes the root, writes the file and imports it in Reset mode. A failed import is logged,
      /// not rethrown, and the temporary files are deleted either way.
      /// </summary>
      public void Dispose()
      {
         if (_xml!=null)
         {
            _xml.WriteEndElement();
            _xml.Flush();
            _xml.Close();

            try
            {
               PartsService ps=new PartsService();
               ps.ImportPartsListToSystem(_filename, "XPamImportXml", null, PartsService.ImportMode.Reset);
            }
            catch(Exception e)
            {
               Log.Error(string.Format("Cannot import parts from file '{0}' to system database: {1}",
                  _filename, e));
            }

            File.Delete(_filename);
            // ChangeExtension with null strips the added ".xml", giving the name GetTempFileName
            // returned.
            File.Delete(Path.ChangeExtension(_filename, null));
         }
      }
   }

/// <summary>
/// Runs the whole import from its constructor; nothing needs calling afterwards.
/// </summary>
public class Importer : In
{
   private Project _project;
   
   public Importer(Project project, string filename)
            : base(filename)
   {
      if (project==null)
         throw new ApplicationException("Please open project to transform with Tallabex.");

      _project = project;  

      // read must succeed before any object is processed; a failed read throws.
      if (!read())
         throw new InvalidOperationException("Unerwarteter Fehler wahrend des Lesens: " + filename);

      actOnObjects("wi.project", new ProjectFunctor(project));       

   }

   /// <summary>
   /// Finds the project function whose name equals the object's p8.dbObjId. With type null the
   /// first match is returned; otherwise the first match of exactly that runtime type, falling back
   /// to the first match. A null object, empty id or no match gives null.
   /// </summary>
   public static StorableObject findObject(Object obj, Project hProject, Type type)
   {
      if (obj==null)
         return null;

      string id=obj.getProperty("p8.dbObjId");

      if (id=="")
         return null;

      DMObjectsFinder finder=new DMObjectsFinder(hProject);
      FunctionsFilter flt=new FunctionsFilter();
      flt.Name=id;

      
      Function[] mf=finder.GetFunctions(flt);
      
      if (mf.Length==0)
         return null;

      if (type==null)
         return mf[0];

      // GetType compares exact types, so a subclass of type does not match here.
      foreach(Function f in mf)
         if (f.GetType()==type)
            return f;

      return mf[0];
   }


   #region ProcessingFunctors
   /// <summary>
   /// Resets every used accessory slot, indices 1 to MaxIndex: the reference field count goes to 0
   /// and the bombing indicator and article entry to empty text. Each write has its own try so one
   /// failing write does not stop the others.
   /// </summary>
   public static void clearFunctionAccessoryList(Function rhFunction)
   {
      PropertyDefinition gPropDef=new PropertyDefinition(Properties.Function.FUNC_SelArticleList);
      AnyPropertyId gProperty=gPropDef.Id;
   
      StorableObjectPropertyList gPropList=rhFunction.Properties;

      for (short i=1, e=(short)gPropDef.MaxIndex; i<=e; i++)
      {
         bool bVal=false;

         gProperty.Index=i;

         if (! gPropList.get_Property(gProperty).IsEmpty)
            bVal=true;

         if (bVal)
         {
            try
            {
               AnyPropertyId gTemp=Properties.Function.FUNC_SelArtReferenceFieldCount;
               gTemp.Index=i;
               LocalObjectFunctor.setProperty(rhFunction, gTemp, 0);
            }
            catch(Exception){}
            try
            {
               AnyPropertyId gTemp=Properties.Function.FUNC_SelArtBombingIndicator;
               gTemp.Index=i;
               LocalObjectFunctor.setProperty(rhFunction, gTemp, "");
            }
            catch(Exception){}
            try
            {
               AnyPropertyId gTemp=Properties.Function.FUNC_SelArticleList;
               gTemp.Index=i;
               LocalObjectFunctor.setProperty(rhFunction, gTemp, "");
            }
            catch(Exception){}
         }
      }
   }
   
   /// <summary>
   /// Returns the first index from 2 upward whose article entry is empty or empty text; index 1 is
   /// never returned. With entries 2 and 3 used and 4 empty the result is 4. When all are used an
   /// error is logged and 2 is returned, so the caller writes over entry 2.
   /// </summary>
   public static short getFreePropertyIndex(Function rhFunction, bool bClipArticle)
   {
      AnyPropertyId gProperty=Properties.Function.FUNC_SelArticleList;
      PropertyValue rhValues = rhFunction.Properties[gProperty];

      for (short i=2, e=(short)gProperty.Definition.MaxIndex; i<=e; i++)
      {
         if (rhValues[i].IsEmpty || rhValues[i].ToString() == "")
         {
            return i;
         }
      }

      Log.Error("Out of indexes for article number property.");

      return 2;
   }

   public static void processAccessory(Function rhFunction, Object obj)
   {
      LocalObjectFunctor.setArticleProperties(obj, rhFunction);
   }

   /// <summary>
   /// For each bridge that obj references, writes the bridge's article data to a function. obj's
   /// wi.level picks the target: at level 1 or less the bridge must list obj's name and rhFunction
   /// is used; above level 1 the target is the function of the nearest level-1 object in
   /// rvObjectVect, searching from the end.
   /// </summary>
   public static void processTerminalAccessory(Function rhFunction, Object obj, ArrayList rvObjectVect, 
      Project rhProject)
   {
      if (rhFunction ==null)
      {
         return;
      }

      string esBridgedTerms="";
      string esSpecArtNum="";

      foreach (Object.Reference rReference in obj.getRefList())
      {      
         Object rObj = rReference.Obj;

         if (rObj != null)
         {
            // The tag is built for every referenced object and passed as the special article
            // number to the writes below.
            esSpecArtNum=getBELBEROTag(rObj);

            if (rObj.getType()=="wi.bridge")
            {
               // The level is read from obj, not from the bridge; a non-numeric level makes
               // long.Parse throw.
               esBridgedTerms=obj.getProperty("wi.level");
               long nLevel=0;
               if (esBridgedTerms!="")
                  nLevel=long.Parse(esBridgedTerms);
       
               if (nLevel>1)
               {
                  int nVectSize=rvObjectVect.Count;
	              
                  while (nVectSize>0)
                  {
                     nVectSize--;
      	              
                     Object rCurrentObject=rvObjectVect[nVectSize] as Object;
      	              
                     if (rCurrentObject != null) 
                     {
                        esBridgedTerms=rCurrentObject.getProperty("wi.level");
                        // An object with an empty level counts as level 0, as above.
                        nLevel=esBridgedTerms!="" ? long.Parse(esBridgedTerms) : 0;
       
                        if (nLevel==1)
                        {
          
                           // If the level-1 object has no function in the project, or it is not a
                           // Function, the search stops without writing.
                           StorableObject rSimpleObject=findObject(rCurrentObject, rhProject, null);
                           if (rSimpleObject==null)
                              break;
                           Function rFunction = rSimpleObject as Function;
                           if (rFunction==null)
                              break;

                           bool found=false;

                           // Scans every entry but the last, skipping obj by id, for another
                           // object that references the same object; the bridge data is written
                           // only if none does.
                           for (int i=0; i<rvObjectVect.Count-1; i++)
                           {	      	  
                              Object iter=rvObjectVect[i] as Object;

                              if (iter!=null && iter.getId()!=obj.getId())
                              {	
                                 foreach (Object.Reference rRef in iter.getRefList())
                                 {		            
                                    if (rReference.Id==rRef.Id)
                                    {
                                       found=true;
                                       break;
                                    }
                                 }
                              }

                              if (found)
                                 break;
                           }

                           if (found!=true)
                              LocalObjectFunctor.setArticleProperties(rObj, null, rFunction, false, esSpecArtNum);

                           // Only the nearest level-1 object is used, whether or not data was
                           // written.
                           break;
                        }
                     }
                     else 
                     {
                        continue; 
                     }
                  }
               }
               else
               {
                  string refs=rObj.getProperty("wi.bridgedTerminals");
                  // With wi.bridgedTerminals "X1/X2/X3" and obj named "X2", the second part
                  // matches and the data is written once.
                  foreach(string s in refs.Split('/'))
                  {
                     if (obj.getName()==s)
                     {
                        LocalObjectFunctor.setArticleProperties(rObj, null, rhFunction, false, esSpecArtNum);
                        break;
                     }
                  }
               }
            }
         }
      }
   }

   public static string getBELBEROTag(Object obj)
   {
      return getBELBEROTag(obj, null);
   }

   /// <summary>
   /// Builds the tag in the fixed field order that ArticleTag reads by position, so adding,
   /// removing or reordering a field here shifts every later field on the parsing side. Without a
   /// parent, ID_PARENT is written empty.
   /// </summary>
   public static string getBELBEROTag(Object obj, Object objParent)
   {
      string esBelbero="<BELBERO:WI>";
      
      esBelbero+="<TYPE:"+obj.getType()+">";
      esBelbero+="<NAME:"+obj.getName()+">";
      esBelbero+="<ART_NUM:"+obj.getProperty("wi.articleNumber")+">";
      esBelbero+="<COORDINATES:"+obj.getProperty("wi.coordinates")+">";
      esBelbero+="<REF:"+obj.getProperty("wi.bridgedTerminals")+">";
      esBelbero+="<COMMENT:"+obj.getProperty("wi.comment")+">";
      esBelbero+="<WIDTH:"+obj.getProperty("wi.width")+">";
      esBelbero+="<ID:"+obj.getId()+">";

      if (objParent!=null)
      {
         esBelbero+="<ID_PARENT:"+objParent.getId()+">";
      }
      else
      {
         esBelbero+="<ID_PARENT:>";
      }

      esBelbero+="<DESCRIPTION:wi.description>";

      esBelbero+="</BELBERO>";
      
      return esBelbero;
   }
   #endregion
}

/// <summary>
/// Init must run before any message, since each method writes straight to the shared _stream.
/// </summary>
public class Log
{  
   private static System.IO.TextWriter _stream;
   
   public static void Init(System.IO.TextWriter stream)
   {
      _stream=stream;
   }

   public static void Error(string message)
   {
      _stream.WriteLine("ERR: "+message);
   }

   /// <summary>
   /// After the prefix is added, message is used as a format string for obj, so braces in it must
   /// be format items or escaped; the single-argument overload writes message literally.
   /// </summary>
   public static void Error(string message, params object[] obj)
   {
      _stream.WriteLine("ERR: "+message, obj);
   }

   public static void WriteLine(string message)
   {
      _stream.WriteLine("MSG: "+message);      
   }

   public static void WriteLine(string message, params object[] obj)
   {
      _stream.WriteLine("MSG: "+message, obj);
   }
}

}

#pragma warning restore 1591
