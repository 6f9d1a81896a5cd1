namespace RenriNex.ValreRix.Basismodul
{
	internal static class StringHelper
	{
		/// <summary>Der Teil der Zeichenfolge vor dem Trenner (die ganze, wenn er fehlt).</summary>
		public static string LeftUntil(this string s, string sep)
		{
			return s.IndexOf(sep) >= 0 ? s.Substring(0, s.IndexOf(sep)) : s;
		}
	}
}
