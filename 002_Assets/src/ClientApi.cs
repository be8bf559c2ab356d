/*
 * Declares a serializable global-namespace ClientEnvironments enum that adds None = 3.
 */
using System;
using Boomlagoon.JSON;
using Facebook.Unity;
using I2.Loc;
using UnityEngine;
using UnityEngine.Networking;

[System.Serializable]
public enum ClientEnvironments : byte
{
	/// <summary>
	/// Listed first but valued 3, so an unset field defaults to Local, not None.
	/// </summary>
	None = 3,
	Local = 0x00,
	Development = 0x01,
	Production = 0x02,
}

