using UnityEngine;
using System.Linq;
using System.Text;
using System.Globalization;

public class InternationalizationHelper : MonoBehaviour
{
	//A string decomposed using the Unicode Normalization form, also known as Compatibility Normalization.
	//Primary equivalence: A B C = A + acute B C = A + acute + diaresis C
	//Secondary equivalence: 1 = ¹
	//Tertiary equivalence: A = a
	public static string ConvertUnicodeToAscii(string unicodeStr, bool skipNonConvertibleChars = false)
	{
		if (string.IsNullOrEmpty(unicodeStr)) return unicodeStr;
		string formattedStr = unicodeStr.Normalize(NormalizationForm.FormKD);
		if (skipNonConvertibleChars)
		{
			var nonDiacriticChars = formattedStr.ToCharArray().Where(c => c <= 0x7f).ToArray();
			return new string(nonDiacriticChars);
		}
		else
		{
			var nonDiacriticChars = (from c in formattedStr
									where CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark
									 select c).ToArray();
			return new string(nonDiacriticChars);
		}
	}
}
