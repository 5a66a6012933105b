/*
 * Maps integer symbol type codes to eight-character strings of 0 and 1 through a static table that
 * is built lazily on the first Map call.
 */
using System.Collections;

namespace CalvoRo.P8
{
	public class SymbolType
	{
		private static Hashtable _hash;

		public static void CreateHash()
		{
			// Returns early once built, so later calls reuse the same table.
			if (_hash != null)
			{
				return;
			}
			_hash = new Hashtable();
			_hash[100] = "10000000";
			_hash[101] = "10000000";
			_hash[102] = "10000000";
			_hash[103] = "10000000";
			_hash[104] = "10000000";
			_hash[105] = "10000000";
			_hash[106] = "10000000";
			_hash[107] = "01000000";
			_hash[108] = "01010000";
			_hash[109] = "01000000";
			_hash[110] = "01010000";
			_hash[111] = "00110000";
			_hash[112] = "00100000";
			_hash[113] = "00100000";
			_hash[114] = "00100000";
			_hash[115] = "01000000";
			_hash[116] = "10000000";
			_hash[117] = "10000000";
			_hash[118] = "10000000";
			_hash[119] = "10000001";
			_hash[120] = "10000001";
			_hash[121] = "10000001";
			_hash[122] = "10000000";
			_hash[123] = "10000000";
			_hash[124] = "10000000";
			_hash[125] = "10000000";
			_hash[126] = "10000000";
			_hash[127] = "10000000";
			_hash[129] = "10010000";
			_hash[130] = "10000010";
			_hash[131] = "10001000";
			_hash[132] = "10000100";
			_hash[133] = "10000001";
			_hash[134] = "10000001";
			_hash[135] = "10000001";
			_hash[136] = "10000001";
			_hash[148] = "10000000";
			_hash[149] = "10000000";
			_hash[255] = "10000000";
		}

		public static string Map(int symboltype)
		{
			CreateHash();
			// Codes with no entry, such as 128 or 137 to 147, give null, because the Hashtable
			// indexer returns null for a missing key.
			return (string)_hash[symboltype];
		}
	}
}
