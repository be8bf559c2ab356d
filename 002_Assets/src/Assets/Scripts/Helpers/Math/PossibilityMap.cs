/*
 * Picks one element at random by weight: Evaluate draws one uniform number in [0, 1), walks the
 * list in order summing weights into consecutive intervals, and returns the element whose interval
 * holds the draw.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Helpers.Math
{
    public class PossibilityMap<T> : List<PossibleElement<T>>
    {
        private readonly Random _randomGenerator;

        public PossibilityMap()
        {
            _randomGenerator = new Random();
        }

        public T Evaluate()
        {
            var num = (float)_randomGenerator.NextDouble();
            var oldPossibility = 0.0f;
            foreach (var possibleElement in this)
            {
                var possibility = oldPossibility + possibleElement.Possibility;
                // Both bounds are strict, so a draw exactly on a boundary, or past the total
                // weight, ends the loop with default(T); with weights 0.2 and 0.5, a draw of 0.6
                // returns the second element and 0.8 returns default.
                if (num > oldPossibility && num < possibility)
                    return possibleElement.Element;
                oldPossibility = possibility;
            }

            return default(T);
        }
    }

    public class PossibleElement<T>
    {
        public T Element;
        public float Possibility;

        public PossibleElement(T element, float possibility)
        {
            Element = element;
            Possibility = possibility;
        }
    }
}
