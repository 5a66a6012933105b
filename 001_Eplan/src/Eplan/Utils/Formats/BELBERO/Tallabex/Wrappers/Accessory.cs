/*
 * Turns one article tag of a function into an exported object with the tag's own name and type. It
 * copies the tag's fields into wi.* properties and the parent function's name comment into
 * wi.comment.
 */
using System;

using Eplan.EplApi.DataModel;

namespace Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers
{
  /// <summary>
  /// Wrapper class wi.p8Article class. Exports something that could be a terminal or a bridge.
  /// </summary>
  public class Accessory : Object
  {
    public Accessory(ArticleTag pAtag, Eplan.EplApi.DataModel.Function pParent) : base(null, pAtag.m_esName, pAtag.m_esType)
    {
      wi_id = pAtag.m_esId;

      setProperty("wi.ref", pAtag.m_esRef);
      setProperty("wi.coordinates", pAtag.m_esCoordinates);
      setProperty("wi.plant", pAtag.m_esPlant);
      setProperty("wi.type", pAtag.m_esArtType);
      setProperty("wi.articleNumber", pAtag.m_esArtNum);
      setProperty("wi.orderNumber", pAtag.m_esOrderNum);

      setProperty("wi.comment", pParent, Eplan.EplApi.DataModel.Properties.Function.FUNCTIONNAMECOMMENT);

      // Only tags marked "<W3>", the marker Function._GetArticleReferences gives to untagged
      // articles, also get p8 article fields, and only while the parent's property 20200 is empty.
      if (pAtag.m_esBelbero == "<W3>" && ((Eplan.EplApi.DataModel.Function)pParent).Properties.IsPropertyEmpty(20200))
      {
        setProperty("p8.articleNumber", pAtag.m_esArtNum);
        setProperty("p8.articleVariant", "");
      }
    }
  }
}
