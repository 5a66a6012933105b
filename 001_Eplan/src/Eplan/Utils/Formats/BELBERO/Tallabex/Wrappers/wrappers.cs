/*
 * Wraps EPLAN data-model values as BELBERO objects and parses the tag strings stored on functions.
 * Object adds setters that turn a PropertyValue into string properties, one per language for
 * multi-language text, and static getters that fall back to a default when a read fails. Accessory
 * is built from an ArticleTag and, on Export, copies the tag's non-empty fields onto itself as
 * wi.* properties. ArticleTag reads one indexed FUNC_SelArtBombingIndicator value and splits it
 * into fields by position, so it depends on the field order that getBELBEROTag in the importer
 * writes.
 */
namespace Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers
{
using Eplan.EplApi.System;
using Eplan.EplApi.Base;
using Eplan.EplApi.DataModel.EObjects;
using Eplan.EplApi.DataModel;
using Eplan.EplApi.HEServices;
using System;

using Property=Eplan.EplApi.DataModel.Properties;

	public class Object:Eplan.Utils.Formats.BELBERO.Object
	{

		public Object(Object parent, string name, string type):base(parent, name, type)
		{
		}

		/// <summary>
		/// Does nothing at this level; Accessory overrides it.
		/// </summary>
		public virtual void Export(Object parent)
		{
		}
	
		public void setProperty(string name, string val)
		{
			base.setProperty(name,val);
		}

		/// <summary>
		/// Multi-language values are written once for each language with non-empty text: language 0
		/// goes through the plain setter with no language code, and every other language is passed
		/// with its ISO code. Other types are written as their ToString text. An
		/// EmptyPropertyException is swallowed, so nothing is written for that value.
		/// </summary>
		public void setProperty(string name, PropertyValue val)
		{
			try
			{
				bool bForceTranslations=false;
	
				PropertyDefinition gDef=val.Definition;
	
				PropertyDefinition.PropertyType nType=gDef.Type;

				switch (nType)
				{
					case PropertyDefinition.PropertyType.MultiLangString:
					{
						MultiLangString mls=val.ToMultiLangString();
	
						LanguageList gLangList=new LanguageList();
	
						mls.GetLanguageList(ref gLangList);
	
						//set translations
						ISOCode iso = new ISOCode();
						foreach(ISOCode.Language iter in gLangList)
						{
							string str=mls.GetString(iter);
	
							// bForceTranslations stays false in this method, so empty translations
							// are skipped.
							if (bForceTranslations ||    str.Length>0) 
							{
								if (iter==0)
								{
									setProperty(name, str);
								}
								else
								{
									base.setProperty(name, str, iso.GetString(iter));
								}
							}
						}
	
						break;
					}
					default:
						setProperty(name, val.ToString());
	
						break;
				}		
			}
			catch(EmptyPropertyException)
			{
			}
		}

		/// <summary>
		/// Unlike the overloads below, this one does not catch errors from the lookup.
		/// </summary>
		public static PropertyValue getProperty(StorableObject obj, AnyPropertyId id)
		{
			return obj.Properties[id];
		}

		/// <summary>
		/// Any exception while reading or converting returns default_value, so a missing property
		/// and a failed conversion look the same to the caller.
		/// </summary>
		public static string getProperty(StorableObject obj, AnyPropertyId id, string default_value)
		{
			try
			{
				return obj.Properties[id].ToString();
			}
			catch(Exception)
			{
			}

			return default_value;
		}

		public static int getProperty(StorableObject obj, AnyPropertyId id, int default_value)
		{
			try
			{
				return obj.Properties[id].ToInt();
			}
			catch(Exception)
			{
			}

			return default_value;
		}

		public static double getProperty(StorableObject obj, AnyPropertyId id, double default_value)
		{
			try
			{
				// double.Parse uses the current culture's number format; text that does not parse
				// yields default_value.
				string val=obj.Properties[id].ToString();
				return double.Parse(val);
			}
			catch(Exception)
			{
			}

			return default_value;
		}

		public void setProperty(string name, StorableObject obj, AnyPropertyId id)
		{
			setProperty(name, obj.Properties,id);
		}

		/// <summary>
		/// Only PropertyNotFoundException is caught, which leaves the property unwritten; other
		/// exceptions from the lookup propagate.
		/// </summary>
		public void setProperty(string name, UniversalPropertyList props, AnyPropertyId id)
		{
			try
			{
				setProperty(name, props[id]);
			}
			catch(PropertyNotFoundException)
			{
			}
		}
	}
	
	public class Accessory:Object
	{
		private Eplan.EplApi.DataModel.Function func;
		private ArticleTag tag;

		/// <summary>
		/// The base receives a null parent, so the accessory is not registered with any parent
		/// here.
		/// </summary>
		public Accessory(ArticleTag article_tag, Eplan.EplApi.DataModel.Function function):base(null, article_tag.m_esName, article_tag.m_esType)
		{
			func=function;
			tag=article_tag;
	
			base.setName(tag.m_esName);
		}

		/// <summary>
		/// Only non-empty tag fields are written. A tag that stopped parsing early leaves null
		/// fields, and those are skipped like empty ones.
		/// </summary>
		public override void Export(Object parent)
		{		
			if (!string.IsNullOrEmpty(tag.m_esArtNum))
				setProperty("wi.articleNumber",tag.m_esArtNum);

			if (!string.IsNullOrEmpty(tag.m_esWidth))
				setProperty("wi.width", tag.m_esWidth);

			if (!string.IsNullOrEmpty(tag.m_esComment))
				setProperty("wi.comment",tag.m_esComment);

			if (!string.IsNullOrEmpty(tag.m_esCoordinates))
				setProperty("wi.coordinates", tag.m_esCoordinates);

			if (!string.IsNullOrEmpty(tag.m_esDescription))
				setProperty("wi.description",tag.m_esDescription);
		}

		public ArticleTag ArticleTag
		{
			get
			{
				return tag;
			}
		}
	}

	public class Article:Object
	{
		/// <summary>
		/// The part number becomes the object's name and the object adds itself to parent, so
		/// parent must not be null.
		/// </summary>
		public Article(Object parent, Eplan.EplApi.DataModel.Article article):base(parent, article.PartNr, "wi.article")
		{
			parent.addObject(this);
		}

		#region Auxilliary functions
		/// <summary>
		/// The first three values are looked up by id, so a missing one is skipped; the rest come
		/// from the list's typed properties and are passed as values.
		/// </summary>
		private void setArticleProperties(string esPartNumber, Eplan.EplApi.DataModel.Article article)
		{
			ArticlePropertyList propsec=article.Properties;
			setProperty("designation1", propsec, Eplan.EplApi.DataModel.Properties.Article.ARTICLE_DESIGNATION1);
			setProperty("designation2", propsec, Eplan.EplApi.DataModel.Properties.Article.ARTICLE_DESIGNATION2);
			setProperty("modelNumber", propsec, Eplan.EplApi.DataModel.Properties.Article.ARTICLE_MODEL_NO);
			setProperty("p8.articleGroup", propsec.ARTICLE_PRODUCTGROUP);
			setProperty("p8.articleSubgroup", propsec.ARTICLE_PRODUCTSUBGROUP);
			setProperty("codeLetter", propsec.ARTICLE_CODELETTER);
			setProperty("wi.width", propsec.ARTICLE_WIDTH);
			setProperty("wi.height", propsec.ARTICLE_HEIGHT);
			setProperty("wi.depth", propsec.ARTICLE_DEPTH);
			setProperty("graphicsFile", propsec.ARTICLE_PICTUREFILE);
			setProperty("manufacturer", propsec.ARTICLE_MANUFACTURER);
			setProperty("supplier", propsec.ARTICLE_SUPPLIER);
			setProperty("salesPrice1", propsec.ARTICLE_SALESPRICE_1);
			setProperty("orderNumber", propsec.ARTICLE_ORDERNR);
		}
		#endregion
	}

	/// <summary>
	/// Holds the fields of one tag string, filled by position; fields past the end of a short
	/// string stay null.
	/// </summary>
	public class ArticleTag
	{
		//Members in inner representation
		public string m_esBelbero;
		public string m_esType;
		public string m_esName;
		public string m_esArtNum;
		public string m_esCoordinates;
		public string m_esRef;
		public string m_esWidth;
		public string m_esComment;
		public string m_esId;
		public string m_esIdParent;
		public string m_esDescription;

		//Constructor
		public ArticleTag(Eplan.EplApi.DataModel.Function func, int nIdxIn)
		{
			// nIdxIn selects which indexed entry is read; a failed read gives null, which leaves
			// every field null.
			AnyPropertyId gId=Properties.Function.FUNC_SelArtBombingIndicator;
			gId.Index=(short)nIdxIn;

			string rAttr=Object.getProperty(func, gId, (string) null);

            if (rAttr==null || rAttr=="")
              return ;

			int nval=0;

			// Splitting on '>' and trimming '<' turns "<BELBERO:WI><TYPE:wi.bridge>...</BELBERO>"
			// into "BELBERO:WI", "TYPE:wi.bridge" and so on; positions past 10, such as "/BELBERO"
			// and the final empty token, fall through the switch. A value that itself contains '>'
			// adds a token and shifts every later field by one.
			foreach(string token in rAttr.Split('>'))
			{
				string esVal=token.TrimStart('<');

				switch (nval)
				{
					case 0:
						// Replace strips the prefix wherever it occurs in the token, leaving the
						// value.
						m_esBelbero=esVal.Replace("BELBERO:","");
						break;
					case 1:
						m_esType=esVal.Replace("TYPE:","");
						break;
					case 2:
						m_esName=esVal.Replace("NAME:","");
						break;
					case 3:
						m_esArtNum=esVal.Replace("ART_NUM:","");
						break;
		
					case 4 :
						m_esCoordinates=esVal.Replace("COORDINATES:","");
						break;
		
					case 5 :
						m_esRef=esVal.Replace("REF:","");
						break;
		
					// Position 6 is stored as the comment and position 7 as the width. getBELBEROTag
					// writes COMMENT before WIDTH, which matches this order.
					case 6 :
						m_esComment=esVal.Replace("COMMENT:","");
						break;
		
					case 7 :
						m_esWidth=esVal.Replace("WIDTH:","");
						break;
		
					case 8 :
						m_esId=esVal.Replace("ID:","");
						break;
		
					case 9 :
						m_esIdParent=esVal.Replace("ID_PARENT:","");
						break;
					case 10 :
						m_esDescription=esVal.Replace("DESCRIPTION:","");
						break;
				}
				nval++;
			}
		}
	}
}
