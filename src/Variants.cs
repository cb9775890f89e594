using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// Alternative lists of a bundle config (one per experiment variant); Current is the picked one.
    /// </summary>
    public class Variants<T> : List<List<T>>
    {
        private int index;

        /// <summary>Picks the list Current returns; an unknown variant picks the first.</summary>
        public void SetVariant(int variant)
        {
            index = variant >= 0 && variant < Count ? variant : 0;
        }

        public List<T> Current
        {
            get { return Count > 0 ? this[index] : new List<T>(); }
        }
    }
}
