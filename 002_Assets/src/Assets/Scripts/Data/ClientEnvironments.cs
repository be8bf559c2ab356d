/*
 * Byte-backed client environments numbered 0–2, Local being zero and so the default.
 */
namespace Assets.Scripts.Data
{
	public enum ClientEnvironments : byte
	{
        Local = 0x00,
        Development = 0x01,
        Production = 0x02,
	}
}
