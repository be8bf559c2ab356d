/*
 * Holds localization term keys as string constants, each equal to its own identifier, so calling
 * code names terms through checked identifiers rather than literals. Because they are const, their
 * values are copied into calling code at compile time, so callers compiled separately must be
 * rebuilt after any value changes. A constant's string must match the term key exactly, or lookups
 * by it will not find the term.
 */
namespace I2.Loc
{
	public static class ScriptTerms
	{
		/// <summary>
		/// Entries prefixed Game_ run in alphabetical order up to Game_Wow.
		/// </summary>
		public const string Game_Accept = "Game_Accept";
		public const string Game_Continue = "Game_Continue";
		public const string Game_ContinueAsGuest = "Game_ContinueAsGuest";
		public const string Game_EnterNickname = "Game_EnterNickname";
		public const string Game_Friends = "Game_Friends";
		public const string Game_Global = "Game_Global";
		public const string Game_InternetCheck = "Game_InternetCheck";
		public const string Game_Later = "Game_Later";
		public const string Game_Leaderboard = "Game_Leaderboard";
		public const string Game_Local = "Game_Local";
		public const string Game_Login = "Game_Login";
		public const string Game_LoginFail = "Game_LoginFail";
		public const string Game_NewGame = "Game_NewGame";
		public const string Game_PrivacyPolicy = "Game_PrivacyPolicy";
		public const string Game_ProgressSaveInfo = "Game_ProgressSaveInfo";
		public const string Game_RatersGonnaRate = "Game_RatersGonnaRate";
		public const string Game_RemoveAds = "Game_RemoveAds";
		public const string Game_RestorePurchases = "Game_RestorePurchases";
		public const string Game_ThanksForSupporting = "Game_ThanksForSupporting";
		public const string Game_TryAgain = "Game_TryAgain";
		/// <summary>
		/// Game_Tutorial is its own key; the Game_Tutorial_ entries below are separate strings, not
		/// parts of it.
		/// </summary>
		public const string Game_Tutorial = "Game_Tutorial";
		public const string Game_Tutorial_Mismatch = "Game_Tutorial_Mismatch";
		public const string Game_Tutorial_Next = "Game_Tutorial_Next";
		public const string Game_Tutorial_Ok = "Game_Tutorial_Ok";
		public const string Game_Tutorial_PerfectMatch = "Game_Tutorial_PerfectMatch";
		public const string Game_Tutorial_QuickDrop = "Game_Tutorial_QuickDrop";
		public const string Game_Tutorial_SlideBuild = "Game_Tutorial_SlideBuild";
		public const string Game_Tutorial_SlideClear = "Game_Tutorial_SlideClear";
		public const string Game_Tutorial_TapBuild = "Game_Tutorial_TapBuild";
		public const string Game_Tutorial_TapClear = "Game_Tutorial_TapClear";
		public const string Game_UserAgreement = "Game_UserAgreement";
		public const string Game_Wow = "Game_Wow";
		/// <summary>
		/// From here the keys drop the Game_ prefix and separate words with underscores.
		/// </summary>
		public const string No = "No";
		public const string No_Friends = "No_Friends";
		public const string Payment_Failed = "Payment_Failed";
		public const string Payment_Success = "Payment_Success";
		public const string Progress_Will_Be_Deleted = "Progress_Will_Be_Deleted";
		public const string Rate_Us = "Rate_Us";
		public const string Update = "Update";
		public const string Yes = "Yes";
		/// <summary>
		/// Mixed-case key; its string matches the identifier character for character.
		/// </summary>
		public const string Continue_with_Facebook = "Continue_with_Facebook";
	}
}
