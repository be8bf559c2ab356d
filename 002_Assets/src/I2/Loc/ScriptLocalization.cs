/*
 * Gives each tutorial term as a read-only static string property. Every read calls
 * LocalizationManager.GetTranslation with the matching ScriptTerms key, so nothing is stored here
 * and callers get the text for whatever language is active at that moment. Callers read, for
 * example, ScriptLocalization.Game_Tutorial_Next.
 */
namespace I2.Loc
{
	public static class ScriptLocalization
	{
		/// <summary>
		/// Two reads taken before and after a language switch can return different texts for the
		/// same property.
		/// </summary>
		public static string Game_Tutorial_Mismatch { get { return LocalizationManager.GetTranslation(ScriptTerms.Game_Tutorial_Mismatch); } }
		public static string Game_Tutorial_Next { get { return LocalizationManager.GetTranslation(ScriptTerms.Game_Tutorial_Next); } }
		public static string Game_Tutorial_Ok { get { return LocalizationManager.GetTranslation(ScriptTerms.Game_Tutorial_Ok); } }
		public static string Game_Tutorial_PerfectMatch { get { return LocalizationManager.GetTranslation(ScriptTerms.Game_Tutorial_PerfectMatch); } }
		public static string Game_Tutorial_SlideBuild { get { return LocalizationManager.GetTranslation(ScriptTerms.Game_Tutorial_SlideBuild); } }
		public static string Game_Tutorial_SlideClear { get { return LocalizationManager.GetTranslation(ScriptTerms.Game_Tutorial_SlideClear); } }
		public static string Game_Tutorial_TapBuild { get { return LocalizationManager.GetTranslation(ScriptTerms.Game_Tutorial_TapBuild); } }
		public static string Game_Tutorial_TapClear { get { return LocalizationManager.GetTranslation(ScriptTerms.Game_Tutorial_TapClear); } }
	}
}
