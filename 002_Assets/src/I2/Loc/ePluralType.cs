/*
 * Plural categories Zero, One, Two, Few, Many and Plural, implicitly numbered 0–5.
 */
namespace I2.Loc
{
	public enum ePluralType
	{
		Zero,
		One,
		Two,
		Few,
		Many,
		Plural
	}
}
