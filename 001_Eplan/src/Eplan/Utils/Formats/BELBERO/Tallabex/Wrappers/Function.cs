using System;
using System.Collections;

using Eplan.EplApi.DataModel;

namespace Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers
{
  /// <summary>
  /// Wrapper class for export of clip connection node. In either a function or terminal block.
  /// </summary>
  public class Function : Object
  {
    /// <summary>
    /// The P8 function this wrapper exports; it is set once in the constructor.
    /// </summary>
    protected Eplan.EplApi.DataModel.Function func;

    public Function(Object parent, Eplan.EplApi.DataModel.Function function)
      : base(parent, Object.getProperty(function, Eplan.EplApi.DataModel.Properties.FunctionBase.FUNCTIONNAME, ""), "type.function")
    {
      func = function;
    }

    public Function(Object parent, Eplan.EplApi.DataModel.Function function, string name, string type) : base(parent, name, type)
    {
      this.func = function;
    }

    /// <summary>
    /// Returns the clip data model object this instance wraps.
    /// </summary>
    public Eplan.EplApi.DataModel.Function DataModelFunction
    {
      get { return func; }
    }

    public override void Export(Object parent)
    {
      setProperty("p8.dbObjId", func.Name);

      setProperty("wi.comment", func, Eplan.EplApi.DataModel.Properties.Function.FUNCTIONNAMECOMMENT);

      exportClipSpecificProperties();
    }

    /// <summary>
    /// Writes the symbol type and largest wire section for terminals, plus the main article number,
    /// for any function.
    /// </summary>
    protected void exportClipSpecificProperties()
    {
      bool skipProps = false;

      if (!skipProps && func is Eplan.EplApi.DataModel.EObjects.Terminal)
      {
        setProperty("wi.symbolType", SymbolType.Map(func.SymbolType));
      }

      // Unparsable or empty sections count as 0. A comma is taken as the decimal sign, so "2,5"
      // parses as 2.5.
      string w = Object.getProperty(func, Eplan.EplApi.DataModel.Properties.Function.WIRESECTION, "");
      double num = 0;
      try
      {
        num = double.Parse(w.Replace(",", "."), System.Globalization.NumberFormatInfo.InvariantInfo);
      }
      catch (Exception) { }

      // The function's own section is raised to the largest section among its connections.
      // Example: 1.5 on the function and 2.5 on a connection gives 2.5.
      Eplan.EplApi.DataModel.Connection[] conns = func.Connections;
      if (conns.Length > 0)
      {
        foreach (Eplan.EplApi.DataModel.Connection conn in conns)
        {
          try
          {
            w = Object.getProperty(conn, Eplan.EplApi.DataModel.Properties.Connection.WIRESECTION, "");
            double n = 0;
            try
            {
              n = double.Parse(w.Replace(",", "."), System.Globalization.NumberFormatInfo.InvariantInfo);
            }
            catch (Exception) { }
            if (n > num)
            {
              num = n;
            }
          }
          catch (Exception) { }
        }
      }

      if (func is Eplan.EplApi.DataModel.EObjects.Terminal)
      {
        setProperty("wi.maxWireSection", num.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
      }

      // Assume that the articles are ordered from the database, and use the second as the 'first' article;
      // the second being the main article, and subsequent articles being accessories.
      setProperty("wi.articleNumber", "");

      Eplan.EplApi.DataModel.PropertyValue val = getProperty(func, Eplan.EplApi.DataModel.Properties.Function.ARTICLENUMBER_TRADETEXTS);
      foreach (int i in val.Indexes)
      {
        string artr = (string)val[i];
        if (i == 1)
        {
          setProperty("wi.articleNumber", artr);

          break;
        }
      }
    }

    /// <summary>
    /// Joins every non-empty article except index 1 with ';'. Example: indexes 1, 2 and 3 give
    /// "B;C".
    /// </summary>
    public void ExportAccessories()
    {
      string q = "";
      Eplan.EplApi.DataModel.PropertyValue PropVal = getProperty(func, Eplan.EplApi.DataModel.Properties.Function.ARTICLENUMBER_TRADETEXTS);
      //create a list of all accessories in extrasArtnums, so that
      //both terminal and bridge can use the same extrasArtnums to reference the one entity.
      foreach (int i in PropVal.Indexes)
      {
        string artr = (string)PropVal[i];
        if (artr.Length > 0 && i != 1)
        {
          q += artr + ";";
        }
      }

      setProperty("wi.extrasArtnums", q.Trim(';'));
    }


    /// <summary>
    /// Builds accessory nodes for articles that are not bridges and not of this node's own type.
    /// Untagged articles become plain P8 articles under parent.
    /// </summary>
    private void _GetArticleReferences(System.Collections.Hashtable rmapAccessoryObjects, Object parent)
    {
      Eplan.EplApi.DataModel.PropertyValue vals = getProperty(this.func, Eplan.EplApi.DataModel.Properties.Function.ARTICLENUMBER_TRADETEXTS);
      foreach (int i in vals.Indexes)
      {
        string an = (string)vals[i];
        if (an.Length == 0)
          continue;

        ArticleTag atag = new ArticleTag(func, i);
        if (atag.m_esType == "wi.bridge" || atag.m_esType == getType())
          continue;

        if (atag.m_esBelbero == "" || atag.m_esBelbero == null)
        {
          atag.m_esBelbero = "<W3>";
          atag.m_esArtNum = an;
          atag.m_esName = an;
          atag.m_esType = "wi.p8Article";

          if (parent != null)
          {

            Accessory ac = new Accessory(atag, func);
            parent.addObject(ac);
            addReference("wi.accessory", ac);
          }
        }

        try
        {
          Accessory accAux = new Accessory(atag, func);

          // An id that is missing or not numeric throws, so that article is not put in the map. A
          // duplicate id also throws.
          long cAux = atag.m_esId != null ? int.Parse(atag.m_esId) : 0;

          rmapAccessoryObjects.Add(cAux, accAux);
        }
        catch (Exception)
        {
          // do nothing, if exception is caught, article will be referenced as named
          // Parse anomaly if there was no article number suffix.
        }
      }
    }

  }
}
