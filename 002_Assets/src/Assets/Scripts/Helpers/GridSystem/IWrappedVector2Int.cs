using System.Diagnostics.CodeAnalysis;
using UnityEngine;

namespace Assets.Scripts.Helpers.GridSystem
{
	/// <summary>
	/// Exposes a readable and writable Vector2Int coordinate for types that wrap one.
	/// </summary>
	public interface IWrappedVector2Int
	{
		Vector2Int Coordinate { get; set; }
	}
}
