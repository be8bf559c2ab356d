/*
 * An empty Bomb subtype that adds no members of its own.
 */
namespace Assets.Scripts.Game.Models.Bombs
{
    public class AtomBomb : Bomb
    {
    }
}
