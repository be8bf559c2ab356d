/*
 * Byte-backed translation flags with values 1 and 2, distinct bits that bitwise OR can combine.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace I2.Loc
{
	public enum TranslationFlag : byte
	{
		Normal	= 0x01,
		AutoTranslated	= 0x02
	}
}
