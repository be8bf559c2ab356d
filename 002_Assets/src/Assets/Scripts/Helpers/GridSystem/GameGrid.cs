/*
 * Stores grid elements in a two-dimensional array, which Init must create from Dimensions before
 * any indexer call, and maps cells to positions with columns centered on the transform and rows
 * stacked upward from it. Writing a cell stamps the element's GridIndex, so Swap and Shift keep
 * each element's coordinates in step. Shift moves a group only after validating every target, then
 * swaps cells one at a time. Row queries classify rows by their enabled elements and feed the row
 * and column searches; the static helpers split coordinates into four-way connected islands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Helpers.GridSystem
{
    public abstract class GameGrid<T> : MonoBehaviour
        where T : IGridElement
    {
        public Vector2Int Dimensions;
        public Vector2 SizePerElement;

        private T[,] _gridElements;

        /// <summary>
        /// Setting a cell also stamps the stored element with its coordinates; a null value leaves
        /// the cell empty.
        /// </summary>
        public T this[int x, int y]
        {
            get { return _gridElements[x, y]; }
            set
            {
                _gridElements[x, y] = value;
                if (value != null) value.GridIndex = new Vector2Int(x, y);
            }
        }

        public T this[Vector2Int index]
        {
            get { return this[index.x, index.y]; }
            set { this[index.x, index.y] = value; }
        }

        public bool IsInitialized {
            get { return _gridElements != null; }
        }
        
        private void OnDrawGizmosSelected()
        {
            // Uses only Dimensions, so the markers draw even before Init.
            for (int i = 0; i < Dimensions.x; i++)
            for (int j = 0; j < Dimensions.y; j++)
                Gizmos.DrawSphere(GetIndexLocation(new Vector2Int(i, j), true), 0.1f);
        }

        public void Init()
        {
            _gridElements = new T[Dimensions.x, Dimensions.y];
        }

        public Vector2 GetIndexLocation(Vector2Int index, bool worldLocation = false)
        {
            // Example: five columns of size 1 put index 0 at x -2 and index 4 at x 2; row 0 sits
            // at y 0.5, half a cell above the origin.
            var localPos = new Vector2((-(Dimensions.x - 1)/2f + index.x)*SizePerElement.x,
                (0.5f + index.y)*SizePerElement.y);

            return worldLocation ? (Vector2) transform.TransformPoint(localPos) : localPos;
        }

        public bool Shift(Vector2Int shift, params Vector2Int[] coordinates)
        {
            return Shift(shift, (IList<Vector2Int>) coordinates);
        }

        public bool Shift(Vector2Int shift, IList<Vector2Int> coordinates)
        {
            // An out-of-bounds target, or one holding an enabled element outside the group that
            // does not Overlap the moving one, fails the whole shift before anything moves.
            foreach (var coord in coordinates)
            {
                var resultCoord = coord + shift;
                if (resultCoord.x < 0 || resultCoord.x >= Dimensions.x
                    || resultCoord.y < 0 || resultCoord.y >= Dimensions.y) return false;
                var elem = this[resultCoord];
                if (!coordinates.Contains(resultCoord) && elem != null && elem.Enabled && !elem.Overlap(this[coord])) return false;
            }

            // Cells swap with their targets in list order, so each cell must come before the group
            // cell behind it: shifting (0,1),(0,2) down works, but (0,2),(0,1) leaves the upper
            // element two rows down. The caller's list is rewritten to the new coordinates.
            for (var i = 0; i < coordinates.Count; i++)
            {
                var coord = coordinates[i];
                var locationAfterShift = coord + shift;
                Swap(coord, locationAfterShift);
                coordinates[i] = locationAfterShift;
            }

            return true;
        }

        public void Swap(Vector2Int a, Vector2Int b)
        {
            var tmp = this[a];
            this[a] = this[b];
            this[b] = tmp;
        }

        /// <summary>
        /// Empty rows are not counted here, so this asks whether any row up to upperLimit is partly
        /// filled; a negative limit means every row.
        /// </summary>
        public bool HasIncompleteRow(int upperLimit = -1)
        {
            if (upperLimit < 0) upperLimit = Dimensions.y - 1;
            for (var i = 0; i <= upperLimit; i++)
            {
                if (RowIsIncomplete(i, false)) return true;
            }

            return false;
        }

        public bool RowIsIncomplete(int y, bool includeEmptyRows = true)
        {
            // Turns true at the first enabled element. A row is complete only when every cell is
            // enabled, or, with includeEmptyRows false, also when every cell is empty; with three
            // columns, [E,_,E] and [_,E,E] are incomplete either way.
            bool hasSpace = false;
            for (var x = 0; x < Dimensions.x; x++)
            {
                var elem = this[x, y];

                if (elem != null && elem.Enabled)
                {
                    if (x > 0 && !hasSpace) return true;
                    hasSpace = true;
                }
                else
                {
                    if (includeEmptyRows) return true;
                    if (hasSpace) return true;
                }
            }
            return false;
        }

        public bool RowIsClosed(int y)
        {
            // The top row has no row above, so it is never closed.
            if (y >= Dimensions.y - 1) return false;
            for (var x = 0; x < Dimensions.x; x++)
            {
                // A row is closed when an empty or disabled cell has an enabled element directly
                // above it.
                if (this[x, y] == null || !this[x, y].Enabled)
                {
                    if (this[x, y + 1] != null && this[x, y + 1].Enabled) return true;
                }
            }

            return false;
        }

        public int FindLowestIncompleteRow()
        {
            // Returns the first row with any empty or disabled cell, or 0 when every row is full.
            int targetY = 0;
            for (var y = 0; y < Dimensions.y; y++)
            {
                if (RowIsIncomplete(y))
                {
                    targetY = y;
                    break;
                }
            }

            return targetY;
        }

        public int FindHighestClosedRow(int maxY)
        {
            // Searches down from maxY; -1 means no row up to maxY is closed.
            int targetY = -1;
            for (var y = maxY; y >= 0; y--)
            {
                if (RowIsIncomplete(y) && RowIsClosed(y))
                {
                    targetY = y;
                    break;
                }
            }

            return targetY;
        }

        public int FindClosedColumnWithMostSpaces(int minX, int maxX, int maxY)
        {
            var closedRow = FindHighestClosedRow(maxY);

            // Counts empty or disabled cells in rows 0..closedRow of each column; ties keep the
            // leftmost column, and minX is returned when no column has a gap or no row is closed
            // (-1 skips the inner loop).
            var targetCol = minX;
            var maxSpaces = 0;
            for (var x = minX; x <= maxX; x++)
            {
                var spaceCount = 0;
                for (var y = 0; y <= closedRow; y++)
                {
                    if (this[x, y] == null || !this[x, y].Enabled)
                        spaceCount++;
                }

                if (maxSpaces < spaceCount)
                {
                    maxSpaces = spaceCount;
                    targetCol = x;
                }
            }

            return targetCol;
        }

        public void ForEach(Action<Vector2Int, T> action)
        {
            // Visits row by row from y 0, passing empty cells too.
            for (int y = 0; y < Dimensions.y; y++)
            for (int x = 0; x < Dimensions.x; x++)
            {
                action(new Vector2Int(x, y), this[x, y]);
            }
        }

        #region Static

        public static IList<IList<Vector2Int>> SplitIslands(IList<Vector2Int> coords)
        {
            // Works on a copy, so the caller's list is left intact; each pass removes one island
            // from the copy and stores it sorted by ascending y.
            var source = new List<Vector2Int>();
            source.AddRange(coords);
            var result = new List<IList<Vector2Int>>();
            while (source.Count > 0)
            {
                result.Add(ExtractNeighborsAndSelf(source[0], source).OrderBy(coord => coord.y).ToList());
            }

            return result;
        }

        public static IList<Vector2Int> ExtractNeighborsAndSelf(Vector2Int self, IList<Vector2Int> list)
        {
            var result = new List<Vector2Int> {self};
            var coordinates = result;
            // Removing each coordinate before visiting its neighbors stops revisits, so the
            // depth-first search ends; the list argument is consumed.
            list.Remove(self);

            foreach (var coord in GetPossibleNeighbors(self))
            {
                if (list.Contains(coord))
                {
                    foreach (var neighbor in ExtractNeighborsAndSelf(coord, list))
                    {
                        coordinates.Add(neighbor);
                    }
                }
            }

            return coordinates;
        }

        /// <summary>
        /// Four-way neighbors only; diagonal cells do not join islands.
        /// </summary>
        public static Vector2Int[] GetPossibleNeighbors(Vector2Int index)
        {
            return new[]
            {
                index + Vector2Int.up,
                index + Vector2Int.down,
                index + Vector2Int.right,
                index + Vector2Int.left
            };
        }

        #endregion
    }
}
