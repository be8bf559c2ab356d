/*
 * Partial GameController piece that forwards bomb drops and their onDone callback to _bomb.
 */
using System;

namespace Assets.Scripts.Game.Controllers
{
    public partial class GameController
    {
        public void DropBomb(int rows, Action onDone)
        {
            _bomb.Drop(rows, onDone);
        }
    }
}
