/*
 * An experiment: its name and an integer value.
 */
namespace Engine
{
    public class Experiment
    {
        public string Name;
        public int Value;
    }
}
