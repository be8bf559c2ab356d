namespace Assets.Scripts.Helpers.Utility
{
    /// <summary>
    /// Two values kept together; a class, so a copy taken from an array writes through.
    /// </summary>
    public class Pair<T1, T2>
    {
        public T1 Variable1 { get; set; }
        public T2 Variable2 { get; set; }

        public Pair(T1 variable1, T2 variable2)
        {
            Variable1 = variable1;
            Variable2 = variable2;
        }
    }
}
