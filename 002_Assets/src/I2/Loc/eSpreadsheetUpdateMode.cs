/*
 * Spreadsheet update modes None, Replace, Merge and AddNewTerms, implicitly numbered 0–3.
 */
namespace I2.Loc
{
	public enum eSpreadsheetUpdateMode
	{
	    None,
	    Replace,
	    Merge,
	    AddNewTerms
	}
}
