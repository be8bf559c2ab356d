/*
 * Language data flags with single-bit values 1, 2 and 4, combinable with bitwise OR.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace I2.Loc
{
	public enum eLanguageDataFlags
	{
		DISABLED    = 1,
		KEEP_LOADED = 2,
		NOT_LOADED  = 4,
	}
}
