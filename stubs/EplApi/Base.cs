// Stand-in of the EPLAN API's multi-language texts (EPLAN is not rebuilt here). A text is stored
// as "de_DE@text;en_US@text;"; a text without a language is that of language 0.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Eplan.EplApi.Base
{
	public class ISOCode
	{
		public enum Language { L___ = 0, L_de_DE, L_en_US, L_fr_FR }

		public string GetString(Language language) => language == 0 ? "" : language.ToString().Substring(2);
	}

	public class LanguageList : IEnumerable<ISOCode.Language>
	{
		internal readonly List<ISOCode.Language> Languages = new List<ISOCode.Language>();

		public IEnumerator<ISOCode.Language> GetEnumerator() => Languages.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public class MultiLangString
	{
		private readonly Dictionary<ISOCode.Language, string> _texts = new Dictionary<ISOCode.Language, string>();

		internal MultiLangString(string stored)
		{
			if (stored.IndexOf('@') < 0)
			{
				_texts[0] = stored;
				return;
			}
			foreach (string part in stored.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int at = part.IndexOf('@');
				if (at > 0 && Enum.TryParse("L_" + part.Substring(0, at), out ISOCode.Language language))
					_texts[language] = part.Substring(at + 1);
			}
		}

		public void GetLanguageList(ref LanguageList list)
		{
			list.Languages.AddRange(_texts.Keys);
		}

		public string GetString(ISOCode.Language language) => _texts.TryGetValue(language, out string text) ? text : "";
	}
}
