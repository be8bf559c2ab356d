// Stand-in for Zenject's PlaceholderFactory<T>: Create() builds what its BindFactory binding says.
using System;

namespace Zenject
{
    public class PlaceholderFactory<TValue>
    {
        internal Func<TValue> Creator;

        public virtual TValue Create()
        {
            if (Creator == null)
            {
                throw new ZenjectException("Factory " + GetType() + " has no creation method bound");
            }
            return Creator();
        }
    }
}
