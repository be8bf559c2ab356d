/*
 * Loads a Unity Object of a given type from a bundle path.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace I2.Loc
{
	public interface IResourceManager_Bundles 
	{
        Object LoadFromBundle(string path, Type assetType);
	}
}
