/*
 * A named resource with a count; User stores these by name and adds to Count.
 */
namespace Engine
{
    public class Resource
    {
        public string Name;
        public double Count;
    }
}
