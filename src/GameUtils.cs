namespace SolreTec {
	public static class GameUtils {
		/// <summary>
		/// Money is in hundredths, so 12345 shows as "123.45".
		/// </summary>
		public static string FormatValue(ulong value) {
			return $"{value / 100}.{value % 100:D2}";
		}
	}
}
