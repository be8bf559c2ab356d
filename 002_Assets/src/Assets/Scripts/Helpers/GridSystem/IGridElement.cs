/*
 * Contract for grid items: an enabled flag, an overlap test against another element, and a
 * settable integer grid index.
 */
using UnityEngine;

namespace Assets.Scripts.Helpers.GridSystem
{
	public interface IGridElement
	{
		bool Enabled { get; }
		bool Overlap(IGridElement other);
		Vector2Int GridIndex { get; set; }
	}
}
