/*
 * Gives a settable LanguageSourceData for objects that hold localization source data.
 */
namespace I2.Loc
{
	public interface ILanguageSource
	{
        LanguageSourceData SourceData { get; set; }
	}
}
