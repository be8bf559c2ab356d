/*
 * Byte-backed account choice; None is zero and therefore the default of an unset field.
 */
namespace Assets.Scripts.Data
{
	public enum OverrideSelections : byte
	{
        None = 0x00,
        OldAccount = 0x01,
        CurrentAccount = 0x02
	}
}
